using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

// Main control for Otis
// This script is in control of the current Otis (and thus handles),
// the collections (oldis), animating, and input
public class Otis : EntityObject
{
    public const float FAST_MODE_SPEED = 5f;

    // Oldis reference to prefab
    public GameObject OldisPrefab;

    // Animation variables
    public bool IsAnimating
    {
        get { return animating; }
    }

    // Speed for determining how much we increment time by when checking
    // for "moment-of-death" animation triggers
    [System.NonSerialized]
    public float animationSpeed = 1.75f;

    // This is a convenience for referencing Otis in scripts
    public static Otis otis = null;

    // Animation parameters
    private const string U_TURN = "U-Turn";
    private const string TURN_LEFT = "Turn-Left";
    private const string TURN_RIGHT = "Turn-Right";
    private const string FORWARD = "Walk";
    private const string PUSH = "Push";
    private const string FAIL = "Fail";
    private const string BLINK = "Blink";
    public static int IDLE_HASH = Animator.StringToHash("Idle");
    public static int TT_BACK_HASH = Animator.StringToHash("TimeTravel Back");
    public static int TT_OUT_HASH = Animator.StringToHash("TimeTravel Out");

    // Enum for move states
    public enum MoveState : byte
    {
        Idle = 100, Left, Right, Blocked, Push, Forward, Teleport, Refuel
    }

    // Oldis wrapper
    private class OldisWrapper
    {
        public GameObject oldis;
        public State[] states;
        public int t0;
        public string animation = string.Empty;

        /// <summary>
        /// A copy covers times t0 through t0+states.Length-1; a copy made from t0=3 to time 5 has 3
        /// states and is active at 3, 4 and 5.
        /// </summary>
        public bool activeAt(int t) { return (t >= t0 && t < t0+states.Length); }
        /// <summary>
        /// Only valid when activeAt(t) holds, otherwise the index falls outside the array.
        /// </summary>
        public State stateAt(int t) { return states[t-t0]; }
    }

    // Private data structures
    private struct State
    {
        public byte x, y;
        public Direction direction;
        public MoveState moveState;

        public XY Location
        {
            get { return new XY(x,y); }
        }
    }
    /// <summary>
    /// One slot per turn with time as the index, so a run can hold at most 99 moves; incrementTime
    /// writes time+1 with no bound check.
    /// </summary>
    private State[] states = new State[100];

    // Private variables
    private int time;            // The current time (which * can * be neg)
    private int t0;              // The previous-time created (always pos)
    public Direction direction;
    private List<OldisWrapper> oldies = new List<OldisWrapper>();
    private string animation;
    private bool animating;
    private XY teleportTo;
    private float _normalTime;

    [System.NonSerialized]
    public XY deathLocation = new XY(-1,-1);
    
    public Vector2 Facing
    {
        get
        {
            return states[time].direction.vector();
        }
    }

    public Direction CurrentDirection
    {
        get
        {
            return states[time].direction;
        }
        set
        {
            states[time].direction = value;
        }
    }
    public MoveState LatestState
    {
        get { return states[time].moveState; }
        set { states[time].moveState = value; }
    }

    public override XY Location
    {
        get { return states[time].Location; }
    }

    // Otherwise override
    public override bool killsOtisAt(XY pos) {
        return false;
    }

    /// <summary>
    /// Drops every past copy and rebuilds slot 0 from the placed x, y and direction, so a level
    /// restarts with no history.
    /// </summary>
    public override void ResetEntity()
    {
        // Set times back
        t0 = 0;
        time = 0;
        
        // Clean up
        foreach (OldisWrapper wrapper in oldies) {
            if (wrapper.oldis)
            {
                Destroy(wrapper.oldis);
                wrapper.oldis = null;
            }
        }
        oldies.Clear();
        
        // Set states
        states[t0].direction = direction;
        states[t0].x = x;
        states[t0].y = y;
        states[t0].moveState = MoveState.Idle;

        // Reset animation speed
        animationSpeed = (GamePrefs.mode() == GameMode.FAST) ? FAST_MODE_SPEED : 1;
        animating = false;
        animation = string.Empty;

        ReleaseGameObjects();
    }

