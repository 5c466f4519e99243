/*
 * Pairs of tray ends on the 7×7 board carry a sled, and Otis with it, between them. Each end keeps
 * a per-time hasTray flag, and exactly one end of a pair starts with it. ResetEntity pairs ends
 * through findOtherEnd and rebuilds the flags. runTrayMotion is a coroutine that slides the sled
 * while Otis animates, then hands the sled and the flags for all later time steps to the other
 * end. AfterTime and TriggerAnimation pull the sled object across when time travel gives this end
 * the flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Tray", menuName = "Entities/Tray", order = 1)]
public class Tray : EntityObject, IBlocking {
    public bool startPiece;
    public Direction direction;
    public GameObject sledPrefab;

    [NonSerialized]
    [HideInInspector]
    public Tray otherEnd;

    private GameObject sled;

    /// <summary>
    /// One hasTray flag per time step, rebuilt in ResetEntity.
    /// </summary>
    private State[] states;

    public override void SetInitialState() {
        if (startPiece) {
            sled = MonoBehaviour.Instantiate(sledPrefab);
            BoardController.BOARD.PlacePiece(sled, Location);
        }
    }

    public IEnumerator runTrayMotion() {
        PlaySoundClip();
        SoundPlayer.PlayQueue();

        // Otis is parented to the sled so it moves along with it.
        Otis.otis.Piece.transform.parent = sled.transform;

        Animator otisAnim = Otis.otis.Piece.GetComponent<Animator>();
        Animator anim = this.Piece.GetComponent<Animator>();
        anim.SetBool("On", true);

        anim = otherEnd.Piece.GetComponent<Animator>();
        anim.SetBool("On", true);

        float t = 0;

        // Sled position eases from this end to the other by Otis's animation progress, frame by
        // frame, until Otis returns to idle.
        while (otisAnim.GetCurrentAnimatorStateInfo(0).shortNameHash != Otis.IDLE_HASH) {
            t = otisAnim.GetCurrentAnimatorStateInfo(0).normalizedTime;
            sled.transform.position = Vector3.Lerp(this.Piece.transform.position, otherEnd.Piece.transform.position, Mathf.SmoothStep(0, 1, t));
            yield return null;
        }

        Otis.otis.Piece.transform.parent = sled.transform.parent;
        sled.transform.localPosition = otherEnd.Piece.transform.localPosition;
        Otis.otis.Piece.transform.localPosition = otherEnd.Piece.transform.localPosition;
        otherEnd.sled = sled;
        sled = null;

        // The handoff holds from the current time step to the last, so earlier steps still show
        // the sled here.
        for (int i = GameManager.Timecrunch.currentTime; i < 100; i++) {
            states[i].hasTray = false;
            otherEnd.states[i].hasTray = true;
        }

        anim = this.Piece.GetComponent<Animator>();
        anim.SetBool("On", false);
        anim = otherEnd.Piece.GetComponent<Animator>();
        anim.SetBool("On", false);
    }

    public bool HasTray {
        get {
            // False when no GameManager exists yet.
            return GameManager.Timecrunch && states[GameManager.Timecrunch.currentTime].hasTray;
        }
    }

    public override XY Location {
        get {
            return new XY(x, y);
        }
    }

    public override bool killsOtisAt(XY pos) {
        return false;
    }

    public override void ResetEntity() {
        // Pairs only if the two ends are not already linked to each other; the partner's
        // startPiece is set opposite to this one, so exactly one end starts with the sled.
        if (!otherEnd || otherEnd.otherEnd != this) {
            List<Tray> trays = GameManager.Timecrunch.level.entities.FindAll(
              (EntityObject o) => o is Tray && o != this
            ).ConvertAll((EntityObject o) => (Tray)o);

            otherEnd = this.findOtherEnd(trays);

            if (otherEnd) {
                otherEnd.startPiece = !startPiece;
            }
        }

        ReleaseGameObjects();

        if (sled) {
            UnityEngine.Object.Destroy(sled);
            sled = null;
        }

        states = new State[100];

        for (int i = 0; i < 100; i++) {
            states[i].hasTray = startPiece;
        }
    }

    public override void AfterTime() {
        if (HasTray) {
            if (!sled) {
                sled = otherEnd.sled;
                otherEnd.sled = null;
                sled.transform.localPosition = Piece.transform.localPosition;
            }
        }
    }

    public override void TriggerAnimation() {
        if (HasTray) {
            if (!sled) {
                sled = otherEnd.sled;
                otherEnd.sled = null;
                sled.transform.localPosition = Piece.transform.localPosition;
            }
        }
    }

    /// <summary>
    /// The reverse of runTrayMotion's handoff, placing the sled on this end from time onward.
    /// </summary>
    public void PrepareTeleport(int time) {
        for (int i = time; i < 100; i++) {
            states[i].hasTray = true;
            otherEnd.states[i].hasTray = false;
        }
    }

    public override void AfterMove() {

    }

    public Tray findOtherEnd(List<Tray> trays) {
        XY pos = Location;
        Vector2 dir = direction.vector();

        // Steps along direction and checks each square, stopping once past the board edge. The
        // partner must face the opposite way; both ends are linked on success, and null means no
        // partner.
        while (pos.x >= 0 && pos.x < 7 && pos.y >= 0 && pos.y < 7) {
            pos = ((Vector2)pos + dir).ToXY();

            Tray o = trays.Find((Tray t) => t.Location.Equals(pos) && t.direction.Opposite() == direction);

            if (o) {
                o.otherEnd = this;
                otherEnd = o;
                return o;
            }
        }

        return null;
    }

    public bool blocking() {
        return true;
    }

    private struct State {
        public bool hasTray;
    }
}
