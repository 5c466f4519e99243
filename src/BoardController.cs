/*
 * Runs the board for one level: it derives the grid from a corner marker, places and sorts pieces,
 * and turns button clicks into a queued move in nextMove. Each move or time jump plays as a
 * coroutine that consults GM and ends in OnFinishMove or gameOver. The state field gates
 * everything: Update starts a queued move only when IDLE and unpaused, MOVING and TRANSITION cover
 * running coroutines, TIME_SELECT lets the arrows change the target time, and GAME_OVER blocks
 * input. Start runs Resize, which calls beginGame, which waits for Otis's level start before
 * setting IDLE. Pausing sets Time.timeScale to 0 and disables the buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoardController : MonoBehaviour
{
    /// <summary>
    /// Static handle to the board, set in Awake so other scripts, such as Aethyr.OnIndexChanged,
    /// can test for and reach the board before Start runs.
    /// </summary>
    public static BoardController BOARD = null;

    public GameObject ttOverlay;
    public GameObject collectAethyr, trailAethyr;
    /// <summary>
    /// Degrees per second the time-travel overlay spins during time select; the direction of the
    /// spin follows the direction of the selected jump.
    /// </summary>
    public float rotScale = 12f;
    public Color TT_FADE_COLOR = new Color(0.7f, 0.7f, 0.7f, 0.3f);
    /// <summary>
    /// Seconds each Fade coroutine takes to blend the board materials between white and the
    /// time-travel colours.
    /// </summary>
    private const float FADE_TIME = 0.2f;
    public Color timeColor = Color.green;
    public Color backTTColor = Color.green;
    public Color forwardTTColor = Color.red;

    public TextMesh levelText;

    public GameObject winScreenPrefab;
    public GameObject pausePanel;  // actually, a canvas
    public GameObject gameOverPanel;
    private GameObject endgamePanel;
    public GameObject deathZonePrefab;

    public GameObject bottomPanel;

    public ScoreController scoreCtrl;
    public GameObject[] aethyrToggles;
    public CircleButtonControl leftButton;
    public CircleButtonControl rightButton;
    public CircleButtonControl forwardButton;
    public CircleButtonControl timeButton;
    public FuelTankController fuelTank;

    public GameObject helpPanelPrefab;
    public GameObject[] nixie;

    /// <summary>
    /// Place values for the four nixie tube digits, read by updateTimer from nixie[0] (ones) to
    /// nixie[3] (thousands).
    /// </summary>
    private static int[] Powers10 = new int[] { 1, 10, 100, 1000 };
    /// <summary>
    /// Time being chosen during time select; startTimeSelect seeds it with GM.currentTime and the
    /// arrow handlers keep it within 0 to 99.
    /// </summary>
    private int clock;
    /// <summary>
    /// Seconds left in the post-move bonus countdown; Update takes one point off the score each
    /// time the whole part drops.
    /// </summary>
    private float bonusTime;
    /// <summary>
    /// Last value shown on the nixie tubes, kept so updateTimer can tell whether the display is
    /// counting backwards.
    /// </summary>
    private int timer;
    private bool paused = false;

    [HideInInspector]
    public Vector3 topLeft;

    BoardState state = BoardState.TRANSITION;
    [HideInInspector]
    public float gridSize = 1f;
    public GameObject junkPilePrefab;

    GameManager GM;
    GameMode mode;

    /// <summary>
    /// Queued input read by Update: -1 means nothing is queued, values below 100 (the time button
    /// sets 0) open time select, and other values are handed to tryStartMove as moves.
    /// </summary>
    int nextMove = -1;
    private GameObject helpPanel = null;
    /// <summary>
    /// Set from the fuel level just before a move starts, so the low-fuel sound in OnFinishMove
    /// plays only when fuel falls to 5 or below during that move.
    /// </summary>
    private bool dontWarnFuel = true;
    /// <summary>
    /// True from collect until OnCollectEnd or the five-second collectingTimeout; the win sequence
    /// in runGameOver waits on it.
    /// </summary>
    private bool collecting = false;
    /// <summary>
    /// PauseGame does nothing until this is set, either 1.1 seconds after Start or when the help
    /// panel is closed.
    /// </summary>
    private bool pauseReady = false;
    private static int IDLE = Animator.StringToHash("Idle");

    void Awake()
    {
        BOARD = this;
    }

    // Use this for initialization
    void Start()
    {
        state = BoardState.TRANSITION;
        GM = GameManager.Timecrunch;

        if (GM.level && GM.level.map)
        {
            GetComponent<SpriteRenderer>().sprite = GM.level.map;
        }

        // While help is shown, ShowHelp holds paused true, which blocks moves until OnCloseHelp
        // also enables pausing; without help, PauseReady enables pausing after a delay.
        if (GamePrefs.showHelp())
        {
            StartCoroutine(ShowHelp());
        }
        else
        {
            StartCoroutine(PauseReady());
        }

        // Work out the grid size from the board, then begin the game.
        StartCoroutine(Resize());
    }

    /// <summary>
    /// Delays pausing by 1.1 seconds of scaled game time after Start.
    /// </summary>
    IEnumerator PauseReady()
    {
        yield return new WaitForSeconds(1.1f);
        pauseReady = true;
    }

    IEnumerator ShowHelp()
    {
        paused = true;
        // The panel is created only once Otis's level start has finished and the board is idle.
        yield return new WaitUntil(() => state == BoardState.IDLE);

        helpPanel = Instantiate(helpPanelPrefab);
        Button[] buttons = helpPanel.GetComponentsInChildren<Button>();

        // The two buttons are matched to handlers by name rather than by position: whichever one's
        // name starts with About opens the about panel, and the other closes help.
        if (buttons.Length >= 2)
        {
            if (buttons[0].gameObject.name.StartsWith("About"))
            {
                buttons[0].onClick.AddListener(OnHelpAbout);
                buttons[1].onClick.AddListener(OnCloseHelp);
            }
            else
            {
                buttons[0].onClick.AddListener(OnCloseHelp);
                buttons[1].onClick.AddListener(OnHelpAbout);
            }
        }

        // Parented beside the pause panel under its parent canvas; false keeps the prefab's local
        // layout instead of its world position.
        helpPanel.transform.SetParent(pausePanel.transform.parent, false);
        helpPanel.SetActive(true);
    }

    private void OnHelpAbout()
    {
        GameObject about = Instantiate(pausePanel.GetComponent<PauseController>().aboutPrefab);
        about.transform.SetParent(pausePanel.transform.parent, false);
    }

    private void OnCloseHelp()
    {
        if (helpPanel)
        {
            // A ticked toggle turns the help preference off through GamePrefs.showHelp(false),
            // which Start reads when deciding whether to show help.
            if (helpPanel.GetComponentInChildren<Toggle>().isOn)
            {
                GamePrefs.showHelp(false);
            }

            Destroy(helpPanel);
            helpPanel = null;
        }

        paused = false;
        pauseReady = true;
        updateButtons();
    }

    /// <summary>
    /// Refreshes the buttons, waits for Otis's level-start coroutine, then marks the board idle so
    /// Update can start accepting moves.
    /// </summary>
    IEnumerator OtisStart()
    {
        updateButtons();

        yield return Otis.otis.StartLevel();
        state = BoardState.IDLE;
    }

    /// <summary>
    /// Fading on blends from white to TT_FADE_COLOR. Fading off first snaps to backTTColor or
    /// forwardTTColor, chosen by jump direction, then blends to white. percent is taken before
    /// deltaTime is added, so the first frame shows fromColor exactly, and toColor is set after the
    /// loop so the final colour is exact.
    /// </summary>
    IEnumerator Fade(bool on, List<Material> mats, bool backward)
    {
        Renderer self = GetComponent<Renderer>();
        float fadeTime = 0f;
        Color fromColor = (on ? Color.white : (backward ? backTTColor : forwardTTColor));
        Color toColor = (on ? TT_FADE_COLOR : Color.white);
        if (!on)
        {
            self.material.color = fromColor;
            foreach (Material m in mats)
            {
                m.color = fromColor;
            }
        }

        while (fadeTime < FADE_TIME)
        {
            float percent = fadeTime / FADE_TIME;
            fadeTime += Time.deltaTime;
            Color fade = Color.Lerp(fromColor, toColor, percent);
            self.material.color = fade;
            foreach (Material m in mats)
            {
                m.color = fade;
            }
            yield return null;
        }
        self.material.color = toColor;
        foreach (Material m in mats)
        {
            m.color = toColor;
        }
    }

    int IntPow(int x, uint pow)
    {
        int ret = 1;
        while (pow != 0)
        {
            if ((pow & 1) == 1)
            {
                ret *= x;
            }

            x *= x;
            pow >>= 1;
        }
        return ret;
    }

    /// <summary>
    /// time is in hundredths of a time step across four digits: for 1234, nixie[0] shows 4,
    /// nixie[1] 3, nixie[2] 2 and nixie[3] 1. Reverse is set when the new value is below the last
    /// one shown, so the digits animate backwards.
    /// </summary>
    void updateTimer(int time)
    {
        bool reverse = time < timer;
        for (uint j = 0; j < 4; j++)
        {
            int digit = (time / Powers10[j]) % 10;
            var nanim = nixie[j].GetComponent<Animator>();
            nanim.SetBool("Reverse", reverse);
            nanim.SetInteger("Count", digit);
        }
        timer = time;
    }

    /// <summary>
    /// A click on the board itself opens the pause menu unless the game is already paused or over;
    /// PauseGame still waits for pauseReady.
    /// </summary>
    void OnMouseDown()
    {
        if (!paused && state != BoardState.GAME_OVER)
        {
            PauseGame();
        }
    }

    public void OnCollectEnd()
    {
        collecting = false;
    }

    void Update()
    {
        // Bonus countdown: each time the whole part of bonusTime drops, one point comes off both
        // GM.score and the score display. From the 10.999 set in OnFinishMove that is ten points
        // over about eleven seconds, counted only while the board is idle and unpaused.
        if (state == BoardState.IDLE && !paused && bonusTime > 0.01f)
        {
            int oldTime = (int)bonusTime;
            bonusTime -= Time.deltaTime;
            if (bonusTime <= 0.01f)
            {
                bonusTime = 0f;
            }

            int newTime = (int)bonusTime;
            if (oldTime != newTime)
            {
                GM.score--;
                scoreCtrl.score--;
            }
        }

        if (!paused && state == BoardState.IDLE)
        {
            bool ready = false;
            // In argonaut mode a forward move is queued by default and fires only once Otis's
            // animator is back in the Idle state and more than 99% through it, so Otis keeps
            // moving on its own.
            if (mode == GameMode.ARGONAUT)
            {
                if (nextMove < 0)
                {
                    nextMove = GameManager.MOVE_FORWARD;
                }

                if (Otis.otis && Otis.otis.Piece)
                {
                    var o = Otis.otis.Piece.GetComponent<Animator>();
                    AnimatorStateInfo animState = o.GetCurrentAnimatorStateInfo(0);
                    if (animState.shortNameHash == IDLE && animState.normalizedTime > 0.99f)
                    {
                        ready = true;
                    }
                }
            }
            else
            {
                ready = (nextMove >= 0);
            }

            if (ready)
            {
                // Fuel at or below 5 before the move suppresses the warning, so 6 going to 5 plays
                // it, but 5 going to 4 does not.
                dontWarnFuel = GM.fuel <= 5;

                if (nextMove < 100)
                {
                    startTimeSelect();
                }
                else
                {
                    tryStartMove(nextMove);
                }

                // Argonaut mode keeps nextMove queued so the same move repeats; other modes need a
                // fresh click.
                if (mode != GameMode.ARGONAUT)
                {
                    nextMove = -1;
                }
            }
        }
    }

    private void updateButtons()
    {
        // All four buttons share one rule: usable unless paused or the game is over. Time select
        // sets its own button states while it runs.
        bool buttonsEnabled = !paused && state != BoardState.GAME_OVER;
        timeButton.Enabled = buttonsEnabled;
        forwardButton.Enabled = buttonsEnabled;
        leftButton.Enabled = buttonsEnabled;
        rightButton.Enabled = buttonsEnabled;
    }

    public void PauseGame()
    {
        if (!pauseReady)
        {
            return;
        }

        paused = true;
        // A time scale of 0 stops deltaTime-based timing, including the bonus countdown and the
        // scaled-time waits, until ResumeGame or a restart sets it back to 1.
        Time.timeScale = 0f;

        pausePanel.SetActive(true);
        
        updateButtons();
    }

    public void ResumeGame()
    {
        paused = false;

        pausePanel.SetActive(false);
        Time.timeScale = 1f;

        updateButtons();
    }

    /// <summary>
    /// Plays one move: it starts Otis's animation and mirrors its progress on the timer.
    /// GM.updateGameState is called once, halfway through a normal move's animation or after the
    /// ride for a teleport. A true result leads to OnFinishMove, a false one to gameOver.
    /// </summary>
    IEnumerator runPieceMoving()
    {
        // Run the state machine.
        StartCoroutine(Otis.otis.StartAnimating());
        GM.OnOtisAnimationStart();

        // Wait until Otis actually starts the animation.
        yield return new WaitUntil(() => Otis.otis.IsAnimating);

        bool handleUpdate = false;
        bool stillGood = false;
        while (Otis.otis.IsAnimating)
        {
            // Pass on animation updates to the state manager.
            float nt = Otis.otis.AnimationNormalTime;
            // Shows progress through the step from GM.currentTime - 1 to GM.currentTime: with
            // currentTime 5 and nt 0.5 the tubes show 450, and OnFinishMove later sets 500.
            updateTimer(Mathf.RoundToInt(100f * (GM.currentTime - 1 + nt)));

            // If this is the first time through, handle the "move" event in
            // the state machine. We need to handle this before we run one of
            // the SM->app interactions: riding a time machine, or refueling.
            if (!handleUpdate && nt >= 0.5f && Otis.otis.LatestState != Otis.MoveState.Teleport)
            {
                handleUpdate = true;
                stillGood = GM.updateGameState();
            }
            yield return null;
        }

        // Covers an animation that ends before its halfway point, so the state is still updated
        // exactly once.
        if (!handleUpdate && Otis.otis.LatestState != Otis.MoveState.Teleport)
        {
            handleUpdate = true;
            stillGood = GM.updateGameState();
        }

        if (Otis.otis.LatestState == Otis.MoveState.Teleport)
        {
            // This will clean up some of the particle effects.
            yield return Otis.otis.TryToRide();

            // This will update the StateMachine to reflect any changes to the
            // world caused by time travel. We need to handle this here because
            // otherwise the timer would be out of whack. We don't expect a bad
            // board state.
            stillGood = GM.updateGameState();
            GM.OnOtisAnimationEnd();
        }
        else if (Otis.otis.LatestState == Otis.MoveState.Refuel)
        {
            // Let the state machine know we're done, no matter what.
            GM.OnOtisAnimationEnd();

            // Now apply the effects, but only if the state remains good.
            if (stillGood)
            {
                yield return Otis.otis.Refuel();
            }
        }
        else
        {
            // For basic moves, don't respond to the resulting state.
            GM.OnOtisAnimationEnd();
        }

        if (stillGood)
        {
            OnFinishMove();
        }
        else
        {
            updateScore();
            gameOver();
        }
    }

    /// <summary>
    /// The move is dropped while paused or when not idle; when GM.testOutOfTime returns true, the
    /// game ends instead of moving.
    /// </summary>
    void tryStartMove(int move)
    {
        if (paused)
        {
            return;
        }

        if (state != BoardState.IDLE)
        {
            return;
        }

        if (GM.testOutOfTime())
        {
            gameOver();
            return;
        }

        // Update the state machine for a new move.
        GM.handleMove(move);

        // Set before the coroutine starts, so Update and the click handlers see the board as busy
        // from this frame on.
        state = BoardState.MOVING;

        StartCoroutine(runPieceMoving());
    }

    void OnFinishMove()
    {
        // Update the timer.
        updateTimer(GM.currentTime * 100);

        // Add points.
        GM.score += 100;
        // Ten of these hundred points can be lost again through the countdown in Update.
        bonusTime = 10.999f;
        updateScore();

        fuelTank.SetFuel(GM.fuel);
        if (!dontWarnFuel && GM.fuel <= 5)
        {
            GetComponent<SoundPlayer>().QueueSound("lowfuel", 0f);
            SoundPlayer.PlayQueue();
        }

        state = BoardState.IDLE;
        updateButtons();

        // Check for continuation button press.
        if (leftButton.Pressed)
        {
            leftButton.Select();
            nextMove = GameManager.MOVE_LEFT;
        }
        else if (rightButton.Pressed)
        {
            rightButton.Select();
            nextMove = GameManager.MOVE_RIGHT;
        }
        else if (forwardButton.Pressed)
        {
            forwardButton.Select();
            nextMove = GameManager.MOVE_FORWARD;
        }
        else if (timeButton.Pressed)
        {
            timeButton.Select();
            nextMove = 0;
        }
        else if (mode != GameMode.ARGONAUT)
        {
            CircleButtonControl.ClearSelectedControl();
            nextMove = -1;
        }
    }

    IEnumerator runGameOver()
    {
        // Both full and partial wins take the win path; any other state places the death marker at
        // Otis.otis.deathLocation.
        if (GM.state == GameState.WON || GM.state == GameState.PARTIAL_WIN)
        {
            // Mark that the game has been won.
            GM.UpdateWins();

            // We still want aethyrs to be collected, so wait until that is
            // finished before we clean them up.
            yield return new WaitWhile(() => collecting);

            // Then clean them up.
            GM.level.ReleaseGameObjects();

            // Show the winning screen.
            endgamePanel = Instantiate(winScreenPrefab);
            endgamePanel.transform.SetParent(pausePanel.transform.parent, false);

            GM.lowerMusicVolume();
            yield break;
        }

        XY deathLocation = Otis.otis.deathLocation;

        GameObject deadZone = Instantiate(deathZonePrefab);
        PlacePiece(deadZone, deathLocation);

        GM.lowerMusicVolume();

        // The death marker stays until the player clicks; one more frame passes after removing it
        // before the level's objects are released and the game over panel appears.
        yield return new WaitUntil(() => Input.GetMouseButtonDown(0));

        Destroy(deadZone);
        yield return null;

        GM.level.ReleaseGameObjects();
        endgamePanel = Instantiate(gameOverPanel);
        endgamePanel.transform.SetParent(pausePanel.transform.parent, false);
    }

    void updateScore()
    {
        scoreCtrl.score = GM.score;
    }

    /// <summary>
    /// Freezes every board animation except the player piece, and stops the particles, during time
    /// select; unfreezing sets the animators back to speed 1 and plays the particles again.
    /// </summary>
    void freezeBoard(bool frozen)
    {
        foreach (var a in GetComponentsInChildren<Animator>())
        {
            if (a.gameObject == Otis.otis.Piece)
            {
                continue;
            }
            a.speed = frozen ? 0 : 1;
        }

        foreach (var ps in GetComponentsInChildren<ParticleSystem>())
        {
            if (frozen)
            {
                ps.Stop();
            }
            else
            {
                ps.Play();
            }
        }
    }

    IEnumerator runTimeSelect()
    {
        // Board animations stop before Otis plays its time-travel-out animation; Otis's own
        // animator is excluded from the freeze.
        freezeBoard(true);

        yield return Otis.otis.WaitForTTOut();

        // Every material on the board except Otis's is gathered once and faded together.
        // Renderer.materials hands out per-renderer instances, so the tints leave shared materials
        // alone.
        List<Material> mats = new List<Material>();
        foreach (var r in GetComponentsInChildren<Renderer>())
        {
            if (r != null && (Otis.otis == null || r.gameObject != Otis.otis.Piece))
            {
                foreach (var m in r.materials)
                {
                    mats.Add(m);
                }
            }
        }

        Vector3 pos = Otis.otis.Piece.GetComponent<SpriteRenderer>().bounds.center;
        ttOverlay.transform.position = pos;
        ttOverlay.SetActive(true);
        // TIME_SELECT is set only after the fade-in completes, so arrow clicks during the fade do
        // not change clock.
        yield return StartCoroutine(Fade(true, mats, true));
        state = BoardState.TIME_SELECT;
        float t = 0;
        float wait = 0.25f;
        // A random hundredths value from 0 to 18, redrawn every 0.1 to 0.55 seconds, so the two
        // low tubes flicker while the display shows 100 * clock + ending; clock 7 with ending 12
        // shows 0712.
        int ending = 0;
        int lastTime = GM.currentTime;
        // The loop runs until OnTimeClicked confirms a different time by setting TRANSITION.
        while (state == BoardState.TIME_SELECT)
        {
            // The jump button is enabled only when a different time is chosen.
            int toTime = clock;
            timeButton.Enabled = toTime != GM.currentTime;
            if (lastTime != toTime)
            {
                lastTime = toTime;
                GetComponent<SoundPlayer>().QueueSound("button", 0f);
                SoundPlayer.PlayQueue();
            }
            // The overlay turns in the positive z direction for a jump back and the negative
            // direction for a jump forward or no jump, at rotScale degrees per second.
            float timeDir = (toTime < GM.currentTime ? 1f : -1f);
            t += Time.deltaTime;
            if (t > wait)
            {
                ending = Random.Range(0, 19);
                t = 0;
                wait = Random.Range(0.1f, 0.55f);
            }
            float rot = ttOverlay.transform.rotation.eulerAngles.z;
            rot += Time.deltaTime * rotScale * timeDir;
            ttOverlay.transform.rotation = Quaternion.Euler(0, 0, rot);
            updateTimer(100 * clock + ending);
            nixie[0].GetComponent<SpriteRenderer>().material.color = Color.Lerp(Color.white, timeColor, Mathf.PingPong(Time.time, 1));
            nixie[1].GetComponent<SpriteRenderer>().material.color = Color.Lerp(Color.white, timeColor, Mathf.PingPong(Time.time, 1));
            nixie[2].GetComponent<SpriteRenderer>().material.color = Color.Lerp(Color.white, timeColor, Mathf.PingPong(Time.time, 1));
            nixie[3].GetComponent<SpriteRenderer>().material.color = Color.Lerp(Color.white, timeColor, Mathf.PingPong(Time.time, 1));
            yield return null;
        }

        // The arrows stop auto-repeating, and the buttons return to the shared rule before the
        // jump is applied.
        leftButton.repeatable = false;
        rightButton.repeatable = false;
        updateButtons();

        if (mode == GameMode.ARGONAUT)
        {
            nextMove = GameManager.MOVE_FORWARD;
            forwardButton.Select();
        }
        else
        {
            nextMove = -1;
        }

        // The direction is read before GM.timeTravel is given the chosen time. The fade-out then
        // starts without being awaited, so it runs alongside Otis's return animation.
        int s = clock;
        // time traveling.
        bool backInTime = s < GM.currentTime;

        GM.timeTravel(s);
        nixie[0].GetComponent<SpriteRenderer>().material.color = Color.white;
        nixie[1].GetComponent<SpriteRenderer>().material.color = Color.white;
        nixie[2].GetComponent<SpriteRenderer>().material.color = Color.white;
        nixie[3].GetComponent<SpriteRenderer>().material.color = Color.white;
        StartCoroutine(Fade(false, mats, backInTime));
        ttOverlay.SetActive(false);
        yield return Otis.otis.WaitForTTBack();

        freezeBoard(false);

        GetComponent<Renderer>().material.color = Color.white;

        // As at the end of a move, the result of GM.updateGameState after the jump decides between
        // finishing the turn normally and game over.
        if (GM.updateGameState())
        {
            OnFinishMove();
        }
        else
        {
            updateScore();
            gameOver();
        }
    }

    /// <summary>
    /// Enters time select from idle: the clock starts at the current time, and forward and time are
    /// disabled (the loop re-enables time once the clock differs). Each arrow is enabled only if
    /// the clock can move that way within 0 to 99. TRANSITION keeps Update from acting until the
    /// loop sets TIME_SELECT.
    /// </summary>
    void startTimeSelect()
    {
        clock = GM.currentTime;
        state = BoardState.TRANSITION;
        timeButton.Enabled = false;
        forwardButton.Enabled = false;
        leftButton.Enabled = (clock > 0);
        rightButton.Enabled = (clock < 99);
        leftButton.repeatable = true;
        rightButton.repeatable = true;
        StartCoroutine(runTimeSelect());
    }

    public void OnTimeClicked()
    {
        if (paused || state == BoardState.GAME_OVER)
        {
            return;
        }

        // In time select, a click on the unchanged time is ignored; otherwise TRANSITION ends the
        // runTimeSelect loop, which then performs the jump. Outside time select the click queues
        // time select (nextMove 0) when idle, or at any time in argonaut mode.
        if (state == BoardState.TIME_SELECT)
        {
            int s = clock;

            // only set the level state when the clock is changing.
            if (s == GM.currentTime)
            {
                return;
            }

            state = BoardState.TRANSITION;
        }
        else if (state == BoardState.IDLE || mode == GameMode.ARGONAUT)
        {
             nextMove = 0;
        }
    }

    public void OnLeftClicked()
    {
        if (paused || state == BoardState.GAME_OVER)
        {
            return;
        }

        if (state == BoardState.TIME_SELECT)
        {
            rightButton.Enabled = true;

            // Fuel preview: the cost is 1 + (distance - 1) / 3 with integer division, so distances
            // 1 to 3 cost 1, 4 to 6 cost 2, and 7 costs 3. At distance 0, -1 / 3 truncates to 0,
            // so the cost is still 1. The tank shows what would remain, clamped to 0 to 99.
            clock = Mathf.Clamp(clock - 1, 0, 99);
            int delta = 1 + ((Mathf.Abs(GM.currentTime - clock) - 1) / 3);
            fuelTank.SetFuel(Mathf.Clamp(GM.fuel - delta, 0, 99));
            leftButton.Enabled = clock > 0;
        }
        else if (state == BoardState.IDLE || mode == GameMode.ARGONAUT)
        {
            // Outside time select the click queues a left move when idle, or in argonaut mode even
            // while a move is still playing.
            nextMove = GameManager.MOVE_LEFT;
        }
    }

    public void OnRightClicked()
    {
        if (paused || state == BoardState.GAME_OVER)
        {
            return;
        }

        if (state == BoardState.TIME_SELECT)
        {
            leftButton.Enabled = true;

            clock = Mathf.Clamp(clock + 1, 0, 99);
            int delta = 1 + ((Mathf.Abs(GM.currentTime - clock) - 1) / 3);

            // Even without enough fuel to make the jump, the selection is
            // still allowed, so the fuel tank shows how far away the magic
            // crystals are.
            fuelTank.SetFuel(Mathf.Clamp(GM.fuel - delta, 0, 99));
            rightButton.Enabled = clock < 99;
        }
        else if (state == BoardState.IDLE || mode == GameMode.ARGONAUT)
        {
            nextMove = GameManager.MOVE_RIGHT;
        }
    }

    public void OnFwdClicked()
    {
        // Forward has no role in time select, so it is ignored there as well as when paused or
        // after game over.
        if (paused || state == BoardState.GAME_OVER || state == BoardState.TIME_SELECT)
        {
            return;
        }

        if (state == BoardState.IDLE || mode == GameMode.ARGONAUT)
        {
            nextMove = GameManager.MOVE_FORWARD;
        }
    }

    /// <summary>
    /// Restarts the level through beginGame and destroys any win or game over panel that
    /// runGameOver created.
    /// </summary>
    public void OnRestart()
    {
        state = BoardState.TRANSITION;
        if (GM.level && GM.level.map)
        {
            GetComponent<SpriteRenderer>().sprite = GM.level.map;
        }

        StartCoroutine(beginGame());

        if (endgamePanel)
        {
            Destroy(endgamePanel);
            endgamePanel = null;
        }
    }

    public void OnRestartFromPaused()
    {
        // Stops every board coroutine, including any running move or time select, before the level
        // is reset. The tints those coroutines leave behind are cleared by hand below, and a stopped
        // time select's overlay, frozen animations, stopped particles and repeating arrows here.
        StopAllCoroutines();
        pausePanel.SetActive(false);
        Time.timeScale = 1f;
        paused = false;

        // Both states are checked because a time select is in TRANSITION before its loop starts
        // and again after the time is confirmed.
        if (state == BoardState.TIME_SELECT || state == BoardState.TRANSITION)
        {
            ttOverlay.SetActive(false);
            leftButton.repeatable = false;
            rightButton.repeatable = false;
            freezeBoard(false);
        }

        GM.level.ReleaseGameObjects();
        foreach (var r in GetComponentsInChildren<Renderer>())
        {
            foreach (var m in r.materials)
            {
                m.color = Color.white;
            }
        }
        nixie[0].GetComponent<SpriteRenderer>().material.color = Color.white;
        nixie[1].GetComponent<SpriteRenderer>().material.color = Color.white;
        nixie[2].GetComponent<SpriteRenderer>().material.color = Color.white;
        nixie[3].GetComponent<SpriteRenderer>().material.color = Color.white;

        updateButtons();
        state = BoardState.TRANSITION;
        StartCoroutine(beginGame());
    }

    /// <summary>
    /// If the pause panel is showing, it is hidden and the time scale restored first.
    /// StopAllCoroutines halts any move or time-select coroutine before runGameOver starts, so only
    /// the end sequence keeps running.
    /// </summary>
    public void gameOver()
    {
        if (pausePanel.activeSelf)
        {
            paused = false;
            Time.timeScale = 1f;
            pausePanel.GetComponent<Animator>().SetBool("visible", false);
            pausePanel.SetActive(false);
        }

        updateTimer(GM.currentTime * 100);

        state = BoardState.GAME_OVER;
        StopAllCoroutines();
        updateButtons();

        fuelTank.SetFuel(GM.fuel);

        StartCoroutine(runGameOver());
    }

    IEnumerator Resize()
    {
        // The corner piece depends on the board size, which depends on a bunch
        // of things. In particular, we need to make sure the scene has had a
        // chance to update the board's dimensions.
        yield return null;

        // Work with the camera transform independently of the board, because
        // the board might be stretched weirdly (for levels smaller than 7x7).
        float worldScreenHeight = Camera.main.orthographicSize * 2f;
        float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;

        // The level is 7x7 squares. Because the width is different depending
        // on whether or not the board is displaying an argonaut level, we
        // need to get the information from the board itself.
        float width = worldScreenWidth;
        Transform corner = transform.GetChild(0);
        // The width is twice the distance from the board origin to the corner marker: a corner at
        // x -3.5 gives 7 and a gridSize of 1.
        width = -(corner.localPosition.x * 2);
        gridSize = width / 7f;

        // Save the corner position so we know where to place things.
        Vector3 c = corner.localPosition;
        // Moving half a cell right and down puts topLeft at the centre of cell (0, 0); a corner at
        // (-3.5, 3.5) with gridSize 1 gives (-3, 3).
        c.x += gridSize / 2f;
        c.y -= gridSize / 2f;
        Destroy(corner.gameObject);
        corner = null;

        topLeft = c;

        yield return beginGame();
    }

    /// <summary>
    /// Resets per-level state through GM.BeginLevel. It sets the score display, timer, clock, bonus
    /// and aethyr toggles back to their starting values and restores the default queued move for
    /// the mode. It then waits in OtisStart until the board is idle.
    /// </summary>
    private IEnumerator beginGame()
    {
        SoundPlayer.ResetQueue();
        GM.BeginLevel();

        GetComponent<Renderer>().material.color = Color.white;

        mode = GamePrefs.mode();
        if (mode == GameMode.ARGONAUT)
        {
            nextMove = GameManager.MOVE_FORWARD;
            forwardButton.Select();
        }
        else
        {
            nextMove = -1;
        }

        updateButtons();
        bonusTime = 0f;
        clock = 0;
        timer = 0;
        scoreCtrl.Reset();
        updateScore();
        updateTimer(0);
        aethyrToggles[0].GetComponent<Animator>().SetBool("On", false);
        aethyrToggles[1].GetComponent<Animator>().SetBool("On", false);
        aethyrToggles[2].GetComponent<Animator>().SetBool("On", false);
        fuelTank.Set(GM.fuel);

        yield return OtisStart();
    }

    /// <summary>
    /// Logical x grows to the right and y grows downward from topLeft: with topLeft (-3, 3) and
    /// gridSize 1, cell (2, 1) maps to (-1, 2) in the board's local space.
    /// </summary>
    public Vector2 LogicalToGamePosition(Vector2 logical)
    {
        Vector2 p = new Vector2(topLeft.x + (logical.x * gridSize), topLeft.y - (logical.y * gridSize));
        return p;
    }

    /// <summary>
    /// Scales a piece so its hitbox width, or its sprite's rendered width when it has no hitbox,
    /// fits one cell. It then places the piece in the board's local space and re-sorts its sprites
    /// by row. Scale is applied only when the piece is not yet a child of the board, so moving a
    /// placed piece keeps its size.
    /// </summary>
    public void PlacePiece(GameObject p, XY location)
    {
        float scale = 1f;

        BoxCollider2D hitbox = p.GetComponent<BoxCollider2D>();
        if (hitbox)
        {
            scale = gridSize / hitbox.size.x * transform.localScale.x;
            if (p.transform.parent != transform)
            {
                p.transform.localScale = new Vector3(scale, scale, 1f);
            }
            p.transform.parent = transform;
            // Subtracting the hitbox offset puts the hitbox rather than the pivot on the cell; the
            // hitbox is then disabled.
            p.transform.localPosition = LogicalToGamePosition(location) - hitbox.offset;
            hitbox.enabled = false;
        }
        else
        {
            SpriteRenderer r = p.GetComponent<SpriteRenderer>();
            scale = gridSize / r.bounds.size.x * transform.localScale.x;
            if (p.transform.parent != transform)
            {
                p.transform.localScale = new Vector3(scale, scale, 1);
            }
            p.transform.parent = transform;
            p.transform.localPosition = LogicalToGamePosition(location);
        }

        // Rows further down draw on top: each sortingOrder keeps its last digit as its offset
        // within the prefab, and the row sets the tens. So order 3 on row 4 becomes 43, and moved
        // to row 2 it becomes 23. Sprites on the FloorTile layer keep their order.
        int baseOrder = location.y * 10;

        // Since we modify the sortingOrder of the pieces directly, we need to
        // keep the offsets consistent with the prefabs.
        foreach (var r in p.GetComponentsInChildren<SpriteRenderer>(true))
        {
            if (!r.sortingLayerName.Equals("FloorTile"))
            {
                r.sortingOrder = (r.sortingOrder % 10) + baseOrder;
            }
        }

        foreach (var r in p.GetComponentsInChildren<ParticleSystemRenderer>(true))
        {
            // Particle renderers get the same row-based ordering as the sprites.
            r.sortingOrder = (r.sortingOrder % 10) + baseOrder;

            // We need to scale the effect to fit the board, or else it won't
            // work correctly.
            if (r.gameObject != p)
            {
                r.gameObject.transform.localScale = new Vector3(scale, scale, scale);
            }
        }
    }

    // Order is important here: Because we change the order of the sprites in
    // the scene, we need to deal with any weird overlapping issues by drawing
    // things in the right order.
    public void collect(Aethyr ae, AudioClip clip)
    {
        if (GamePrefs.SoundEnabled())
        {
            AudioSource s = GetComponent<AudioSource>();
            if (s && clip)
            {
                s.PlayOneShot(clip);
            }
        }

        // Burst and trail objects are spawned in world space at the aethyr's position with the
        // board's scale. The trail is given the position and animator of the toggle at index
        // GM.aethyrCount to fly to.
        Vector2 p = ae.Piece.transform.position;
        ae.Piece.GetComponent<Animator>().SetTrigger("Collect");
        GameObject obj = Instantiate(collectAethyr);
        obj.transform.position = p;
        obj.transform.localScale = this.transform.localScale;
        obj = Instantiate(trailAethyr);
        obj.transform.position = p;
        obj.transform.localScale = this.transform.localScale;

        Vector2 flyTo = aethyrToggles[GM.aethyrCount].transform.position;
        AethyrTrailControl tc = obj.GetComponent<AethyrTrailControl>();
        tc.flyto = flyTo;
        tc.toggleAnim = aethyrToggles[GM.aethyrCount].GetComponent<Animator>();

        // collecting stays true until OnCollectEnd clears it or collectingTimeout runs out.
        collecting = true;

        StartCoroutine(collectingTimeout(aethyrToggles[GM.aethyrCount]));
    }

    /// <summary>
    /// Waits up to five seconds of scaled time for OnCollectEnd; either way, the toggle is then
    /// switched on and collecting cleared.
    /// </summary>
    IEnumerator collectingTimeout(GameObject aethyrToggle)
    {
        float t = 0f;
        const float timeout = 5f;

        while (collecting && t < timeout)
        {
            t += Time.deltaTime;
            yield return null;
        }

        aethyrToggle.GetComponent<Animator>().SetBool("On", true);
        collecting = false;
    }
}
