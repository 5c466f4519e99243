/*
 * Lays out one stage's level buttons in a horizontal scrolling row and, after the user lets go,
 * snaps the row so the nearest button rests at a fixed offset. SetStage rebuilds the buttons,
 * fills in the unlock counts and colours, and sets buttonDistance, width and clampPos, which
 * Update then reads every frame. Until SetStage has run, scrollRect is null and Update does
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageScroller : MonoBehaviour {

    public Text stageText;
    public Text unlockAethyr;
    public Text unlockArgo;
    public GameObject levelButtonPrefab;

    public Vector2 padding = new Vector2(20f, 20f);

    /// <summary>
    /// Holds one entry per level button; SetStage resizes it and Update overwrites every entry
    /// while searching for the closest button.
    /// </summary>
    public float[] distances = new float[0];

    public Stage stage;

    ScrollRectNested scrollRect = null;

    float buttonDistance;
    float width = 640f;

    /// <summary>
    /// Content x position the row rests at; Update pins the content here whenever no snap is
    /// pending.
    /// </summary>
    float clampPos = 0f;

    /// <summary>
    /// Once a drag ends, wait counts seconds and snapping starts only after it exceeds timeOut.
    /// </summary>
    bool wasDrag;
    float wait=0f;
    float speed = 3f;
    float timeOut = 1f;

    public Color red;
    public Color green;

    int totalAethyr;
    int totalArgo;

    void Update() {
        if (!scrollRect)
            return;
        

        if (scrollRect.IsDragging) {
            wasDrag = true;
            wait = 0f;
        }
        else {
            RectTransform r = scrollRect.content;

            if (wasDrag && wait > timeOut) {
                // With width 640, buttonDistance 220 and padding 20, snapPos = 210 - 10 = 200.
                float snapPos = (Mathf.Abs(width - buttonDistance) / 2f) - (padding.x / 2f);
                Transform content = scrollRect.content.gameObject.transform;
                int closest = 0;
                float distance = float.MaxValue;
                for (int i = 0; i < distances.Length; i++) {
                    distances[i] = Mathf.Abs(snapPos - content.GetChild(i).transform.position.x);
                    if (distance > distances[i]) {
                        closest = i;
                        distance = distances[i];
                    }
                }
                // If the closest button is index 2, clampPos = 2 * -220 + 200 = -240.
                clampPos = (closest * -buttonDistance) + snapPos;

                // Within 2 units, the snap ends and the next frames set the position exactly.
                if (Mathf.Abs(clampPos - r.anchoredPosition.x) <= 2f) {
                    wasDrag = false;
                }

                LerpToButton(clampPos);
            }
            else if (wasDrag) {
                wait += Time.deltaTime;
            }
            else {
                // With no drag and no snap pending, the content is held at clampPos every frame.
                r.anchoredPosition = new Vector2(clampPos, r.anchoredPosition.y);
            }
        }

    }

    void LerpToButton(float position) {
        RectTransform r = scrollRect.content;
      
        // Each frame moves a fraction Time.deltaTime * speed of the remaining gap, so the motion
        // slows as it nears the target.
        float newX = Mathf.Lerp(r.anchoredPosition.x, position, Time.deltaTime * speed);
        r.anchoredPosition = new Vector2(newX, r.anchoredPosition.y);
    }

    public void SetStage(Stage st, int stageNum) {
        stage = st;

        // A zero alpha on red means the colours were not set, so they are copied once from the
        // labels before the labels get recoloured below.
        if (red.a == 0f) {
            red = unlockAethyr.color;
            green = unlockArgo.color;
        }
        

        totalAethyr = SaveData.CountAllAethyrs();
        totalArgo = SaveData.CountAllArgos();
        stageText.text = string.Empty;
         
        scrollRect = GetComponent<ScrollRectNested>();

        Vector2 buttonSize = levelButtonPrefab.GetComponent<RectTransform>().sizeDelta;
        RectTransform parent = scrollRect.content;

        for (int i = 0; i < parent.childCount; i++) {
            Transform t = parent.GetChild(i);
            Destroy(t.gameObject);
        }

        // A null stage leaves the panel with no buttons and a blank title.
        if (stage == null) {
            return;
        }
        stageText.text = "Stage " + stageNum;

        // Both totals must meet their minimums, and the result locks or unlocks every button of
        // the stage together.
        bool unlocked = (totalAethyr >= stage.minAethyr && totalArgo >= stage.minArgo);
        if (stage.minAethyr == 0) {
            unlockAethyr.text = "Free";
        }
        else {
            unlockAethyr.text = string.Format("{0}/{1}", totalAethyr, stage.minAethyr);
        }
        unlockAethyr.color = (totalAethyr >= stage.minAethyr ? green : red);
        if (stage.minArgo == 0) {
            unlockArgo.text = "Free";
        }
        else {
            unlockArgo.text = string.Format("{0}/{1}", totalArgo, stage.minArgo);
        }
        unlockArgo.color = (totalArgo >= stage.minArgo ? green : red);

        // With buttons 200 wide, padding 20 and 3 levels, the content width is 220 * 3 + 40 = 700.
        parent.sizeDelta = new Vector2((buttonSize.x + padding.x) * (stage.levels.Count) + (padding.x * 2f), (buttonSize.y + padding.y));
       

        for (int i=0; i<stage.levels.Count; i++) {
            Level lvl = stage.levels[i];
            GameObject newbutton = Instantiate(levelButtonPrefab);
            newbutton.transform.SetParent(parent, worldPositionStays: false);
            var r = (RectTransform)newbutton.transform;
            r.anchoredPosition = new Vector2(((buttonSize.x + padding.x) * i + padding.x), 0f);
            LevelSelectButton button = newbutton.GetComponent<LevelSelectButton>();
            button.level = lvl;
            button.stageName = stage.name;
            button.levelNumber = i;
            button.locked = !unlocked;
            // buttonDistance is measured from the second button, so a stage with one level keeps
            // the previous value.
            if (i == 1) {
                buttonDistance = r.anchoredPosition.x - parent.GetChild(0).GetComponent<RectTransform>().anchoredPosition.x;
            }


        }
        distances = new float[stage.levels.Count];        
        
        
        width = ((RectTransform)scrollRect.transform.parent).sizeDelta.x;
        // A parent narrower than one button falls back to a width of 640.
        if (width < buttonSize.x) {
            width = 640f;
        }
        clampPos = (Mathf.Abs(width - buttonDistance) / 2f) - (padding.x / 2f);
        if (stage.name.Equals(SaveData.data.stage)) {
            // For the saved stage, the resting position shifts left one buttonDistance per saved
            // level, so that level's button is centred.
            clampPos = clampPos + (SaveData.data.level * -buttonDistance);
        }
        wasDrag = false;
    }
}
