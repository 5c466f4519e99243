/*
 * Runs an options panel with music and effects volume sliders, gear graphics that turn and slide
 * with each slider handle, and a three-position mode selector. The panel serves either as its own
 * scene or as an overlay opened from the in-game pause menu, and Start tells the two apart by the
 * active scene's name. A coroutine waits one frame, measures gear-to-handle offsets, loads the
 * saved volumes and only then sets ready, so music playback is left alone until that point. Slider
 * callbacks move the gears and push volumes into GameManager.Timecrunch, while Update maps clicks
 * on the mode control and queues UI sounds through SoundPlayer. Show stays pending until
 * OnCloseClicked saves the mode and hides the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OptionsController : MonoBehaviour
{
    // slider handles
    public Slider soundVolume;
    public Slider musicVolume;

    // gear objects
    public GameObject bottomGearMusic;
    public GameObject topGearMusic;
    public GameObject bottomGearFx;
    public GameObject topGearFx;
    public RectTransform modeControl;
    public Button resume;

    /// <summary>
    /// Taken from this object in Start; Update uses it for the mode, press and release sounds.
    /// </summary>
    SoundPlayer sndPlayer;

    // gear xoffset
    float diff;
    float diffSound;
    public float ROT_EULER = 360.0f;

    bool hide;
    bool optionsScene = true;
    int mode;
    bool ready;

    // Use this for initialization
    void Start ()
    {
        ready = false;
        // set up proper visibility of options buttons
        optionsScene = !SceneManager.GetActiveScene().name.ToLower().Contains("game");

        sndPlayer = GetComponent<SoundPlayer>();

        StartCoroutine(init());

        if (optionsScene)
            setMode();
    }

    IEnumerator init()
    {
        // Waiting one frame lets the UI layout place the slider handles before their x positions
        // are read.
        yield return null;

        // Horizontal gap between gear and handle, reapplied in the volume callbacks so the gears
        // keep this gap as the handle moves.
        diff = bottomGearMusic.transform.position.x - musicVolume.handleRect.transform.position.x;
        diffSound = bottomGearFx.transform.position.x - soundVolume.handleRect.transform.position.x;

        musicVolume.value = GamePrefs.MusicVolume();
        soundVolume.value = GamePrefs.SoundVolume();

        // ready turns true only after both slider values are assigned, so updateMusic returns
        // early for any call made while loading; the call below then applies the loaded music
        // volume once.
        ready = true;
        updateMusic();
    }

    void setMode()
    {
        Animator anim = modeControl.GetComponent<Animator>();

        hide = false;
        gameObject.SetActive(true);

        // The same int drives the animator's "Mode" parameter and the value Update writes, and
        // OnCloseClicked casts it back to GameMode.
        mode = (int)GamePrefs.mode();

        anim.SetInteger("Mode", mode);
        anim.SetTrigger("Reset");
    }

    public IEnumerator Show()
    {
        // show our leaver and wait
        setMode();

        // Completes only once OnCloseClicked sets hide; PauseController yields on this from its
        // own coroutine.
        yield return new WaitUntil(() => hide == true);
    }

    public void OnMusicVolumeChanged()
    {
        // Raw values under 0.03 snap to the slider minimum, so the gears below are drawn with the
        // snapped value.
        if (musicVolume.value < 0.03)
            musicVolume.value = musicVolume.minValue;

        // Gear angle is value times ROT_EULER degrees, e.g. 0.5 with the default 360 gives 180;
        // the top gear turns the same amount the other way.
        bottomGearMusic.transform.rotation = Quaternion.Euler(0, 0, musicVolume.value * ROT_EULER);
        bottomGearMusic.transform.position = new Vector2(musicVolume.handleRect.transform.position.x + diff, bottomGearMusic.transform.position.y);

        topGearMusic.transform.rotation = Quaternion.Euler(0, 0, -(musicVolume.value * ROT_EULER));
        topGearMusic.transform.position = new Vector2(musicVolume.handleRect.transform.position.x + diff, topGearMusic.transform.position.y);

        updateMusic();
    }

    private void updateMusic()
    {
        if (!ready)
            return;

        GameManager.Timecrunch.adjustMusicVolume(musicVolume.value);
        AudioSource source = GameManager.Timecrunch.GetComponent<AudioSource>();

        // don't turn on the music if it's off globally
        if (GamePrefs.MusicEnabled())
        {
            // if it's paused already...
            if (source.time > 0.0f)
                source.UnPause();

            // start a fresh song
            if(!source.isPlaying)
                source.Play();
        }

        // Reached only when music is globally disabled, pausing rather than stopping so the
        // UnPause branch can resume later.
        if (source.isPlaying && !GamePrefs.MusicEnabled())
            source.Pause();
    }

    private void Update()
    {
        if(Input.GetMouseButtonDown(0))
        {
            bool isInside = RectTransformUtility.RectangleContainsScreenPoint(modeControl, Input.mousePosition);         
            if (isInside)
            {
                Vector2 localCursor;
                // A null camera is what RectTransformUtility expects for a Screen Space Overlay
                // canvas.
                RectTransformUtility.ScreenPointToLocalPointInRectangle (modeControl, Input.mousePosition, null, out localCursor);

                // The control splits into thirds around its local origin: with a width of 300, x
                // below -50 gives mode 1, above 50 gives mode 2, and anything between gives mode
                // 0.
                if(localCursor.x < -modeControl.rect.width / 6)
                    mode = 1;
                else if(localCursor.x > modeControl.rect.width / 6)
                    mode = 2;
                else
                    mode = 0;

                modeControl.gameObject.GetComponent<Animator>().SetInteger("Mode", mode);

                sndPlayer.QueueSound("mode", 0.0f);
                SoundPlayer.PlayQueue();
            }

            // Only the press and release sounds for the resume button are played here; the
            // button's own click event is separate.
            if (RectTransformUtility.RectangleContainsScreenPoint(resume.transform as RectTransform, Input.mousePosition))
            {
                sndPlayer.QueueSound("buttonDown", 0.0f);
                SoundPlayer.PlayQueue();
            }
        }else if(Input.GetMouseButtonUp(0))
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(resume.transform as RectTransform, Input.mousePosition))
            {
                sndPlayer.QueueSound("buttonUp", 0.0f);
                SoundPlayer.PlayQueue();
            }
        }

        if (Input.GetMouseButton(0))
        {
            // While the button is held over the effects slider, this object's clip plays as a
            // preview and restarts only after it has finished.
            if (RectTransformUtility.RectangleContainsScreenPoint(soundVolume.transform as RectTransform, Input.mousePosition))
            {
                tryPlaySound();
            }
        }
    }

    public void OnCloseClicked()
    {
        // The mode picked in Update is saved only here.
        GamePrefs.mode((GameMode)mode);

        hide = true;
        // Show runs inside the caller's coroutine, so setting hide before deactivating still lets
        // that caller continue.
        gameObject.SetActive(false);

        // ok, we haven't paused, so we need to reset the scene first
        if (optionsScene)
        {
            Camera.main.GetComponent<SceneController>().LoadMainMenuScene();
        }
    }

    public void OnFxVolumeChanged()
    {
        // The effects cutoff is a fraction of maxValue, e.g. with a maximum of 10 any value under
        // 0.3 snaps to the minimum.
        if (soundVolume.value / soundVolume.maxValue < 0.03)
            soundVolume.value = soundVolume.minValue;

        bottomGearFx.transform.rotation = Quaternion.Euler(0, 0, soundVolume.value * ROT_EULER);
        bottomGearFx.transform.position = new Vector2(soundVolume.handleRect.transform.position.x + diffSound, bottomGearFx.transform.position.y);

        topGearFx.transform.rotation = Quaternion.Euler(0, 0, -(soundVolume.value * ROT_EULER));
        topGearFx.transform.position = new Vector2(soundVolume.handleRect.transform.position.x + diffSound, topGearFx.transform.position.y);

        GameManager.Timecrunch.adjustSoundVolume(soundVolume.value);
    }

    private void tryPlaySound()
    {
        AudioSource source = GetComponent<AudioSource>();

        if (!source.isPlaying)
            source.Play();
    }
}
