/*
 * A grinder trap that kills Otis only on its own tile while it is on. In triggered mode it is on
 * when each trigger's plate pressed state equals that trigger's triggerOn value, and its
 * ToggleLights child shows whether all plates are pressed. Otherwise it follows the level's power.
 * During animation it plays an activation sound when it switches from off to on, and shows
 * particles if a grounded pushable is on its tile.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Grinder : EntityObject, IPowerConsumer {

	public TrapMode trapMode;
    public List<TriggerPoint> triggers = new List<TriggerPoint>();
    [NonSerialized] private GameObject triggerLights;
    
    public Grinder()
    {
        triggers = new List<TriggerPoint>();
    }

	public override XY Location {
		get { return new XY(x,y);}
	}

	public override bool killsOtisAt(XY pos) {
		return IsOn() && Location.Equals(pos);
	}

	public override void SetInitialState()
	{
        if (trapMode == TrapMode.TRIGGERED)
        {
            // The lights object is searched among inactive children too and switched on, and it is
            // only assigned here, so the later triggered-mode updates depend on this running
            // first.
            foreach (Animator a in Piece.GetComponentsInChildren<Animator>(true))
            {
                if (a.gameObject.name == "ToggleLights")
                {
                    triggerLights = a.gameObject;
                    triggerLights.SetActive(true);
                    break;
                }
            }
        }
        Animator ani = Piece.GetComponent<Animator>();
		ani.SetBool("On", IsOn());
        if (trapMode == TrapMode.TRIGGERED)
        {
            triggerLights.GetComponent<Animator>().SetBool("On", IsPressed());
        }
    }

    private bool IsOn()
    {
        if (trapMode == TrapMode.TRIGGERED)
        {
            bool triggered = true;
            foreach (TriggerPoint t in triggers)
            {
                // With no triggers the loop never runs and the grinder counts as on, and a trigger
                // whose triggerOn is false needs its plate released.
                triggered = (triggered && t.plate.IsPressed == t.triggerOn);
            }
            return triggered;
        }

        return GameManager.Timecrunch.IsPoweredOn;
    }

    private bool IsPressed()
    {
        if (trapMode == TrapMode.TRIGGERED)
        {
            bool triggered = true;
            foreach (TriggerPoint t in triggers)
            {
                triggered = triggered && t.plate.IsPressed;
            }
            return triggered;
        }
        // Untriggered grinders report not pressed, and the value is only read in triggered mode.
        return false;
    }

    public void OnPower()
	{
        if (trapMode != TrapMode.TRIGGERED)
        {
            Animator ani = Piece.GetComponent<Animator>();
            ani.SetBool("On", true);
        }
	}

	public override void ResetEntity() {
		ReleaseGameObjects();
	}

	public override void AfterTime() {
        Animator ani = Piece.GetComponent<Animator>();
        ani.SetBool("On", IsOn());
        if(trapMode == TrapMode.TRIGGERED){
            triggerLights.GetComponent<Animator>().SetBool("On", IsPressed());
        }
    }
    public override void AfterMove() { }

    public override void TriggerAnimation()
    {
        bool isOn = IsOn();
        Animator ani = Piece.GetComponent<Animator>();
        // The animator's stored On value is the previous state, so the activate sound plays only
        // on an off-to-on change.
        bool wasOn = ani.GetBool("On");
        ani.SetBool("On", isOn);
        if (trapMode == TrapMode.TRIGGERED)
        {
            triggerLights.GetComponent<Animator>().SetBool("On", IsPressed());
        }
        if (isOn)
        {
            if(!wasOn)
            {
                PlaySoundClip("activate");
            }
            XY pos = Location;
            // Deactivation is checked at the previous step, so a pushable still active at time-1
            // and grounded on this tile is treated as being ground.
            int time = GameManager.Timecrunch.currentTime - 1;
            EntityObject e = GameManager.Timecrunch.level.entities.Find(t => t != this && t is PushableObject && pos.Equals(t.Location) && !((PushableObject)t).deactivatedAt(time) && ((PushableObject)t).Grounded);
            ParticleSystem particles = null;
            if (e)
            {
                // Coal carts use the particle system on child index 2, and all other pushables use
                // the one on index 1.
                if (e is CoalCart)
                {
                    particles = Piece.transform.GetChild(2).gameObject.GetComponent<ParticleSystem>();
                }
                else
                {
                    particles = Piece.transform.GetChild(1).gameObject.GetComponent<ParticleSystem>();
                }
            }
            // The sound and particles play only when a matching pushable was found.
            if (particles)
            {
                PlaySoundClip(0.6f);
                particles.gameObject.SetActive(true);
            }
        }
           
    }
}
