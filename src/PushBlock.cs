/*
 * A pushable block that always fills pits. After each time step it snaps its piece to its location
 * and shows or hides it by IsActive. When animating, it slides from its previous-step location
 * with a random push sound.
 */
using UnityEngine;

public class PushBlock : PushableObject
{
    public override void ResetEntity()
    {
        base.ResetEntity();
        ReleaseGameObjects();
    }

    public override bool FillsPit
    {
        get { return true; }
    }

    // Everything else
    public override void AfterTime()
    {
        base.AfterTime();
        BoardController.BOARD.PlacePiece(Piece, Location);    
        Piece.SetActive(IsActive);    
    }
    public override void TriggerAnimation()
    {
        base.TriggerAnimation();

        // Get the current time
        int time = GameManager.Timecrunch.currentTime;
        // At time zero there is no earlier step, so locationAt is never called with -1.
        if (time == 0)
            return;

        // Check if we have a new position
        XY lastLoc = locationAt(time-1);
        XY newLoc = Location;
        if (!lastLoc.Equals(newLoc))
        {
            Piece.GetComponent<PushableControl>().BeginMoving(lastLoc, newLoc);
            // The integer Random.Range excludes its upper bound, so this picks push1 to push3.
            int whichSound = Random.Range(1, 4);
            PlaySoundClip("push"+whichSound, 0);
        }
    }
    public override void EndAnimation()
    {
        base.EndAnimation();
        Piece.SetActive(IsActive);
    }
}
