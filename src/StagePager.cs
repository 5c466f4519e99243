/*
 * Pages through stages one or two at a time, with the second StageScroller panel optional. Start
 * reads the saved stage to choose the first page and then calls SetStages, which loads each stage
 * asset from Resources by number and hands it to its panel. NextPage and PrevPage change stageNum,
 * play the button sound only when the page really changes, and rebuild the panels through
 * SetStages.
 */
using UnityEngine;
using UnityEngine.UI;

public class StagePager : MonoBehaviour {

   
    public StageScroller scroller1;
    public StageScroller scroller2;
    public Button prevButton;
    public Button nextButton;

    public int maxStage = 4;
   
    int stageNum = 1;

    void Start() {
        SaveData.Load();
        string curStageString = SaveData.data.stage;
        // Strings longer than five characters keep only the part from index 5 on, so "Stage3"
        // becomes "3"; if parsing fails, stageNum falls back to 1.
        if (curStageString.Length > 5) {
            curStageString = curStageString.Substring(5);
        }
        if (!int.TryParse(curStageString, out stageNum)) {
            stageNum = 1;
        }
        // With two panels, pages start on odd stages, so a saved stage 4 shows stages 3 and 4.
        if (scroller2 && stageNum % 2 == 0) {
            stageNum-=1;
        }

        SetStages();
    }

    void SetStages() {
        int s1 = stageNum;
        int s2 = s1 + 1;

        Stage stage = Resources.Load<Stage>("Stage" + s1);
        scroller1.SetStage(stage, s1);

        if (scroller2) {
            if (s2 <= maxStage) {
                stage = Resources.Load<Stage>("Stage" + s2);
                scroller2.SetStage(stage, s2);
            }
            else {
                // Past maxStage, the second panel gets a null stage and is cleared.
                scroller2.SetStage(null, s2);
            }
        }

        int increment = scroller2 ? 1 : 0;
        prevButton.interactable = s1 > 1;
        // With maxStage 4 and two panels, s1 = 3 gives 3 + 1 < 4, which is false, so Next is
        // disabled.
        nextButton.interactable = s1 + increment < maxStage;
    }

    public void NextPage() {
        int increment = scroller2 ? 2 : 1;
        if (stageNum + increment <= maxStage) {
            GetComponent<SoundPlayer>().QueueAndPlayNow("button");
            stageNum += increment;
            SetStages();
        }
    }

    public void PrevPage() {
        int increment = scroller2 ? 2 : 1;
        if (stageNum - increment > 0) {
            GetComponent<SoundPlayer>().QueueAndPlayNow("button");
            stageNum -= increment;
            SetStages();
        }
    }

    public void Home() {
        GetComponent<SoundPlayer>().QueueAndPlayNow("button");
        Camera.main.GetComponent<SceneController>().LoadMainMenuScene();
    }

}
