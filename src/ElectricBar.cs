using UnityEngine;
using System.Collections.Generic;
using System;

public class ElectricBar : EntityObject, IPowerConsumer, IBlocking{

	/// <summary>
	/// One on/off entry per time step 0..99; every index into it assumes currentTime stays below
	/// 100.
	/// </summary>
	[NonSerialized] bool[] state = new bool[100];
    /// <summary>
    /// Side output of ShouldBeOn: true when every trigger plate is pressed, whatever the triggerOn
    /// values; used only for the trigger lights.
    /// </summary>
    [NonSerialized] private bool pressed = true;
	public TrapMode trapMode;

	public List<TriggerPoint> triggers = new List<TriggerPoint>();
    [NonSerialized] private GameObject triggerLights;

    public ElectricBar()
    {
        triggers = new List<TriggerPoint>();
    }

	public override XY Location {
		get { return new XY(x,y);}
	}
        
	public bool WasOn
	{
        get {
            int time = GameManager.Timecrunch.currentTime-1;
            return (time >= 0 && state[time]);
        }
	}

	public bool IsOn {
		get {
			if(trapMode == TrapMode.TRIGGERED){
				// Triggered bars are worked out live from the plates and adjacent Teslas rather
				// than from the stored history.
				return ShouldBeOn() && !teslaNearby();
			}

			int time = GameManager.Timecrunch.currentTime;
			return state[time];
		}
	}
    /**
	 * Returns whether this bar should be on based on power level (for non-triggered traps) or whether all triggers are on (for triggered traps)
	 * Ignores whether a Tesla nearby and therefore discharging
	 */
	public bool ShouldBeOn(){
		if (trapMode == TrapMode.TRIGGERED) {
			bool triggered = true;
            pressed = true;
            foreach (TriggerPoint t in triggers)
            {
                pressed = pressed && t.plate.IsPressed;
				// Each trigger needs its plate to match triggerOn, so a trigger can require a
				// plate to be released.
				triggered = (triggered && t.plate.IsPressed == t.triggerOn);
			}
			return triggered;
		} 

		return GameManager.Timecrunch.IsPoweredOn;
	}

	public override bool killsOtisAt(XY pos) {
		return IsOn && Location.IsWithinOneBlock(pos);
	}

	public override void ResetEntity() {
        // Reset fills the whole history with the starting state so no earlier step reads stale
        // values.
        bool on = ShouldBeOn() && !teslaNearby();
		for (int i = 0; i < 100; i++)
		{
			state[i] = on;
		}

		ReleaseGameObjects();
	}

	public override void SetInitialState() {
        if (trapMode == TrapMode.TRIGGERED)
        {
            foreach (Transform t in Piece.GetComponentsInChildren<Transform>(true))
            {
                if (t.gameObject.name == "ToggleLights")
                {
                    triggerLights = t.gameObject;
                    triggerLights.SetActive(true);
                    break;
                }
            }
        }
        Animator ani = Piece.GetComponent<Animator> ();
		ani.SetBool("On", IsOn);
		ani.SetTrigger("Reset");

        if (trapMode == TrapMode.TRIGGERED)
        {
            // Called only to refresh the pressed field before it drives the lights.
            ShouldBeOn();
            triggerLights.GetComponent<Animator>().SetBool("On", pressed);
        };
    }

	public override void AfterTime() {
		bool on = IsOn;
		Animator ani = Piece.GetComponent<Animator> ();
		ani.SetBool("On", on);
		ani.ResetTrigger("Discharge");
		ani.SetTrigger("Reset");
        if (trapMode == TrapMode.TRIGGERED)
        {
            ShouldBeOn();
            triggerLights.GetComponent<Animator>().SetBool("On", pressed);
        }
    }

