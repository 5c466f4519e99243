/*
 * Steam trap that kills Otis on its square while on. In cycle mode the trap runs a six-step cycle
 * shifted by cycleOffset and is on at phases 2 and 3. In triggered mode it is on when every
 * plate's pressed state equals its triggerOn flag. setStage recomputes the stage and animator
 * values after each move or time jump. TriggerAnimation plays the result and shows steam when a
 * pushable sits on the trap.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TriggerPoint {
    public PressurePlate plate;
    public bool triggerOn = true;
}

public class SteamTrap : EntityObject {
    public TrapMode trapMode;

    [Range(1, 8)]
    public int cycleOffset = 1;

    public List<TriggerPoint> triggers = new List<TriggerPoint>();

    [System.NonSerialized]
    private int stage;

    [System.NonSerialized]
    private bool pressed = true;

    [System.NonSerialized]
    private GameObject triggerLights;

    public override XY Location {
        get {
            return new XY(x, y);
        }
    }

    public override bool killsOtisAt(XY pos) {
        return Location.Equals(pos) && IsOn();
    }

    private bool IsOn() {
        if (trapMode == TrapMode.TRIGGERED) {
            bool triggered = true;

            foreach (TriggerPoint tp in triggers) {
                triggered = triggered && tp.plate.IsPressed == tp.triggerOn;
            }

            return triggered;
        }

        // Example: with cycleOffset 1, time 1 gives phase 2 (on) and time 3 gives phase 4 (off).
        // With no triggers, triggered mode is always on.
        int time = (cycleOffset + GameManager.Timecrunch.currentTime) % 6;
        return time == 2 || time == 3;
    }

    public override void ResetEntity() {
        stage = 0;
        ReleaseGameObjects();
    }

    public override void SetInitialState() {
        if (trapMode == TrapMode.TRIGGERED) {
            // Finds the child named ToggleLights, including inactive children, for the plate
            // indicator lights.
            Transform[] children = Piece.GetComponentsInChildren<Transform>(true);

            foreach (Transform t in children) {
                if (t.gameObject.name == "ToggleLights") {
                    triggerLights = t.gameObject;
                    triggerLights.SetActive(true);
                    break;
                }
            }
        }

        setStage();

        Piece.GetComponent<Animator>().SetBool("On", stage == 2);
        Piece.GetComponent<Animator>().SetTrigger("Reset");

        if (trapMode == TrapMode.TRIGGERED) {
            triggerLights.GetComponent<Animator>().SetBool("On", pressed);
        }
    }

    private void setStage() {
        if (trapMode == TrapMode.TRIGGERED) {
            bool triggered = true;

            // pressed is true only when every plate is pressed, or when there are none; it drives
            // the lights and is separate from the on test.
            pressed = true;

            foreach (TriggerPoint tp in triggers) {
                pressed = pressed && tp.plate.IsPressed;
                triggered = triggered && tp.plate.IsPressed == tp.triggerOn;
            }

            stage = triggered ? 2 : 0;
        }
        else {
            stage = (cycleOffset + GameManager.Timecrunch.currentTime) % 6;
        }

        Piece.GetComponent<Animator>().SetBool("Trigger", trapMode == TrapMode.TRIGGERED);
        Piece.GetComponent<Animator>().SetInteger("Stage", stage);
    }

    public override void AfterTime() {
        setStage();

        if (trapMode == TrapMode.TRIGGERED) {
            Piece.GetComponent<Animator>().SetBool("On", stage == 2);
            triggerLights.GetComponent<Animator>().SetBool("On", pressed);
        }

        Piece.GetComponent<Animator>().SetTrigger("Reset");
    }

    public override void AfterMove() {
        setStage();
    }

    public override void TriggerAnimation() {
        Animator animator = Piece.GetComponent<Animator>();
        animator.speed = Otis.otis.animationSpeed;

        if (trapMode == TrapMode.TRIGGERED) {
            triggerLights.GetComponent<Animator>().SetBool("On", pressed);

            // The activate sound plays only when the trap turns from off to on, with a different
            // second argument in FAST mode.
            bool wasOn = animator.GetBool("On");
            animator.SetBool("On", stage == 2);

            if (stage == 2 && !wasOn) {
                PlaySoundClip("activate", GamePrefs.mode() == GameMode.FAST ? 0 : 0.65f);
            }
        }
        else {
            animator.SetTrigger("NextCycle");
        }

        // Steam shows only when a pushable still active at the previous time step stands here. The
        // step is currentTime - 1 because animation runs after time has advanced. The particle
        // system is the piece's last child.
        if (stage == 2 || stage == 3) {
            XY pos = Location;
            int time = GameManager.Timecrunch.currentTime - 1;

            EntityObject e = GameManager.Timecrunch.level.entities.Find(
              (EntityObject o) => {
                  return
                    o != this &&
                    o is PushableObject &&
                    pos.Equals(o.Location) &&
                    !((PushableObject)o).deactivatedAt(time);
              }
            );

            ParticleSystem system = null;

            if (e) {
                int idx = Piece.transform.childCount - 1;
                system = Piece.transform.GetChild(idx).gameObject.GetComponent<ParticleSystem>();
            }

            if (system) {
                PlaySoundClip(0.4f);
                system.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Restores normal speed after TriggerAnimation used Otis's animation speed.
    /// </summary>
    public override void EndAnimation() {
        Piece.GetComponent<Animator>().speed = 1;
    }
}
