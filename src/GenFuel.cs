/*
 * A blocking fuel entity for the generator. It is fueled either from the start or once a coal cart
 * registered through FillNow has emptied at or before the current step. CancelFill and ResetEntity
 * both drop that cart. At the exact step the cart empties, it plays the fill animation, and when
 * that animation ends it calls OnPower on every IPowerConsumer in the level.
 */
using UnityEngine;
using System;

public class GenFuel : EntityObject, IBlocking {
	
	public Direction direction;
	public bool fueled = true;
	[NonSerialized] public GenPower genPower;
	[NonSerialized] private CoalCart cc = null;


	public override XY Location {
		get { return new XY(x,y);}
	}

	public override bool killsOtisAt(XY pos) {
		return false;
	}

    public bool IsFueled
    {
    	// For example, with a cart emptied at step 5, the entity is fueled from step 5 on and
    	// unfueled again if time rewinds to step 4.
    	get { return fueled || (cc != null && cc.WasEmptied && GameManager.Timecrunch.currentTime >= cc.Emptied);}
    }

	public override void ResetEntity() {
		cc = null;
		ReleaseGameObjects();
	}

	public override void SetInitialState() {
		Animator ani = Piece.GetComponent<Animator>();
		ani.SetBool("On", IsFueled);
		ani.SetTrigger("Reset");
	}
	public override void AfterTime() {
		Animator ani = Piece.GetComponent<Animator>();
		ani.SetBool("On", IsFueled);
		ani.SetTrigger("Reset");
	}
	public void FillNow(CoalCart c) {
		cc = c;
	}
	public void CancelFill()
	{
		cc = null;
	}

	public override void TriggerAnimation() {
		// A generator fueled from the start has nothing to animate.
		if (fueled)
			return;

		if(cc && cc.Emptied == GameManager.Timecrunch.currentTime)
		{
			Piece.GetComponent<Animator>().SetTrigger("Fill");
		}

	}
	public override void EndAnimation() {
		if (fueled)
			return;
		
		if(cc && cc.Emptied == GameManager.Timecrunch.currentTime)
		{
			// This reacts only at the exact emptying step, so consumers are powered once rather
			// than on every later step.
			PlaySoundClip();

			// Notify all power consumers
			foreach (EntityObject e in GameManager.Timecrunch.level.entities)
			{
				if(e is IPowerConsumer){
					IPowerConsumer consumer = (IPowerConsumer)e;
					consumer.OnPower();
				}
			}
		}

	}

    public override void AfterMove(){}

	public bool blocking()
	{
		return true;
	}
}
