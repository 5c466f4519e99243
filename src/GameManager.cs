/*
 * Runs one level of the game as a persistent singleton stored in Timecrunch. It holds the run
 * state (fuel, time step, score, aethyr count) and advances time through handleMove and
 * timeTravel, which call each entity's AfterMove and AfterTime hooks. updateGameState then decides
 * death, win or continued play, collecting aethyrs as it goes, and UpdateWins writes the results
 * to SaveData. SetLevel must come before BeginLevel, and BeginLevel before any move. The same
 * object also switches the level music on its AudioSource and maps volume preferences onto the
 * mixer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class GameManager : MonoBehaviour {
    public LevelMusic[] stageClips;
    public AudioClip aethyrSingleSound;
    public AudioClip aethyrTripleSound;
    public AudioMixer masterMixer;

    /// <summary>
    /// The minimum and maximum volumes are mixer levels from -80 to 0, and the adjust methods
    /// interpolate between them by a 0..1 preference; with -80 and 0, a preference of 0.5 gives
    /// -40.
    /// </summary>
    [Range(-80f, 0)]
    public float MinimumMusicVolume = -80;

    [Range(-80, 0)]
    public float MinimumSoundVolume = -80;

    [Range(-80, 0)]
    public float MaximumMusicVolume;

    [Range(-80, 0)]
    public float MaximumSoundVolume;

    /// <summary>
    /// Move codes for handleMove; any value other than MOVE_LEFT or MOVE_RIGHT is treated as a
    /// forward move.
    /// </summary>
    public const int MOVE_LEFT = 101;
    public const int MOVE_RIGHT = 102;
    public const int MOVE_FORWARD = 103;

    /// <summary>
    /// For a pair, collectBonus gains the full DOUBLE_BONUS and score gains one tenth of it (2000).
    /// </summary>
    public const int DOUBLE_BONUS = 20000;
    public const int TRIPLE_BONUS = 50000;

    /// <summary>
    /// UpdateWins adds exactly one of these win bonuses, chosen by game mode.
    /// </summary>
    public const int FAST_WIN_BONUS = 20000;
    public const int WIN_BONUS = 50000;

    public const int ARGO_BONUS = 100000;

    /// <summary>
    /// Charged per unit of usedFuel against total, but only when the run matches the best aethyr
    /// count; 12 units cost 1200.
    /// </summary>
    public const int FUEL_COST_EACH = 100;

    /// <summary>
    /// Starts clamped to 0..99 and drops with every move and time jump, so it can go below zero
    /// until updateGameState resets it to 0.
    /// </summary>
    [NonSerialized]
    [HideInInspector]
    public int fuel;

    [NonSerialized]
    [HideInInspector]
    public int usedFuel;

    [NonSerialized]
    [HideInInspector]
    public Level level;

    /// <summary>
    /// Indexes the 100-slot per-time state arrays of entities, which is why testOutOfTime ends the
    /// run at 99.
    /// </summary>
    [NonSerialized]
    [HideInInspector]
    public int currentTime;

    [NonSerialized]
    [HideInInspector]
    public int score;

    [NonSerialized]
    public int total;

    [NonSerialized]
    public int collectBonus;

    [NonSerialized]
    public bool minFuelBonus;

    [NonSerialized]
    public bool maxScore;

    [NonSerialized]
    [HideInInspector]
    public int aethyrCount;

    [NonSerialized]
    [HideInInspector]
    public GameState state;

    [NonSerialized]
    [HideInInspector]
    public GenFuel genFuel;

    [NonSerialized]
    [HideInInspector]
    public GenPower genPower;

    /// <summary>
    /// Filled by SetLevel in entity order; tryCollectAll reads the first three.
    /// </summary>
    [HideInInspector]
    private List<Aethyr> aethyrs;

    /// <summary>
    /// Path of the level song now loaded; resetSong empties it so the next updateSong loads again.
    /// </summary>
    private string currentSong = string.Empty;
    /// <summary>
    /// The clip on the AudioSource at startup; mmSongTime keeps its sample position when a level
    /// song replaces it, so resetSong can resume from there.
    /// </summary>
    private AudioClip mmSong;
    private int mmSongTime;

    /// <summary>
    /// Called only by the first instance, from Awake: loads the save and selects the saved current
    /// level.
    /// </summary>
    private void init() {
        AudioSource src = GetComponent<AudioSource>();
        mmSong = src.clip;

        SaveData.Load();

        Level lvl = SaveData.CurrentLevel();
        SetLevel(lvl);
    }

    private void Start() {
        adjustMusicVolume(GamePrefs.MusicVolume());
        adjustSoundVolume(GamePrefs.SoundVolume());

        AudioSource src = GetComponent<AudioSource>();
        mmSong = src.clip;

        if (GamePrefs.MusicEnabled()) {
            src.Play();
        }
    }

    /// <summary>
    /// Releases the old level's pieces, then links the power and fuel generators both ways and
    /// resets the fuel one. If either generator is missing they stay unlinked and IsPoweredOn
    /// reports true.
    /// </summary>
    public void SetLevel(Level lvl) {
        if (level) {
            level.ReleaseGameObjects();
        }

        level = lvl;

        genPower = (GenPower)level.entities.Find((e) => e is GenPower);
        genFuel = (GenFuel)level.entities.Find((e) => e is GenFuel);

        if (genPower && genFuel) {
            genPower.genFuel = genFuel;
            genFuel.genPower = genPower;
            genFuel.ResetEntity();
        }

        aethyrs = level.entities.FindAll((e) => e is Aethyr).ConvertAll((EntityObject e) => { return (Aethyr)e; });
    }

    /// <summary>
    /// The first instance survives scene loads and becomes Timecrunch; any later instance destroys
    /// its own game object.
    /// </summary>
    private void Awake() {
        if (Timecrunch == null) {
            DontDestroyOnLoad(gameObject);
            Timecrunch = this;
            init();
        }
        else if (Timecrunch != this) {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The attempt is counted and saved before the reset, so it stays counted even if the run is
    /// abandoned. Starting fuel is clamped, so 120 becomes 99 and -5 becomes 0.
    /// </summary>
    public void BeginLevel() {
        SaveData.data.IncrementAttempts(level);
        SaveData.Save();

        updateSong();
        currentTime = 0;
        aethyrCount = 0;
        score = 0;
        collectBonus = 0;
        usedFuel = 0;
        minFuelBonus = false;
        state = GameState.OK;
        fuel = Mathf.Clamp(level.startingFuel, 0, 99);
        level.CacheGameObjects();
    }

    /// <summary>
    /// total is score plus collectBonus plus the mode bonus. Example: score 3000, collectBonus
    /// 50000 and a normal win give 103000.
    /// </summary>
    public void UpdateWins() {
        total = score + collectBonus;

        GameMode mode = GamePrefs.mode();

        if (mode == GameMode.ARGONAUT) {
            total += ARGO_BONUS;
        }
        else if (mode == GameMode.FAST) {
            total += FAST_WIN_BONUS;
        }
        else {
            total += WIN_BONUS;
        }

        LevelData data = SaveData.data.dataFor(level);
        // A run that beats the best count starts the fuel record afresh.
        if (aethyrCount > data.maxAethyrs) {
            data.minFuel = usedFuel;
        }
        data.maxAethyrs = Mathf.Max(data.maxAethyrs, aethyrCount);

        // Only a run that ties or sets the best count is charged for fuel. With 20 units used,
        // 103000 becomes 101000, and the result never goes below 0.
        if (data.maxAethyrs == aethyrCount) {
            data.minFuel = Mathf.Min(data.minFuel, usedFuel);
            total = Mathf.Max(total - (usedFuel * FUEL_COST_EACH), 0);
        }

        data.highscore = Mathf.Max(data.highscore, total);

        // Once set, wonArgo stays true through later wins in other modes.
        data.wonArgo |= GamePrefs.mode() == GameMode.ARGONAUT;

        SaveData.Save();
    }

    /// <summary>
    /// Only exactly 99 is tested, the last slot of the 100-step state arrays; the death location is
    /// kept for display.
    /// </summary>
    public bool testOutOfTime() {
        if (currentTime == 99) {
            Otis.otis.deathLocation = Otis.otis.Location;
            state = GameState.DIED_END_OF_TIME;
            return true;
        }

        return false;
    }

    public void timeTravel(int time) {
        // Every jump costs at least one fuel, plus one more for each further three steps; integer
        // division truncates toward zero. Distances 0 to 3 cost 1, 4 to 6 cost 2 and 7 costs 3.
        int cost = 1 + ((Mathf.Abs(currentTime - time) - 1) / 3);

        Otis otis = Otis.otis;
        otis.TimeTravel(time);

        // A forward jump replays AfterMove for each skipped step, skipping Refuelers so their
        // counters do not advance. A backward jump skips this loop and just sets the time.
        while (currentTime < time) {
            currentTime++;

            foreach (EntityObject e in level.entities) {
                if (e is Refueler) {
                    continue;
                }

                e.AfterMove();
            }
        }

        currentTime = time;

        // Non-pushables run AfterTime first, so every other entity is already updated for the new
        // time when the pushables run theirs.
        foreach (EntityObject e in level.entities.FindAll((e2) => !(e2 is PushableObject))) {
            e.AfterTime();
        }

        foreach (EntityObject e in level.entities.FindAll((e2) => e2 is PushableObject)) {
            e.AfterTime();
        }

        fuel -= cost;
        usedFuel += cost;
    }

    /// <summary>
    /// Otis acts first, then time advances, then every entity runs AfterMove at the new time. Each
    /// move costs one fuel.
    /// </summary>
    public void handleMove(int move) {
        Otis otis = Otis.otis;

        if (move == MOVE_LEFT) {
            otis.turnLeft();
        }
        else if (move == MOVE_RIGHT) {
            otis.turnRight();
        }
        else {
            otis.forward();
        }

        currentTime++;

        foreach (EntityObject e in level.entities) {
            e.AfterMove();
        }

        // A refuel attempt counts as a plain forward move while the power is off.
        if (otis.LatestState == Otis.MoveState.Refuel && !IsPoweredOn) {
            otis.LatestState = Otis.MoveState.Forward;
        }

        fuel -= 1;
        usedFuel += 1;
    }

    public void OnOtisAnimationStart() {
        foreach (EntityObject e in level.entities) {
            if (e is Otis) {
                continue;
            }

            e.TriggerAnimation();
        }

        SoundPlayer.PlayQueue();
    }

    public void OnOtisAnimationEnd() {
        foreach (EntityObject e in level.entities) {
            if (e is Otis) {
                continue;
            }

            e.EndAnimation();
        }

        SoundPlayer.PlayQueue();
    }

    /// <summary>
    /// An index of 0 marks an aethyr already collected; any copy of Otis on its square counts.
    /// </summary>
    private static bool otisCollect(Aethyr ae) {
        return ae.index > 0 && Otis.otis.anyOtisAt(ae.x, ae.y);
    }

    /// <summary>
    /// Checks a pair against the collection order. With indices 1, 2 and 3 spread over the three,
    /// only the pair holding 1 and 2 passes.
    /// </summary>
    private static bool otisCollect2(Aethyr ae1, Aethyr ae2, Aethyr ae3) {
        return otisCollect(ae1) && otisCollect(ae2) && ae1.index != 3 && ae2.index != 3 && ae3.index != 1;
    }

    public void collect(Aethyr ae) {
        collect(ae, aethyrSingleSound);
    }

    /// <summary>
    /// Each aethyr adds 1000 to score. Setting its index to 0 removes it from every later
    /// otisCollect check.
    /// </summary>
    public void collect(Aethyr ae, AudioClip snd) {
        if (BoardController.BOARD) { BoardController.BOARD.collect(ae, snd); }
        aethyrCount++;
        score += 1000;
        ae.index = 0;
        ae.OnIndexChanged();
    }

    private bool tryCollect2(Aethyr ae1, Aethyr ae2, Aethyr other) {
        if (otisCollect2(ae1, ae2, other)) {
            collect(ae1);
            collect(ae2);

            // The remaining aethyr becomes next in order.
            if (other.index > 1) {
                other.index = 1;
                other.OnIndexChanged();
            }

            score += DOUBLE_BONUS / 10;
            collectBonus += DOUBLE_BONUS;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Collects only the aethyr whose index is 1, then shifts the others down, so indices 2 and 3
    /// become 1 and 2.
    /// </summary>
    private bool tryCollect1(Aethyr ae1, Aethyr other1, Aethyr other2) {
        if (ae1.index == 1 && otisCollect(ae1)) {
            collect(ae1);

            if (other1.index > 1) {
                other1.index -= 1;
                other1.OnIndexChanged();
            }

            if (other2.index > 1) {
                other2.index -= 1;
                other2.OnIndexChanged();
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// At most one collection happens per call. Checks run in order: last aethyr, full triple,
    /// pairs, then the single next in order.
    /// </summary>
    public void tryCollectAll() {
        Aethyr ae1;
        Aethyr ae2;
        Aethyr ae3;

        // With two already collected, the remaining aethyr is taken whatever its index.
        if (aethyrCount == 2) {
            foreach (Aethyr ae in aethyrs) {
                if (otisCollect(ae)) {
                    collect(ae);
                    return;
                }
            }
        }

        ae1 = aethyrs[0];
        ae2 = aethyrs[1];
        ae3 = aethyrs[2];

        // A triple counts only from zero collected. The sound plays once, the other two pass null,
        // and the 3000 comes on top of the 3×1000 from collect.
        if (aethyrCount == 0 && otisCollect(ae1) && otisCollect(ae2) && otisCollect(ae3)) {
            collect(ae1, aethyrTripleSound);
            collect(ae2, null);
            collect(ae3, null);

            score += 3000;
            collectBonus += TRIPLE_BONUS;

            return;
        }

        if (tryCollect2(ae1, ae2, ae3)) { return; }
        if (tryCollect2(ae2, ae3, ae1)) { return; }
        if (tryCollect2(ae3, ae1, ae2)) { return; }

        if (tryCollect1(ae1, ae2, ae3)) { return; }
        if (tryCollect1(ae2, ae3, ae1)) { return; }
        if (tryCollect1(ae3, ae1, ae2)) { return; }
    }

    /// <summary>
    /// Returns true only when play continues. Otherwise it sets state and returns false, testing
    /// death, then merge, then fuel, then the win.
    /// </summary>
    public bool updateGameState() {
        GameState testState = Otis.otis.testDead(level.entities);

        if (testState != GameState.OK) {
            state = testState;
            return false;
        }

        testState = Otis.otis.testMerge();

        if (testState != GameState.OK) {
            state = testState;
            return false;
        }

        // Running out of fuel ends the run unless the last move refuelled, but it still gives one
        // last collection. Argonaut mode needs all three aethyrs to win; other modes need at least
        // one.
        if (fuel <= 0 && Otis.otis.LatestState != Otis.MoveState.Refuel) {
            fuel = 0;

            tryCollectAll();

            if (GamePrefs.mode() == GameMode.ARGONAUT) {
                state = aethyrCount == 3 ? GameState.WON : GameState.DIED_OUT_OF_FUEL;
            }
            else {
                state = aethyrCount > 0 ? GameState.WON : GameState.DIED_OUT_OF_FUEL;
            }

            Otis.otis.deathLocation = Otis.otis.Location;

            return false;
        }

        tryCollectAll();

        if (aethyrCount == 3) {
            state = GameState.WON;
            return false;
        }

        return true;
    }

    /// <summary>
    /// True when the level lacks either generator.
    /// </summary>
    public bool IsPoweredOn {
        get {
            if (genPower && genFuel) {
                return genFuel.IsFueled;
            }

            return true;
        }
    }

    /// <summary>
    /// Pauses the source rather than changing its volume; resumeMusicVolume unpauses only when
    /// music is enabled.
    /// </summary>
    public void lowerMusicVolume() {
        AudioSource source = GetComponent<AudioSource>();

        if (source.isPlaying) {
            source.Pause();
        }
    }

    public void resumeMusicVolume() {
        AudioSource source = GetComponent<AudioSource>();

        if (GamePrefs.MusicEnabled()) {
            source.UnPause();
        }
    }

    public void adjustMusicVolume(float vol) {
        float v = Mathf.Lerp(MinimumMusicVolume, MaximumMusicVolume, vol);
        masterMixer.SetFloat("musicVol", v);

        GamePrefs.MusicVolume(vol);
    }

    /// <summary>
    /// The preference is stored even while sound is disabled, and the mixer is then held at -80
    /// whatever vol is.
    /// </summary>
    public void adjustSoundVolume(float vol) {
        GamePrefs.SoundVolume(vol);

        if (GamePrefs.SoundEnabled()) {
            float v = Mathf.Lerp(MinimumSoundVolume, MaximumSoundVolume, vol);
            masterMixer.SetFloat("soundVol", v);
        }
        else {
            masterMixer.SetFloat("soundVol", -80);
        }
    }

    /// <summary>
    /// Switches back to the menu clip at its saved position, restarting it only when music is
    /// enabled.
    /// </summary>
    public void resetSong() {
        AudioSource source = GetComponent<AudioSource>();

        if (source.clip != mmSong) {
            source.Stop();
            source.clip = mmSong;

            if (GamePrefs.MusicEnabled()) {
                source.timeSamples = mmSongTime;
                source.Play();
            }
        }

        currentSong = string.Empty;
    }

    /// <summary>
    /// Uses the first stageClips entry named after the level's map, and loads it only when its song
    /// differs from currentSong. The previous level clip is unloaded, but never the menu clip.
    /// </summary>
    public void updateSong() {
        foreach (LevelMusic clip in stageClips) {
            if (level && level.map && clip.name == level.map.name) {
                if (clip.song != currentSong) {
                    AudioSource source = GetComponent<AudioSource>();

                    if (source.clip == mmSong) {
                        mmSongTime = source.timeSamples;
                    }

                    source.Stop();
                    currentSong = clip.song;
                    AudioClip previousClip = source.clip;
                    source.clip = AssetPath.Load<AudioClip>(clip.song);

                    if (GamePrefs.MusicEnabled()) {
                        source.timeSamples = 0;
                        source.Play();
                    }

                    if (previousClip != mmSong) {
                        Resources.UnloadAsset(previousClip);
                    }
                }

                break;
            }
        }
    }

    /// <summary>
    /// Set by the first Awake.
    /// </summary>
    public static GameManager Timecrunch = null;
}
