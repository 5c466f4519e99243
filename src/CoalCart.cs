/*
 * A pushable coal cart whose emptied state is a step number rather than a flag. timeEmptied holds
 * the step at which its coal is tipped out, with 100 meaning never and -1 meaning empty from the
 * start. IsEmpty and IsFull compare that step with the current time, so rewinding time restores
 * the cart's contents. Pushing the cart, or it going inactive, before that step cancels the
 * pending fill on the level's fuel entity.
 */
using UnityEngine;
using System;

public class CoalCart : PushableObject {

	public Direction direction;
	public bool empty;
	private int timeEmptied = 100; // 100 = never

	public int Emptied {
		get { return timeEmptied; }
	}

    public bool IsEmpty
    {
    	get { return (empty || GameManager.Timecrunch.currentTime >= timeEmptied);}
    }

    public bool IsFull
    {
        get { return (!empty && GameManager.Timecrunch.currentTime < timeEmptied); }
    }

    /// <summary>
    /// Both sentinels are excluded: -1 from a cart that starts empty and 100 for never, so only a
    /// fill at a step from 0 to 99 counts.
    /// </summary>
    public bool WasEmptied
    {
    	get { return timeEmptied < 100 && timeEmptied >= 0; } // 100 = never
    }

	public override void SetInitialState()
	{
		Animator ani = Piece.GetComponent<Animator>();
		ani.SetInteger("Direction", (int) direction);
		ani.SetTrigger("Reset");
		ani.SetBool("Full", !empty);
	}

	public override void ResetEntity() {
		base.ResetEntity();
		// An initially empty cart gets -1, which makes IsEmpty true at every step from 0 on.
		timeEmptied = empty ? -1 : 100; // 100 = never
	}

	public void FillNow(int t) {
		timeEmptied = t;
	}

	public override void AfterTime()
	{
		base.AfterTime();

		BoardController.BOARD.PlacePiece(Piece, Location);
		Piece.SetActive(IsActive);
		if (IsActive)
		{
			Animator ani = Piece.GetComponent<Animator>();
			ani.SetInteger("Direction", (int) direction);
			ani.SetBool("Full", IsFull);
			ani.SetTrigger("Reset");
		}
	}

    public override void Push(XY to)
    {
        base.Push(to);
        // Only a cart that started full and has an emptying step still ahead of now is undone, so
        // the fuel entity forgets the cart.
        if (!empty && WasEmptied && GameManager.Timecrunch.currentTime < timeEmptied) // filling with coal
        {
            timeEmptied = 100;
            GameManager.Timecrunch.genFuel.CancelFill();
        }
    }

    public override void AfterMove()
    {
        base.AfterMove();
        // This is the same undo as in Push, applied once the cart is no longer active, and it
        // checks that genFuel exists first.
        if (!empty && WasEmptied && GameManager.Timecrunch.currentTime < timeEmptied && !IsActive)
        {
            timeEmptied = 100;
            if (GameManager.Timecrunch.genFuel)
            {
                GameManager.Timecrunch.genFuel.CancelFill();
            }
        }
        
    }
    public override void TriggerAnimation()
	{
		base.TriggerAnimation();

		int currentTime = GameManager.Timecrunch.currentTime;
		// At step 0 there is no earlier location to animate from.
		if (currentTime <= 0)
			return;

		XY from = locationAt(currentTime-1);
		XY to = Location;
		bool trigFill = GameManager.Timecrunch.currentTime == timeEmptied;

		// A move takes precedence: the fill animation plays only when the cart stayed put at its
		// emptying step.
		if (! from.Equals(to))
		{
            Piece.GetComponent<PushableControl>().BeginMoving(from, to);
			Piece.GetComponent<Animator>().SetTrigger("Move");
            Piece.GetComponent<Animator>().speed = Otis.otis.animationSpeed;
        
            // Random.Range with ints 0 and 2 returns 0 or 1, so each of the two move sounds is
            // picked with even odds.
            PlaySoundClip("Move" + (UnityEngine.Random.Range(0, 2) > 0 ? "" : "2"),0);
        }
		else if (trigFill)
		{
            Piece.GetComponent<Animator>().SetTrigger("Fill");
            Piece.GetComponent<Animator>().speed = Otis.otis.animationSpeed;

            PlaySoundClip("Toss",0);
        }
	}
    
	public override void EndAnimation()
	{
		base.EndAnimation();

        if (Piece.activeSelf)
        {
            Piece.GetComponent<Animator>().speed = 1;
            Piece.GetComponent<Animator>().SetBool("Full", IsFull);
            Piece.GetComponent<Animator>().SetTrigger("Reset");
        }

		if (!IsActive)
		{
			Piece.SetActive(false);
		}
	}

    public override bool pushable()
    {
    	// The cart moves only when its direction and Otis's direction have equal enum values mod
    	// 2, e.g. 0 and 2 match, 1 and 2 do not.
    	return base.pushable() && ((byte)direction % 2 == (byte) Otis.otis.CurrentDirection % 2);
    }
}
