using UnityEngine;
using System.Collections.Generic;

public class Pit : EntityObject
{
	private bool fallSound;

	/// <summary>
	/// After a time jump, decides again which pushables sit in the pit: a pitted filler takes
	/// priority, otherwise the first filler gets pitted.
	/// </summary>
	override public void AfterTime()
	{
		// Get game manager
		int time = GameManager.Timecrunch.currentTime;
		XY spot = Location;

		// Get a list of things that happen to be here
		List<PushableObject> stuff = GameManager.Timecrunch.level.entities.FindAll(
			delegate(EntityObject e) { 
				return (e.Location.Equals(spot) && e != this && e is PushableObject);
			}
		).ConvertAll<PushableObject>(delegate(EntityObject e) { return (PushableObject)e; });
		stuff = stuff.FindAll(delegate(PushableObject e) {
			// Objects that were already deactivated the turn before are ignored; at time 0 the
			// turn before is taken as 0.
			return (!e.deactivatedAt(time > 0 ? time-1 : 0));
		});

		// Check if the time travel filled in a hole
		PushableObject filler = stuff.Find(delegate(PushableObject p) { return p.FillsPit && p.pitted(time); });
		if (!filler)
		{
			filler = stuff.Find(delegate(PushableObject p) { return p.FillsPit; });
			if (filler)
			{
				filler.pit(time);
			}
		}

		// Okay, we have something we found  
		if (filler)
		{
			// Now remove the filler from the stack

			// We already saw an action, so now we can activate the rest of the things
			// Merge everything else, anything else here gets activated
			stuff = stuff.FindAll(delegate(PushableObject p) { return p != filler; });

			// One filler? Then we are zeroed out
			if (stuff.Count > 1) {
				stuff.ForEach(delegate(PushableObject p) { p.merge(time); });
			} else if (stuff.Count == 1) {
				stuff[0].activate(time);
			}
		}
		else
		{
			// Nada, deactivate all
			if (stuff.Count > 1) {
				stuff.ForEach(delegate(PushableObject p) { p.deactivate(time); });
			} else if (stuff.Count == 1) {
				if (stuff[0].Grounded) {
					stuff[0].deactivate(time);
				} else {
					stuff[0].activate(time);
				}
			}
		}

		// Set the animation state
		Piece.GetComponent<Animator>().SetBool("Open", (filler == null));
		Piece.GetComponent<Animator>().SetTrigger("Reset");
	}

	override public void AfterMove()
	{
		// Get game manager
		fallSound = false;
		int time = GameManager.Timecrunch.currentTime;
		XY spot = Location;

		// Get a list of things that happen to be here
		List<PushableObject> stuff = GameManager.Timecrunch.level.entities.FindAll(
			delegate(EntityObject e) { 
				return (e.Location.Equals(spot) && e is PushableObject);
			}
		).ConvertAll<PushableObject>(delegate(EntityObject e) { return (PushableObject)e; });
		stuff = stuff.FindAll(delegate(PushableObject e) {
			// Fillers are kept even when they were deactivated before, so a pitted block still
			// counts as filling the pit.
			return (!e.deactivatedAt(time-1) || e.FillsPit);
		});
		
		// Check for weird chains
		PushableObject filler = stuff.Find(delegate(PushableObject p) { return p.FillsPit && p.pitted(time-1) && p.pitted(time); });
		if (!filler) {
			filler = stuff.Find(delegate(PushableObject p) { return p.FillsPit && p.pitted(time); });
		}
		if (!filler) {
			filler = stuff.Find(delegate(PushableObject p) { return p.FillsPit; });
			if (filler) {
				filler.pit(time);
			}
		}

		// Okay, we have something we found  
		if (filler)
		{
			// Now remove the filler from the stack

			// We already saw an action, so now we can activate the rest of the things
			// Merge everything else, anything else here gets activated
			stuff = stuff.FindAll(delegate(PushableObject p) { return p != filler; });

			// One filler? Then we are zeroed out
			if (stuff.Count > 1) {
				stuff.ForEach(delegate(PushableObject p) { p.merge(time); });
			} else if (stuff.Count == 1) {
				stuff[0].activate(time);
			}
		}
		else
		{
			// Nada, deactivate all
			if (stuff.Count > 1) {
				stuff.ForEach(delegate(PushableObject p) { p.deactivate(time); });
				fallSound = true;
			} else if (stuff.Count == 1){
				if (stuff[0].Grounded) {
					stuff[0].deactivate(time);
					fallSound = true;
				} else if (stuff[0].IsActive) {
					stuff[0].activate(time);
				}
			}
		}
	}

	// Things that all entities have to have
	override public void ResetEntity()
	{
		ReleaseGameObjects();
	}
	override public void SetInitialState()
	{
		Piece.GetComponent<Animator>().SetBool("Open", true);
		Piece.GetComponent<Animator>().SetTrigger("Reset");
	}
	
	override public bool killsOtisAt(XY pos)
	{
		// The pit is deadly only while no push block is on its cell at the current time.
		return (pos.Equals(Location) && !filled(GameManager.Timecrunch.currentTime));
	}
	
	public bool filled(int time)
	{
		XY pos = Location;
		return (GameManager.Timecrunch.level.entities.Find(
			delegate(EntityObject e) { 
				return (e is PushBlock && ((PushBlock)e).FillsPit && ((PushBlock)e).locationAt(time).Equals(pos));
			}
		));
	}
	
	override public XY Location
	{
		get { return new XY(x,y); }
	}

	public override void EndAnimation()
	{
		int time = GameManager.Timecrunch.currentTime;
		// The close sound plays only on the turn the pit becomes filled; otherwise a fall sets off
		// the fall sound.
		if (filled(time) && !filled(time-1))
		{
			Piece.GetComponent<Animator>().SetBool("Open", false);
			PlaySoundClip(0);
		}
		else if (fallSound)
		{
			PlaySoundClip("Fall",0);
		}
	}
}
