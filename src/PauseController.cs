/*
 * Runs the pause menu overlay, where every button plays a click sound and then starts its own
 * coroutine. Quit, levels and restart ask first through a checkbox that must be pressed and
 * released on. WaitUntilYesNo locks the menu's CanvasGroup and starts RunConfirmCheckbox to fill
 * the shared answer field. It then waits for the confirm animator's hidden state before unlocking.
 * Resume and restart animate the menu out and hand control to BoardController.BOARD. Quit and
 * levels release level objects, set Time.timeScale back to 1 and load a scene through the main
 * camera's SceneController. Options waits on OptionsController.Show and turns off Resume if the
 * mode changed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PauseController : MonoBehaviour
{
    /// <summary>
    /// Result shared between RunConfirmCheckbox, which writes it, and the coroutines that read it
    /// after WaitUntilYesNo; reset to UNANSWERED at the start of each prompt.
    /// </summary>
    public enum Answer { UNANSWERED, YES, NO }
    /// <summary>
    /// Compared against shortNameHash to detect when an animator has reached the named state.
    /// </summary>
    static int PAUSE_HIDDEN = Animator.StringToHash("pause_hidden");
    static int CONFIRM_HIDDEN = Animator.StringToHash("Hidden");

    public GameObject aboutPrefab;
    public Button resumeButton;
    public GameObject homeButton;
    public GameObject aboutButton;
    public GameObject levelButton;
    public GameObject restartButton;
    public GameObject confirmCheck;
    public GameObject optionsPanel;
    public Color highlightColor = Color.yellow;
    Answer answer = Answer.UNANSWERED;

    /// <summary>
    /// Mode at the time the menu was enabled, compared after options to tell whether the player
    /// changed it.
    /// </summary>
    GameMode mode;

    Animator confirmAnim;

    // Use this for initialization
    void Start ()
    {
        confirmAnim = confirmCheck.GetComponent<Animator>();
    }

    void playSound(string sound)
    {
        SoundPlayer player = GetComponent<SoundPlayer>();
        if (player)
            player.QueueAndPlayNow(sound);
    }

    IEnumerator RunConfirmCheckbox()
    {
        bool was_down = false;
        // Real-time wait, so it still elapses when Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(0.1f);

        playSound("arm");
        while (answer == Answer.UNANSWERED)
        {
            RectTransform cr = confirmCheck.GetComponent<RectTransform>();
            // A press outside the checkbox answers NO at once; a press inside arms it and shows it
            // as touched.
            if (Input.GetMouseButtonDown(0))
            {
                was_down = RectTransformUtility.RectangleContainsScreenPoint(cr, Input.mousePosition);
                if(!was_down)
                {
                    answer = Answer.NO;
                }

                confirmAnim.SetBool("visible", was_down);
                confirmAnim.SetBool("Touched", was_down);
            }
            else
            if (Input.GetMouseButtonUp(0))
            {
                // YES needs both the press and the release inside the checkbox; a release anywhere
                // else, or with nothing armed, gives NO.
                if(was_down && RectTransformUtility.RectangleContainsScreenPoint(cr, Input.mousePosition))
                {
                    answer = Answer.YES;
                }
                else
                {
                    answer = Answer.NO;
                }

                confirmAnim.SetBool("Touched", false);
                was_down = false;
            }
            else
            if (was_down)
            {
                confirmAnim.SetBool("Touched", RectTransformUtility.RectangleContainsScreenPoint(cr, Input.mousePosition));
            }

            yield return null;
        }

        playSound("arm");
    }

    public void OnQuitClicked()
    {
        playSound("button");
        StartCoroutine(DoQuit());
    }

    public void OnOptionsClicked()
    {
        playSound("button");
        StartCoroutine(DoOptions());
    }

    public void OnRestartClicked()
    {
        playSound("button");
        StartCoroutine(DoRestart());
    }

    public void OnResumeClicked()
    {
        playSound("button");
        StartCoroutine(DoResume());
    }

    public void OnLevelsClicked()
    {
        playSound("button");
        StartCoroutine(DoLevels());
    }

    public void OnAboutClicked()
    {
        playSound("button");
        StartCoroutine(DoAbout());
    }

    void OnEnable()
    {
        GetComponent<Animator>().SetBool("visible", true);

        // Read on each enable, so DoOptions compares against the mode that was active when the
        // menu opened.
        mode = GamePrefs.mode();

        // if it was previously disabled, then it's new...
        // doesn't get called during the init.  is called when screens overtake this one... weird
        if (gameObject.activeSelf)
        {
            playSound("pausein");
        }
    }

    IEnumerator WaitUntilYesNo()
    {
        // Locking the CanvasGroup keeps the other menu buttons from starting another action while
        // the prompt is open.
        GetComponent<CanvasGroup>().interactable = false;

        confirmAnim.SetBool("visible", true);
        answer = Answer.UNANSWERED;

        StartCoroutine(RunConfirmCheckbox());

        yield return new WaitWhile(() => answer == Answer.UNANSWERED);

        confirmAnim.SetBool("visible", false);

        // Buttons stay locked until the prompt's close animation has reached its hidden state.
        yield return new WaitUntil(() => confirmAnim.GetCurrentAnimatorStateInfo(0).shortNameHash == CONFIRM_HIDDEN);

        GetComponent<CanvasGroup>().interactable = true;
    }

    IEnumerator DoResume()
    {
        // Stops this source's current sound and replays its clip once at the saved volume; volumes
        // under 0.05 stay silent.
        AudioSource source = GetComponent<AudioSource>();
        if(source)
        {
            source.Stop();
            float vol = GamePrefs.SoundVolume();

            if(vol >= 0.05f)
                source.PlayOneShot(source.clip, GamePrefs.SoundVolume());
        }

        Animator anim = GetComponent<Animator>();
        anim.SetBool("visible", false);

        playSound("pauseout");

        // The board resumes only after the menu's hide animation has finished.
        yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).shortNameHash == PAUSE_HIDDEN);

        BoardController.BOARD.ResumeGame();
    }

    IEnumerator DoAbout()
    {
        GameObject about = GameObject.Instantiate(aboutPrefab);
        // Passing false keeps the prefab's local layout under the new parent; the wait ends once
        // the about panel is destroyed or deactivated.
        about.transform.SetParent(transform.parent, false);

        yield return new WaitWhile(() => about != null && about.activeSelf);
    }

    IEnumerator DoQuit()
    {
        GetComponent<Animator>().SetBool("MenuText", true);
        homeButton.GetComponent<Animator>().SetBool("Selected", true);

        yield return WaitUntilYesNo();

        homeButton.GetComponent<Animator>().SetBool("Selected", false);
        GetComponent<Animator>().SetBool("MenuText", false);

        if (answer == Answer.YES)
        {
            // Board coroutines are stopped and level objects released before the menu scene is
            // loaded.
            BoardController.BOARD.StopAllCoroutines();
            GameManager.Timecrunch.level.ReleaseGameObjects();

            // Time.timeScale is global and carries over scene loads, so it is reset before
            // leaving.
            Time.timeScale = 1.0f;
            Camera.main.GetComponent<SceneController>().LoadMainMenuScene();
        }
    }

    IEnumerator DoLevels()
    {
        GetComponent<Animator>().SetBool("LevelText", true);
        levelButton.GetComponent<Animator>().SetBool("Selected", true);

        yield return WaitUntilYesNo();

        levelButton.GetComponent<Animator>().SetBool("Selected", false);
        GetComponent<Animator>().SetBool("LevelText", false);

        if (answer == Answer.YES)
        {
            GameManager.Timecrunch.level.ReleaseGameObjects();

            Time.timeScale = 1.0f;
            Camera.main.GetComponent<SceneController>().LoadLevelScene();
        }
    }

    IEnumerator DoOptions()
    {
        GetComponent<CanvasGroup>().interactable = false;
        OptionsController options = optionsPanel.GetComponent<OptionsController>();
        yield return options.Show();

        GetComponent<CanvasGroup>().interactable = true;

        // we might have changed modes...
        resumeButton.interactable = mode == GamePrefs.mode();
    }

    IEnumerator DoRestart()
    {
        GetComponent<Animator>().SetBool("RestartText", true);
        restartButton.GetComponent<Animator>().SetBool("Selected", true);

        yield return WaitUntilYesNo();

        restartButton.GetComponent<Animator>().SetBool("Selected", false);
        GetComponent<Animator>().SetBool("RestartText", false);

        // on restart the mode might have changed... the resume needs to be disabled if it's the same
        if (answer == Answer.YES)
        {
            // A restart starts a game in the current mode, so Resume is enabled again for the next
            // pause.
            resumeButton.interactable = true;
            GetComponent<Animator>().SetBool("visible", false);
            playSound("pauseout");

            // we have a pause menu and we're restarting from within, return to the menu!
            BoardController.BOARD.OnRestartFromPaused();
            yield return null;
        }
    }
}
