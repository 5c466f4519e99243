/*
 * Chooses a phone or tablet layout from the screen's aspect ratio, limits rotation to match, and
 * fades scenes through a black overlay placed on the Canvas. Start decides whether the
 * short-to-long side ratio is nearer 3:4 than 9:16, switches to the tablet menu if needed, creates
 * the overlay and fades it in, and resets the song on either menu scene. Each Load method starts
 * load, which fades to black and then loads a build index, adding five on tablets so one set of
 * callers serves both layouts. Fading is true while a fade in or a load is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneController : MonoBehaviour
{
    public enum SCENES : int
    {
        MENU_SCENE = 0,
        GAME_SCENE = 1,
        OPTIONS_SCENE = 2,
        LEVELS_SCENE = 3,
        ABOUT_SCENE = 4,
        IPAD_MENU_SCENE = 5,
        IPAD_GAME_SCENE = 6,
        IPAD_OPTIONS_SCENE = 7,
        IPAD_LEVELS_SCENE = 8,
        IPAD_ABOUT_SCENE = 9,
    }

    public GameObject FadeOverlayPrefab;
    private GameObject overlay = null;
    [HideInInspector] public bool isIpad;
    [HideInInspector] public bool Fading = true;

    private bool needsFlip;

    // Use this for initialization
    void Start ()
    {
        // Inverting landscape sizes keeps ar at or under 1, e.g. 2048x1536 gives 0.75 (tablet) and
        // 1080x1920 gives 0.5625 (phone); a 0.5 screen has d1 0.0625 and d2 0.25, so it is a
        // phone.
        float ar = (float)Screen.width / (float)Screen.height;
        if (ar > 1.0f)
            ar = 1.0f / ar;

        float d1 = Mathf.Abs(ar - 0.5625f);
        float d2 = Mathf.Abs(ar - 0.75f);

        isIpad = (d2 < d1);

        if (isIpad)
        {
            // load the ipad scene if it isn't loaded yet
            if (SceneManager.GetActiveScene().buildIndex < (int)SCENES.IPAD_MENU_SCENE)
                SceneManager.LoadScene((int)SCENES.IPAD_MENU_SCENE);
        }

        DisableAutoRotation();

        var canvas = GameObject.Find("Canvas");
        if (canvas)
        {
            int count = canvas.transform.childCount;
            overlay = GameObject.Instantiate(FadeOverlayPrefab);
            overlay.transform.SetParent(canvas.transform, false);
            // Using the old child count as the index puts the overlay last, so it draws over every
            // other Canvas child.
            overlay.transform.SetSiblingIndex(count);

            StartCoroutine(fadeIn());
        }

        // should only reset the music when you exit the game
        if (SceneManager.GetActiveScene().buildIndex == (int)SCENES.MENU_SCENE ||
           SceneManager.GetActiveScene().buildIndex == (int)SCENES.IPAD_MENU_SCENE)
        {
            if (GameManager.Timecrunch)
                GameManager.Timecrunch.resetSong();
        }
    }

    IEnumerator fade(bool on)
    {
        yield return null;

        float fadeTime = 0.0f;
        float value = 1.0f;
        float lerpTo = on ? 0.0f : 1.0f;
        float lerpFrom = 1.0f - lerpTo;
        float FADE_TIME = 0.35f;

        // Real time is used so fades run even when Time.timeScale is zero.
        float beginFade = Time.realtimeSinceStartup;
        Image img = overlay.GetComponent<Image>();
        while (fadeTime < FADE_TIME)
        {
            // percent comes from the elapsed time of the previous pass, so the first frame shows
            // lerpFrom exactly; once 0.35 seconds have passed, the last frame sets lerpTo exactly.
            float percent = fadeTime / FADE_TIME;
            fadeTime = Time.realtimeSinceStartup - beginFade;
            value = (fadeTime < FADE_TIME) ? Mathf.Lerp(lerpFrom, lerpTo, percent) : lerpTo;
            Color c = new Color(0.0f, 0.0f, 0.0f, value);
            img.color = c;

            yield return null;
        }
    }

    IEnumerator fadeIn()
    {
        overlay.SetActive(true);
        overlay.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 1.0f);

        // fade(true) goes from opaque to clear; the overlay is then turned off and Fading cleared.
        yield return StartCoroutine(fade(true));

        overlay.SetActive(false);
        Fading = false;
    }

    public IEnumerator load(int scene)
    {
        Fading = true;
        if(overlay)
        {
            // Fading out starts from a clear overlay and goes to opaque before the scene changes.
            overlay.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
            overlay.SetActive(true);

            yield return null;
            yield return StartCoroutine(fade(false));
        }

        // On tablets the phone index maps to its tablet twin, e.g. LEVELS_SCENE 3 becomes 8.
        if (isIpad && scene < (int)SCENES.IPAD_MENU_SCENE)
            scene += (int)SCENES.IPAD_MENU_SCENE;

        SceneManager.LoadScene(scene);
    }

    private void DisableAutoRotation()
    {
        // Tablets may rotate only between the two landscape orientations and phones only between
        // the two portrait ones; AutoRotation then turns within those.
        if (isIpad)
        {
            // landscape
            Screen.autorotateToPortrait = false;
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortraitUpsideDown = false;

            needsFlip = Input.deviceOrientation != DeviceOrientation.LandscapeLeft && Input.deviceOrientation != DeviceOrientation.LandscapeRight;

            Screen.orientation = ScreenOrientation.AutoRotation;   }
        else
        {
            // portrait
            Screen.autorotateToPortrait = true;
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToPortraitUpsideDown = true;

            needsFlip = Input.deviceOrientation != DeviceOrientation.Portrait && Input.deviceOrientation != DeviceOrientation.PortraitUpsideDown;

            Screen.orientation = ScreenOrientation.AutoRotation;
        }
    }

    public void LoadPlayScene()
    {
        StartCoroutine(load((int)SCENES.GAME_SCENE));
    }

    public void LoadOptionsScene()
    {
        StartCoroutine(load((int)SCENES.OPTIONS_SCENE));
    }

    public void LoadLevelScene()
    {

        StartCoroutine(load((int)SCENES.LEVELS_SCENE));
    }

    public void LoadAboutScene()
    {
        StartCoroutine(load((int)SCENES.ABOUT_SCENE));
    }

    public void LoadMainMenuScene()
    {
        StartCoroutine(load((int)SCENES.MENU_SCENE));
    }

}