	public override void AfterMove() {
		// check if currently on, based on power settings or triggers
		bool on = ShouldBeOn();
		
		// if can be on
		if (on && ! IsOn && trapMode != TrapMode.TRIGGERED)
		{
			// if the bar was on at any earlier step
			int time = GameManager.Timecrunch.currentTime;
			// A powered bar that was on at any earlier step counts as already discharged and does
			// not recharge on its own.
			for (int i = time; i >= 0; i--)
			{
				if (state[i])
				{
					on = false;
				}
			}

			// if the bar was on in the previous step, and there's no Tesla here to discharge into, it stays on
			if (!on && state [time - 1])
			{
				XY pos = Location;
				Tesla t = (Tesla)GameManager.Timecrunch.level.entities.Find(e => e is Tesla && pos.IsWithinOneBlock(e.Location));
				if (t == null)
				{
					on = true;
				}
			} 
		}

		// an adjacent active Tesla grounds the charge
		if (on)
		{
			XY pos = Location;
            List<Tesla> activeTeslas = GameManager.Timecrunch.level.entities.FindAll(e => e is Tesla && pos.IsWithinOneBlock(e.Location) && ((Tesla)e).IsActive).ConvertAll<Tesla>(e => (Tesla)e);

			int time = GameManager.Timecrunch.currentTime;
			foreach (Tesla t in activeTeslas)
			{
				// Every adjacent active Tesla is told it grounded at this step, not just the first
				// one.
				t.ground(time);
                on = false;
			}
		}
		
		// Triggered bars rewrite the history every move, because their state follows the plates
		// rather than the history.
		if (on != IsOn || trapMode == TrapMode.TRIGGERED)
		{
			// state has changed at this time
			for (int i = GameManager.Timecrunch.currentTime; i < 100; i++)
			{
				state [i] = on;
			}
		}
	}

	public override void TriggerAnimation()
	{
		// if play two animations, Power is the second, because have to have been discharged before being powered back up
		if(trapMode == TrapMode.TRIGGERED && !WasOn && IsOn)
		{
		    Animator ani = Piece.GetComponent<Animator>();
		    ani.SetBool("On", true);
		    ani.SetTrigger("Power");
		}
        if (trapMode == TrapMode.TRIGGERED)
        {
            ShouldBeOn();
            triggerLights.GetComponent<Animator>().SetBool("On", pressed);
        }
    }

	public override void EndAnimation() {
		Animator ani = Piece.GetComponent<Animator> ();
		
		if (trapMode == TrapMode.TRIGGERED) {
			// The animator's current On bool stands for the shown state before this step.
			bool wasOn = ani.GetBool ("On");
			ani.SetBool ("On", IsOn);
		 	if (wasOn && !IsOn) {
				// discharging
				ani.SetBool ("Sparked", ShouldBeOn () && teslaNearby());
				ani.SetTrigger ("Discharge");
				PlaySoundClip ("Discharge");
			} else if (!IsOn) {
				ani.SetTrigger ("Reset");
			} else if (!WasOn && IsOn){
                //just Powering
                PlaySoundClip("Power");
            }
        } else if (!IsOn) {			
			bool wasOn = ani.GetBool("On");
			ani.SetBool("On", false);
			if (teslaNearby() && wasOn) {
				ani.SetTrigger("Discharge");
				PlaySoundClip("Discharge");
			} else {
				ani.SetTrigger("Reset");
			}	
		}
	}

	public bool blocking()
	{
		return true;
	}

	public void OnPower()
	{
		if(trapMode != TrapMode.TRIGGERED){
			Animator ani = Piece.GetComponent<Animator> ();
			if (teslaNearby())
			{
				ani.SetBool("On", false);
				ani.SetTrigger("Discharge");
				PlaySoundClip("Discharge");
			}
			else {
				ani.SetBool("On", true);
				ani.SetTrigger("Power");
				PlaySoundClip("Power");
			}
		}
	}

	/**
	 * Returns true if an active Tesla is adjacent
	 */
	private bool teslaNearby() {
		XY pos = Location;
		// A Tesla that was active on the previous step still counts, so a bar it has just grounded
		// still plays its discharge.
		EntityObject t = GameManager.Timecrunch.level.entities.Find(e => e is Tesla && pos.IsWithinOneBlock(e.Location) && (((Tesla)e).IsActive || (GameManager.Timecrunch.currentTime > 0 && ((Tesla)e).activeAt(GameManager.Timecrunch.currentTime-1))));
		return (t != null);
	}
}
