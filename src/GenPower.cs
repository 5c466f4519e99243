/*
 * A blocking generator entity that shows On when it has no linked fuel entity or that entity is
 * fueled. GenFuel's EndAnimation turns it on, with a sound, by calling OnPower.
 */
using UnityEngine;
using System;

public class GenPower : EntityObject, IPowerConsumer, IBlocking {

	public Direction direction;
	[NonSerialized] public GenFuel genFuel;

	public override XY Location {
		get { return new XY(x,y);}
	}

	public override bool killsOtisAt(XY pos) {
		return false;
	}

	public override void ResetEntity() {
		ReleaseGameObjects();
	}

	public override void AfterTime() {
        Animator ani = Piece.GetComponent<Animator>();
        ani.SetBool("On", genFuel == null || genFuel.IsFueled);
        ani.SetTrigger("Reset");
    }
    public override void AfterMove() { }

	public override void SetInitialState()
	{
		Animator ani = Piece.GetComponent<Animator>();
		// The initial state reads the starting fueled flag, while AfterTime uses IsFueled, which
		// also counts a delivered coal cart.
		ani.SetBool("On", genFuel == null || genFuel.fueled);
		ani.SetTrigger("Reset");
	}

    public bool blocking()
    {
        return true;
    }

    public void OnPower()
	{
		Animator ani = Piece.GetComponent<Animator>();
		ani.SetBool("On", true);
		PlaySoundClip();
	}
}
