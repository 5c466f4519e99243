/*
 * Keeps the plate's "Pressed" animator flag in step with whether it is weighed down: it is pressed
 * when any Otis, current or earlier, stands on it at the game's current time, or a grounded
 * pushable object sits on its square. AfterTime and SetInitialState set the flag directly. During
 * a move, TriggerAnimation releases it early and EndAnimation presses it only once motion ends.
 */
using UnityEngine;

public class PressurePlate : EntityObject
{
    override public void AfterTime()
    {
        Piece.GetComponent<Animator>().SetBool("Pressed", IsPressed);
    }

    override public void AfterMove()
    {}

    public bool IsPressed
    {
        get
        {
            // Get game manager
            XY spot = Location;

            // First check if Otis is here
            if (Otis.otis && Otis.otis.anyOtisAt(x, y))
            {
                return true;
            }

            // Get the first thing in this location
            return GameManager.Timecrunch.level.entities.Find(
                delegate(EntityObject o) { 
                    // The first grounded pushable found here counts as pressed, and no match
                    // counts as not pressed.
                    return (o is PushableObject && o.Location.Equals(spot)) ? ((PushableObject)o).Grounded : false;
                }
            );
        }
    }
    
    override public XY Location
    {
        get { return new XY(x,y); }
    }

    // Things that all entities have to have
    override public void SetInitialState()
    {
        Piece.GetComponent<Animator>().SetBool("Pressed", IsPressed);
    }
    
    override public bool killsOtisAt(XY pos)
    {
        return false;
    }
    
    override public void ResetEntity()
    {
        ReleaseGameObjects();
    }

    public override void TriggerAnimation()
    {
        Animator anim = Piece.GetComponent<Animator>();

        bool wasPressed = anim.GetBool("Pressed");

        // The Off sound plays only when the stored flag changes, not on every call.
        if (wasPressed && !IsPressed)
        {
            anim.SetBool("Pressed", false);
            PlaySoundClip("Off", 0);
        }
    }
    public override void EndAnimation()
    {
        Animator anim = Piece.GetComponent<Animator>();
        if (IsPressed && !anim.GetBool("Pressed"))
        {
            anim.SetBool("Pressed", true);
            PlaySoundClip("On", 0);
        }
    }
}
