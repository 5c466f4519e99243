/*
 * Pushable block whose floating state is stored per time step, so time travel reads the state at
 * currentTime. It can be pushed only while floating, and a grounded one blocks movement. A
 * grounded block on a ChargePlate that is on floats from the current time onward. ground makes it
 * grounded from a given time and deactivates it over a pit unless a pit-filling pushable is also
 * there. The end of each animation compares the state at the previous time with the current one to
 * choose Discharge or Power effects.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tesla : PushableObject {
    public bool powered = true;

    /// <summary>
    /// One slot per time step, 0 to 99, matching currentTime.
    /// </summary>
    [System.NonSerialized]
    private State[] states = new State[100];

    public bool IsFloating {
        get {
            return IsActive && states[GameManager.Timecrunch.currentTime].IsFloating;
        }
    }

    public override void ResetEntity() {
        base.ResetEntity();

        // Every slot starts floating if powered and grounded otherwise.
        for (int i = 0; i < 100; i++) {
            states[i].floating = powered;
        }
    }

    public override void SetInitialState() {
        Animator animator = Piece.GetComponent<Animator>();
        animator.SetBool("On", IsFloating);
        animator.SetTrigger("Reset");
    }

    public override void AfterTime() {
        base.AfterTime();

        if (IsActive && !IsFloating) {
            maybeFloat();
        }

        BoardController.BOARD.PlacePiece(Piece, Location);

        if (IsActive) {
            Piece.SetActive(true);

            Animator animator = Piece.GetComponent<Animator>();
            animator.SetBool("On", IsFloating);
            animator.SetTrigger("Reset");
        }
        else {
            Piece.SetActive(false);
        }
    }

    public override bool pushable() {
        return IsActive && IsFloating;
    }

    public override bool Grounded {
        get {
            return IsActive && !IsFloating;
        }
    }

    public override void Push(XY to) {
        base.Push(to);

        // Floating is set only from the next time step, leaving the current one as it was.
        for (int i = GameManager.Timecrunch.currentTime + 1; i < 100; i++) {
            states[i].floating = true;
        }
    }

    private void maybeFloat() {
        XY pos = Location;

        ChargePlate chargePlate = (ChargePlate)GameManager.Timecrunch.level.entities.Find(
          (EntityObject e) => { return e is ChargePlate && e.Location.Equals(pos); }
        );

        if (chargePlate && chargePlate.IsOn()) {
            int time = GameManager.Timecrunch.currentTime;

            // Floating starts at the current time step itself.
            for (int i = time; i < 100; i++) {
                states[i].floating = true;
            }
        }
    }

    public override void AfterMove() {
        base.AfterMove();

        if (!IsActive) {
            return;
        }

        if (!IsFloating) {  // Grounded
            maybeFloat();
        }
    }

    public void ground(int time) {
        // Push with its own location runs the base move logic and marks later slots floating; the
        // loop below then overwrites from time onward.
        Push(Location);

        for (int i = time; i < 100; i++) {
            states[i].floating = false;
        }

        List<EntityObject> entityAtLocation = GameManager.Timecrunch.level.entities.FindAll(
          (EntityObject e) => e.Location.Equals(Location) && e != this
        );

        Pit pitAtLocation = (Pit)entityAtLocation.Find((EntityObject e) => e is Pit);

        if (pitAtLocation) {
          EntityObject possibleFill = entityAtLocation.Find((EntityObject e) => e is PushableObject && ((PushableObject)e).FillsPit);
            if (!possibleFill) {
                deactivate(time);
            }
        }
    }

    public override void TriggerAnimation() {
        base.TriggerAnimation();

        int time = GameManager.Timecrunch.currentTime;

        XY from = locationAt(time - 1);
        XY to = Location;

        // Animates only when the position differs between the previous and current time step,
        // choosing one of two move sounds at random.
        if (!from.Equals(to)) {
            Piece.GetComponent<PushableControl>().BeginMoving(from, to);
            Piece.GetComponent<Animator>().SetTrigger("Move");
            Piece.GetComponent<Animator>().speed = Otis.otis.animationSpeed;
            PlaySoundClip("Move" + ((Random.Range(0, 2) > 0) ? "1" : "2"));
        }
    }

    public override void EndAnimation() {
        base.EndAnimation();

        Piece.SetActive(IsActive);

        int time = GameManager.Timecrunch.currentTime;
        // Reads slot time - 1, so this expects currentTime to be at least 1.
        bool prevFloating = states[time - 1].floating;
        bool currFloating = states[time].floating;

        if (!IsActive) {
            if (prevFloating) {
                PlaySoundClip("Discharge");
            }

            return;
        }

        if (!currFloating && prevFloating) {
            Piece.GetComponent<Animator>().SetTrigger("Discharge");
            PlaySoundClip("Discharge");
        }
        else if (currFloating && !prevFloating) {
            Piece.GetComponent<Animator>().SetTrigger("Power");
            PlaySoundClip("Power");
        }

        Piece.GetComponent<Animator>().speed = 1;
    }

    /// <summary>
    /// A grounded block blocks even when the base class would not.
    /// </summary>
    public override bool blocking() {
        return base.blocking() || Grounded;
    }

    private struct State {
        public bool floating;

        public bool IsFloating {
            get {
                return floating;
            }
        }
    }
}
