/*
 * Refuel station that blocks movement and never kills Otis. RefuelOtis starts a stage counter that
 * each AfterMove or AfterTime advances while powered. The station counts as ready at stage 0 and
 * at stages 5 and 6, and plays its ready sound when the animation reaches stage 6.
 */
using UnityEngine;

public class Refueler : EntityObject, IPowerConsumer, IBlocking {
    public int fuel = 25;

    private int stage;

    public override XY Location {
        get {
            return new XY(x, y);
        }
    }

    public Refueler() {
    }

    /// <summary>
    /// After RefuelOtis the stages run 1, 2, 3, 4, 5, 6, then 0; only 5, 6 and 0 count as ready.
    /// </summary>
    public bool IsReady {
        get {
            return stage == 0 || stage > 4;
        }
    }

    public override bool killsOtisAt(XY pos) {
        return false;
    }

    public override void ResetEntity() {
        ReleaseGameObjects();
        stage = 0;
    }

    public override void SetInitialState() {
        bool powered = GameManager.Timecrunch.IsPoweredOn;

        Animator animator = Piece.GetComponent<Animator>();
        animator.SetBool("On", powered);
        animator.SetTrigger("Reset");
        animator.SetInteger("Stage", 0);
    }

    public override void AfterTime() {
        bool powered = GameManager.Timecrunch.IsPoweredOn;

        Animator animator = Piece.GetComponent<Animator>();
        animator.SetBool("On", powered);

        // With the power off or no refuel under way, the animation resets and the stage is left
        // unchanged.
        if (!powered || stage == 0) {
            animator.SetTrigger("Reset");
        }
        else {
            if (stage > 5) {
                stage = 0;
            }

            if (stage > 0) {
                stage += 1;
                animator.SetInteger("Stage", stage);
            }
        }
    }

    /// <summary>
    /// A stage above 5 wraps to 0 before the increment, so stage 6 becomes 0 and not 1.
    /// </summary>
    public override void AfterMove() {
        if (stage > 5) {
            stage = 0;
        }

        if (stage > 0) {
            stage += 1;
        }
    }

    public override void TriggerAnimation() {
        bool powered = GameManager.Timecrunch.IsPoweredOn;

        Animator animator = Piece.GetComponent<Animator>();
        animator.SetBool("On", powered);
        animator.SetInteger("Stage", stage);

        if (stage == 6) {
            Piece.GetComponent<RefuelPieceControl>().PlayReadySound();
        }
    }

    /// <summary>
    /// Sets stage 1 so the next step starts the countdown.
    /// </summary>
    public void RefuelOtis() {
        Animator animator = Piece.GetComponent<Animator>();
        animator.SetTrigger("Fuel");
        animator.SetInteger("Stage", 1);
        stage = 1;
    }

    public bool blocking() {
        return true;
    }

    public void OnPower() {
        Animator animator = Piece.GetComponent<Animator>();
        animator.SetBool("On", true);
    }
}