    /// <summary>
    /// Freezes the moves made since t0 into a new past copy, then restarts the live Otis at t2 from
    /// the state he was in before jumping.
    /// </summary>
    public void TimeTravel(int t2)
    {
        // If we did not move, then move to idle
        states[time].moveState = MoveState.Idle;

        // Add this to the oldis array
        int duration = time-t0+1;
        OldisWrapper oldis = new OldisWrapper();
        oldis.t0 = t0;
        oldis.oldis = makeOldis();
        oldis.states = new State[duration];
        System.Array.Copy(states, t0, oldis.states, 0, duration);
        oldies.Add(oldis);
        
        // This must run before t0 and time change, because it reads the slot at the old time.
        states[t2] = states[time];
        // From here on, copies made later start at t2, and anything stored after t2 in states is
        // overwritten as play goes on.
        t0 = time = t2;

        // Now set up where each one should be
        foreach (OldisWrapper wrapper in oldies)
        {
            if (wrapper.activeAt(time))
            {
                BoardController.BOARD.PlacePiece(wrapper.oldis, wrapper.stateAt(time).Location);
                oldisDirection(wrapper.oldis, (byte)wrapper.stateAt(time).direction);

                wrapper.oldis.SetActive(true);
                Animator anim = wrapper.oldis.GetComponent<Animator>();
                anim.SetInteger("Direction", (byte)wrapper.stateAt(time).direction);
                anim.SetTrigger("Reset");
            }
            else
            {
                wrapper.oldis.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The copy starts hidden; TimeTravel or ActivateOldies turns it on when its time range covers
    /// the current time.
    /// </summary>
    private GameObject makeOldis()
    {
        GameObject ret = GameObject.Instantiate(OldisPrefab);
        GameObject p = this.Piece;

        ret.SetActive(false);
        return ret;
    }

    // Actions
    public void turnRight()
    {
        // If we are turning, then set a new direction
        states[time].moveState = MoveState.Right;

        // Finalize animation and time state
        incrementTime();
        states[time].direction = states[time].direction.Right();
        animation = TURN_RIGHT;
    }
    public void turnLeft()
    {
        // If we are turning, then set a new direction
        states[time].moveState = MoveState.Left;
        
        // Finalize animation and time state
        incrementTime();
        states[time].direction = states[time].direction.Left();
        animation = TURN_LEFT;
    }
    public void forward()
    {
        // Check if we are blocked
        XY location = DirExt.ToXY((Vector2)this.Location + this.Facing);
        if (isBlockedAt(location))
        {
            // Check for a tray
            Tray tray = findTrayAt(location);
            
            // If we are on a tray, then let's move on the tray
            if (tray)
            {
                // The landing cell is one step past the tray's far end in the facing direction;
                // TryToRide later writes this cell into the state.
                teleportTo = DirExt.ToXY((Vector2)tray.otherEnd.Location + this.Facing);
                if (!isBlockedAt(teleportTo))
                {
                    // Okay, we are good!
                    states[time].moveState = MoveState.Teleport;
                    animation = FORWARD;

                    // Go for it
                    tray.PrepareTeleport(time);
                }
                else
                {
                    location = Location;
                    states[time].moveState = MoveState.Idle;
                    animation = FAIL;
                }
            }
            else
            {
                // Try to push on the cart
                IPushableObject cart = moveableAt(location);
                if (cart != null)
                {
                    // A cart moves one more cell in the facing direction, and it moves only if
                    // that cell is free.
                    XY newCart = DirExt.ToXY((Vector2)location + this.Facing);
                    if (!isBlockedAt(newCart))
                    {
                        // Now push onto this end
                        cart.Push(newCart);
                        animation = PUSH;
                        states[time].moveState = MoveState.Push;
                    }
                    else
                    {
                        // A full coal cart blocked by an unfueled generator fills it at the next
                        // turn, but Otis himself still records a failed move.
                        if (cart is CoalCart)
                        {
                            // Get the cart
                            CoalCart coal = (CoalCart)cart;
                            GenFuel gen = GameManager.Timecrunch.genFuel;

                            // Check if we are putting this cart into the gen
                            if (!coal.IsEmpty && gen)
                            {
                                if (gen.Location.Equals(newCart) && !gen.IsFueled)
                                {
                                    // This can be done now
                                    coal.FillNow(time + 1);
                                    gen.FillNow(coal);
                                }
                            }
                        }

                        location = Location;
                        states[time].moveState = MoveState.Idle;
                        animation = FAIL;
                    }
                }
                else
                {
                    location = Location;
                    states[time].moveState = MoveState.Idle;
                    animation = FAIL;
                }
            }
        }
        else
        {
            // Next check if we can move in a refueler
            Refueler refueler = findRefuelerNear(location);

            // We are clear to go!
            states[time].moveState = MoveState.Forward;
            animation = FORWARD;

            // Check if the refueler is ready to go
            if (refueler && refueler.IsReady)
            {
                states[time].moveState = MoveState.Refuel;
            }
        }

        // Finalize animation and time state
        incrementTime();
        // Written after incrementTime so that the new position goes only into the next slot and
        // the previous slot keeps where he stood.
        states[time].x = (byte)location.x;
        states[time].y = (byte)location.y;
    }
    
    // Helper functions
    private void oldisDirection(GameObject oldis, int dir)
    {
        // The copy prefab is expected to have four children, one per direction value 0 to 3; only
        // the one for dir stays visible.
        for (int i = 0; i < 4; ++i)
        {
            GameObject child = oldis.transform.GetChild(i).gameObject;
            child.SetActive(i == dir);
        }
    }

    // Handle laying out a series of animations within the current animation run
    private void ActivateOldies()
    {
        foreach (OldisWrapper wrapper in oldies)
        {
            // Check if we are active
            bool active = wrapper.activeAt(time);

            wrapper.oldis.SetActive(active);
            Animator anim = wrapper.oldis.GetComponent<Animator>();

            // If active, then set to run
            if (active)
            {
                int dir = (byte)wrapper.stateAt(time).direction;
                oldisDirection(wrapper.oldis, dir);
                
                // Change to the new animation
                anim.speed = animationSpeed;
                anim.SetInteger("Direction", dir);
                if (wrapper.animation != string.Empty)
                {
                    anim.SetTrigger(wrapper.animation);
                }
                else
                {
                    anim.SetTrigger("Reset");
                }
            }
        }
    }

    // Find other otis
    public bool anyOtisAt(int x, int y)
    {
        // This is gameManager not otis, since we always use this function in
        // a non-otis manner (otis should always be * now * until we get there)
        int currentTime = GameManager.Timecrunch.currentTime;

        // First, check if we are in our main guy
        if (t0 <= currentTime && x == states[currentTime].x && y == states[currentTime].y)
        {
            return true;
        }

        // Check if the merry buffoon is currently teleporting
        if (states[currentTime].moveState == MoveState.Teleport)
        {
            if (teleportTo.x == x && teleportTo.y == y)
            {
                return true;
            }
        }
        
        // Check all oldies at this time, see if they are here
        foreach (OldisWrapper oldie in oldies)
        {
            if (oldie.activeAt(currentTime))
            {
                // Get current state
                State state = oldie.stateAt(currentTime);

                // Check if there is another oldis here
                if (x == state.x && y == state.y)
                {
                    return true;
                }
            }
        }
        return false;
    }
    
    public float AnimationNormalTime
    {
        // Animator normalized time goes above 1 on looping states, so the value is clamped to 0 to
        // 1.
        get { return Mathf.Clamp(_normalTime,0,1); }
    }
    
    // Useful for triggering a non-essential animation and waiting for it to finish
    // For example, a time travel animation can be out of sync with the Time Otis,
    // and so we wait for it to finish and then return
    IEnumerator WaitToFinish(string trigger)
    {
        // Get the animator
        Animator anim = this.Piece.GetComponent<Animator>();
        
        // Set the trigger
        anim.SetTrigger(trigger);
        
        // Wait until we moved from the Idle state
        yield return new WaitUntil(() => { return anim.GetCurrentAnimatorStateInfo(0).shortNameHash != IDLE_HASH; });
        yield return new WaitUntil(() => { return anim.GetCurrentAnimatorStateInfo(0).shortNameHash == IDLE_HASH; });
    }

    IEnumerator WaitForNextState(string trigger)
    {
        // Get the animator
        Animator anim = this.Piece.GetComponent<Animator>();
        
        // Set the trigger
        anim.SetTrigger(trigger);
        
        // Wait until we moved from the Idle state
        yield return new WaitUntil(() => { return anim.GetCurrentAnimatorStateInfo(0).shortNameHash != IDLE_HASH; });
        int hash = anim.GetCurrentAnimatorStateInfo(0).shortNameHash;

        // Now wait until this transition is complete
        yield return new WaitUntil(() => { return anim.GetCurrentAnimatorStateInfo(0).shortNameHash != hash; });
    }
    
    public IEnumerator WaitForTTOut()
    {
        // Play sound
        PlaySoundClip("warpin", 0);
        SoundPlayer.PlayQueue();

        // Get the animator, set it to be really fast
        Animator anim = this.Piece.GetComponent<Animator>();
        anim.speed = animationSpeed;
        anim.SetTrigger("Time-Travel");
        
        // Wait until we are done with the current animation
        yield return new WaitUntil(() => { 
            return anim.GetCurrentAnimatorStateInfo(0).shortNameHash == TT_OUT_HASH &&
                anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.999; }); 

        // Set animation speed back to normal
        anim.speed = 1;
    }

    public IEnumerator WaitForTTBack()
    {
        // Play sound
        PlaySoundClip("warpout", 0);
        SoundPlayer.PlayQueue();

        // Get the animator, set it to be really fast
        Animator anim = this.Piece.GetComponent<Animator>();
        anim.speed = animationSpeed;
        
        // Finish the time travel animation
        yield return WaitToFinish("Time-Travel");
        
        // Set animation speed back to normal
        anim.speed = 1;
    }

    /// <summary>
    /// Does nothing if no tray is under Otis. Speed is raised to at least 1.5 for the ride and
    /// restored when it ends.
    /// </summary>
    public IEnumerator TryToRide()
    {
        // Get the tray at our current position
        Tray tray = findTrayAt(Location);
        if (!tray)
            yield break;

        Animator anim = this.Piece.GetComponent<Animator>();
        float oldSpeed = animationSpeed;

        // Make riding a semi-fast animation
        animationSpeed = Mathf.Max(animationSpeed, 1.5f);
        anim.speed = animationSpeed;
        anim.SetInteger("Ride-Dir", (byte)tray.direction);
        anim.SetTrigger("Ride");

        // Wait to get off
        yield return new WaitUntil(() => { return anim.GetCurrentAnimatorStateInfo(0).shortNameHash != IDLE_HASH; });

        // Ride to the other end
        yield return tray.runTrayMotion();
        
        // Now wait until we are finished with the animation and put this down
        yield return new WaitUntil(() => { return anim.GetCurrentAnimatorStateInfo(0).shortNameHash == IDLE_HASH; });
        // The piece is placed on the far end first, and after the forward step it moves to the
        // landing cell.
        BoardController.BOARD.PlacePiece(Piece, tray.otherEnd.Location);

        // Play a step
        PlaySoundClip("walk1", 0);
        SoundPlayer.PlayQueue();
        
        // Now run through the forward animation items that we need to
        yield return WaitToFinish(FORWARD);
        anim.speed = 1;

        // Set animation speed back
        animationSpeed = oldSpeed;

        // Place back on the end of the tray
        teleportTo = DirExt.ToXY((Vector2)tray.otherEnd.Location + this.Facing);
        states[time].x = (byte)teleportTo.x;
        states[time].y = (byte)teleportTo.y;
        BoardController.BOARD.PlacePiece(Piece, teleportTo);
    }

    public IEnumerator Refuel()
    {
        // Go fast
        Animator anim = this.Piece.GetComponent<Animator>();
        // This speed only covers the sound and the case with no turn; a U-turn resets it to
        // animationSpeed.
        anim.speed = Mathf.Max(animationSpeed*1.5f, 2f);

        // We always need to verify which way the refueler is to fuel Otis
        // we first try forward
        XY location = DirExt.ToXY((Vector2)this.Location + this.Facing);
        Refueler refueler = findRefuelerAt(location);
        
        // Go at normal speed and turn if we need to
        PlaySoundClip("rot1", 0);
        SoundPlayer.PlayQueue();

        // The refueler is looked for ahead, then left, then right. Facing is changed toward it
        // before the matching turn animation plays.
        if (refueler)
        {
            // Set time to normal, and flip our direction to face what we need to face
            anim.speed = animationSpeed;
            this.CurrentDirection = this.CurrentDirection.Opposite();
            yield return WaitToFinish(U_TURN);
        }
        else
        {
            // Try Left vs right now
            location = DirExt.ToXY((Vector2)this.Location + this.CurrentDirection.Left().vector());
            refueler = findRefuelerAt(location);
            if (refueler)
            {
                // Flip our direction to face what we need to face
                this.CurrentDirection = this.CurrentDirection.Right();
                yield return WaitToFinish(TURN_RIGHT);
            }
            else
            {
                // If we are able to get here, the only remaining direction is right
                location = DirExt.ToXY((Vector2)this.Location + this.CurrentDirection.Right().vector());
                refueler = findRefuelerAt(location);
                if (refueler)
                {
                    // Flip our direction to face what we need to face
                    this.CurrentDirection = this.CurrentDirection.Left();
                    yield return WaitToFinish(TURN_LEFT);
                }
            }
        }

        // Play sound
        refueler.Piece.GetComponent<RefuelPieceControl>().PlayRefuelSound();
        
        // Now go through the routine
        anim.SetInteger("Direction", (byte)CurrentDirection);
        anim.speed = 1;
        yield return WaitForNextState("Fuel");
        
        // Refah the fuel level
        Animator ranim = refueler.Piece.GetComponent<Animator>();
        ranim.SetInteger("Direction", (byte)CurrentDirection);
        ranim.SetTrigger("Fuel");
        // These fixed waits line up the sound cut-off and the fuel handover with the refueler's
        // animation.
        yield return new WaitForSeconds(1.25f);

        // Forcibly stop sound
        refueler.Piece.GetComponent<RefuelPieceControl>().StopPlayingSound();
        yield return new WaitForSeconds(0.5f);
        refueler.RefuelOtis();
        yield return new WaitForSeconds(0.2f);
        ranim.ResetTrigger("Fuel");
        yield return WaitToFinish("Fuel");

        // Add the charge to Otis
        GameManager.Timecrunch.fuel = Mathf.Clamp(GameManager.Timecrunch.fuel + refueler.fuel, 1, 99);
    }

    public IEnumerator StartLevel()
    {
        // This is OnStart
        animation = "Start";
        PlaySoundClip("warpout", 0);
        SoundPlayer.PlayQueue();
        yield return StartAnimating();
    }
    
    // Animation Helpers
    private void playAnimSound()
    {
        string clip = string.Empty;
        if (animation == FORWARD)
        {
            // Random.Range with ints excludes the upper bound, so this picks walk1 to walk3; the
            // same holds for rot.
            clip = "walk" + Random.Range(1, 4);
        }
        else if (animation == TURN_LEFT || animation == TURN_RIGHT || animation == U_TURN)
        {
            clip = "rot" + Random.Range(1, 4);
        }
        else if (animation == FAIL)
        {
            clip = "fail";
        }
        else
        {
            // Not animating a sound this turn
            return;
        }

        // Play a clip
        PlaySoundClip(clip, 0);
    }

    // Actually start the animation
    public IEnumerator StartAnimating()
    {
        // Start
        animating = true;
        _normalTime = 0;
        Animator anim = Piece.GetComponent<Animator>();
        anim.speed = animationSpeed;

        // Play sound
        this.playAnimSound();

        // Start the animation and wait until we are finished with this move
        anim.SetTrigger(animation);

        // Activate the olds
        ActivateOldies();
        yield return new WaitUntil(() => { return anim.GetCurrentAnimatorStateInfo(0).shortNameHash != IDLE_HASH; });

        // Now wait until we have gotten back to idle to finish
        while (anim)
        {
            AnimatorStateInfo state = anim.GetCurrentAnimatorStateInfo(0);
            if (state.shortNameHash == IDLE_HASH)
                break;

            _normalTime = state.normalizedTime;
            yield return null;
        }

        if (anim)
        {
            anim.speed = 1;
        }
        animating = false;
        // Snaps the piece to the logical cell afterward, so any animation drift does not last.
        BoardController.BOARD.PlacePiece(Piece, Location);

        // Now go around and visualize all of the other oldis 
        finalizeOldies();
    }
    
    // Finalize oldis
    private void finalizeOldies()
    {
        foreach (OldisWrapper wrapper in oldies)
        {
            // Check if we are active
            bool active = wrapper.activeAt(time);

            if (active)
            {
                Animator anim = wrapper.oldis.GetComponent<Animator>();
                if (anim)
                {
                    anim.speed = 1f;
                    anim.SetInteger("Direction", (byte)wrapper.stateAt(time).direction);
                }

                // Just set the final state here
                BoardController.BOARD.PlacePiece(wrapper.oldis, wrapper.stateAt(time).Location);
            }
        }
    }
    
    // These functions return true if this state is an error state
    public GameState testMerge()
    {
        // Return the game state
        foreach (OldisWrapper wrapper in oldies)
        {
            // Check if we are active
            if (wrapper.activeAt(time))
            {
                // Get current state
                XY loc = this.Location;

                // Check if there is an oldis here
                if (loc.Equals(wrapper.stateAt(time).Location))
                {
                    deathLocation = wrapper.stateAt(time).Location;
                    return GameState.DIED_MERGE;
                }
            }
        }
        return GameState.OK;
    }

    // Check for deaths and whatnots
    public GameState testDead(List<EntityObject> others)
    {
        // Check if we died
        foreach (EntityObject check in others)
        {
            if (check.killsOtisAt(this.Location))
            {
                deathLocation = this.Location;
                if (check is SteamTrap)
                    return GameState.DIED_TRAP_STEAM;
                if (check is Grinder)
                    return GameState.DIED_TRAP_GRIND;
                if (check is ElectricBar)
                    return GameState.DIED_TRAP_SHOCK;
                if (check is Pit)
                    return GameState.DIED_TRAP_PIT;
                return GameState.DIED_COLLISION;
            }
            
            // Check the others as well
            foreach (OldisWrapper oldie in oldies)
            {
                if (oldie.activeAt(time))
                {
                    if (check.killsOtisAt(oldie.stateAt(time).Location))
                    {
                        deathLocation = oldie.stateAt(time).Location;
                        if (check is SteamTrap)
                            return GameState.DIED_TRAP_STEAM;
                        if (check is Grinder)
                            return GameState.DIED_TRAP_GRIND;
                        if (check is ElectricBar)
                            return GameState.DIED_TRAP_SHOCK;
                        if (check is Pit)
                            return GameState.DIED_TRAP_PIT;
                        return GameState.DIED_COLLISION;
                    }
                }
            }
        }
        return GameState.OK;
    }
        
    private void incrementTime()
    {
        // Replicate this state
        states[time+1] = states[time];

        // Part of new timecrunch.  Check all other animations for whether or
        // not they just disappeared or appeared.
        foreach (OldisWrapper wrapper in oldies)
        {
            // The copy's next animation depends on whether it leaves, enters or stays through this
            // step. A copy that stays replays its stored move.
            if (wrapper.activeAt(time) && !wrapper.activeAt(time+1))
            {
                // Oldis disappeared
                wrapper.animation = "Fade-Out";
            }
            else if (!wrapper.activeAt(time) && wrapper.activeAt(time+1))
            {
                // Oldis appeared
                wrapper.animation = "Fade-In";
                BoardController.BOARD.PlacePiece(wrapper.oldis, wrapper.stateAt(time+1).Location);
            }
            else if (wrapper.activeAt(time) && wrapper.activeAt(time+1))
            {
                // The oldie is at the same state, we just need to replicate the motion
                switch(wrapper.stateAt(time).moveState)
                {
                    case MoveState.Left:
                        wrapper.animation = TURN_LEFT;
                        break;
                    case MoveState.Right:
                        wrapper.animation = TURN_RIGHT;
                        break;
                    case MoveState.Push:
                    case MoveState.Forward:
                        wrapper.animation = FORWARD;
                        break;
                    case MoveState.Teleport:
                    case MoveState.Refuel:
                        // Jump forward (this does NOT scale correctly, but meh)
                        wrapper.animation = "Fade-In";
                        BoardController.BOARD.PlacePiece(wrapper.oldis, wrapper.stateAt(time+1).Location);
                        break;
                    default:
                        wrapper.animation = FAIL;
                        break;
                }
            }
            else
            {
                wrapper.animation = string.Empty;
            }
        }

        // Right now, we are not changing the oldis array until we TT back
        time = time+1;
    }    

    // These functions are for everything else
    public override void EndAnimation()
    {
        foreach (OldisWrapper wrapper in oldies)
        {
            if (wrapper.activeAt(time))
            {
                Animator anim = wrapper.oldis.GetComponent<Animator>();
                anim.SetInteger("Direction", (byte)wrapper.stateAt(time).direction);
                anim.SetTrigger("Reset");
            }
        }
    }
    public override void SetInitialState() {
        Animator anim = this.Piece.GetComponent<Animator>();
        anim.SetInteger("Direction", (byte)direction);
        anim.SetTrigger("Reset");
    }
    public override void AfterTime() {}
    public override void AfterMove() {}

    // Helper functions to find other objects
    private Tray findTrayAt(XY pos) {
        return (Tray)GameManager.Timecrunch.level.entities.Find(
            delegate(EntityObject o) { 
                return (o is Tray && o.Location.Equals(pos)) ? ((Tray)o).HasTray : false; // Check right side
            }
        );
    }

    // Helper function to find a refueler near me
    private Refueler findRefuelerNear(XY pos) {
        return (Refueler)GameManager.Timecrunch.level.entities.Find(
            delegate(EntityObject o) { 
                return (o is Refueler && o.Location.IsAdjacentTo(pos));
            }
        );
    }

    // Helper function to find a refueler at a position
    private Refueler findRefuelerAt(XY pos) {
        return (Refueler)GameManager.Timecrunch.level.entities.Find(
            delegate(EntityObject o) { 
                return (o is Refueler && o.Location.Equals(pos));
            }
        );
    }
    
    // Blocking helper functions
    private bool isBlockedAt(XY pos) {
        // The board is 7x7 with cells 0 to 6; anything outside counts as blocked.
        if (pos.x < 0 || pos.y < 0 || pos.x > 6 || pos.y > 6)
            return true;
        return GameManager.Timecrunch.level.entities.Find(
            delegate(EntityObject e) { 
                return (e is IBlocking && e.Location.Equals(pos)) ? ((IBlocking)e).blocking() : false; // Check right side
            }
        );
    }

    // Helper function to find a moveable object near us
    public IPushableObject moveableAt(XY pos) {
        return (IPushableObject)GameManager.Timecrunch.level.entities.Find(
            delegate(EntityObject e) { 
                return (e is IPushableObject && e.Location.Equals(pos)) ? ((IPushableObject)e).pushable() : false; // Check right side
            }
        );
    }
}
