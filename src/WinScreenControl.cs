/*
 * Runs the level win screen. Start picks the win bonus by mode: Argonaut with three aethyr shows
 * the coin and uses ARGO_BONUS, FAST uses FAST_WIN_BONUS, and any other case uses WIN_BONUS. It
 * then builds two rich-text label and value pairs, one ending with a high-score line.
 * flashHighScore shows the high-score pair, and when this total equals the stored high score it
 * keeps switching between the two. waitForAnimator passes the aethyr count to the animator and
 * plays a horn. The buttons restore music volume before going home, retrying or moving to the next
 * level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WinScreenControl : MonoBehaviour
{
    static int SCOREBOARD_IDLE = Animator.StringToHash("ScoreBoard-Idle");
    public AudioClip[] hornSounds = {};

    public Text scoreLabel;
    public Text scoreText;
    public Animator aethyrAnimator;
    public Animator plateAnim;
    public Image otisCoin;
    public Color badColor;
    public Color goodColor;

    LevelData ld;
    GameManager gm;

    string label1;
    string labelHs;
    string text1;
    string textHs;

    // Use this for initialization
    void Start ()
    {
        gm = GameManager.Timecrunch;

        ld = SaveData.data.dataFor(gm.level);
        int winBonus;

        if (GamePrefs.mode() == GameMode.ARGONAUT && gm.aethyrCount == 3)
        {
            otisCoin.gameObject.SetActive(true);
            winBonus = GameManager.ARGO_BONUS;
        }
        else
        {
            if (GamePrefs.mode() == GameMode.FAST)
                winBonus = GameManager.FAST_WIN_BONUS;
            else
                winBonus = GameManager.WIN_BONUS;
        }

        // stop the crash sound
        AudioSource source = GetComponent<AudioSource>();
        if(source)
        {
            source.Stop();
            if(GamePrefs.SoundEnabled())
                source.PlayOneShot(source.clip);
        }

        string red = ColorUtility.ToHtmlStringRGB(badColor);
        label1 = "Base Score:\nWin Bonus:\nCollect Bonus:\n<color=#" + red + ">Fuel Cost:</color>\nTotal Score:\n";
        // Index 5 is the red color; the fuel cost shown is usedFuel times FUEL_COST_EACH, printed
        // with a minus sign.
        text1 = string.Format("{0}\n{1}\n{2}\n<color=#{5}>-{3}</color>\n{4}\n",
                    gm.score, winBonus, gm.collectBonus, (gm.usedFuel * GameManager.FUEL_COST_EACH), gm.total, red);

        string green = ColorUtility.ToHtmlStringRGB(goodColor);
        labelHs = label1 + "<color=#"+ green + ">High Score:</color>";
        // The high score is zero-padded to seven digits, e.g. 4521 shows as 0004521.
        textHs = text1 + string.Format("<color=#{1}>{0:0000000}</color>", ld.highscore, green);

        StartCoroutine(waitForAnimator());
        // A total equal to the stored high score is taken as a new high score and makes the lines
        // flash.
        StartCoroutine(flashHighScore(ld.highscore == gm.total));
    }

    IEnumerator waitForAnimator()
    {
        yield return null;

        yield return new WaitUntil(() => aethyrAnimator.isInitialized == true);

        aethyrAnimator.SetInteger("AethyrCount", GameManager.Timecrunch.aethyrCount);
        AudioSource src = GetComponent<AudioSource>();
        if(src && src.isPlaying)
        {
            yield return new WaitWhile(() =>
            {
                // The wait ends once the win sound stops or the plate animator reaches its idle
                // state, whichever comes first.
                return src.isPlaying && (plateAnim.GetCurrentAnimatorStateInfo(0).shortNameHash != SCOREBOARD_IDLE);
            });

            // The horn is picked by aethyr count, with a count of 1 using the first clip.
            src.PlayOneShot(hornSounds[GameManager.Timecrunch.aethyrCount - 1]);
        }
    }

    IEnumerator flashHighScore(bool highscore)
    {
        while(isActiveAndEnabled)
        {
            scoreLabel.text = labelHs;
            scoreText.text = textHs;

            // With no new high score, the high-score version stays on screen and the loop ends.
            if(!highscore)
                yield break;

            // A new high score shows 1.5 seconds with the high-score line and 0.5 seconds without,
            // repeating while this component is active and enabled.
            yield return new WaitForSeconds(1.5f);
            scoreLabel.text = label1;
            scoreText.text = text1;
            yield return new WaitForSeconds(0.5f);
        }
    }

    public void HomeClicked()
    {
        GameManager.Timecrunch.resumeMusicVolume();
        Camera.main.GetComponent<SceneController>().LoadMainMenuScene();
    }

    public void RetryClicked()
    {
        GameManager.Timecrunch.resumeMusicVolume();

        BoardController.BOARD.OnRestart();
        Destroy(gameObject);
    }

    public void NextClicked()
    {
        GameManager.Timecrunch.resumeMusicVolume();
        Level lv = SaveData.NextLevel();
        // A null next level sends the player to level select; otherwise the board restarts in
        // place with the new level.
        if( lv == null)
            Camera.main.GetComponent<SceneController>().LoadLevelScene();
        else
        {
            GameManager.Timecrunch.SetLevel(lv);

            BoardController.BOARD.OnRestart();
            Destroy(gameObject);
        }
    }

}
