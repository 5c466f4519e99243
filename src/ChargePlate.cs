/*
 * A plate entity that is on only when it has at least one trigger and every trigger's plate is
 * pressed. Its animator's Pressed flag mirrors that state, and it never kills Otis.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ChargePlate", menuName = "Entities/ChargePlate", order=1)]
public class ChargePlate : EntityObject 
{	
	public List<TriggerPoint> triggers;

    public ChargePlate()
    {
        triggers = new List<TriggerPoint>();
    }

	public bool IsOn() {
		// Starting from the count check means an empty trigger list yields false, so a plate with
		// no triggers never turns on.
		bool result = triggers.Count > 0;
		foreach (TriggerPoint t in triggers) {
			result = result && t.plate.IsPressed;
		}
		return result;
	}
		
	public override XY Location {
		get {return new XY(x,y);}
	}

	public override bool killsOtisAt(XY pos) {
		return false;
	}

	public override void ResetEntity() {
		ReleaseGameObjects();
	}

	public override void AfterTime() {
	}

	public override void AfterMove()
	{
	}

    public override void TriggerAnimation()
    {

        Piece.GetComponent<Animator>().SetBool("Pressed", IsOn());
    }

}
