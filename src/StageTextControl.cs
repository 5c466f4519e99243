/*
 * Cycles a TextMesh every five seconds through three lines: the current stage and level,
 * "Timecrunch", and the level's name. The first and last lines are rebuilt only when
 * GameManager.Timecrunch.level changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StageTextControl : MonoBehaviour {

    
    TextMesh mesh;
    Level lvl;

    string[] texts = new string[3];
    int n = 0;

   

    void Start () {
        mesh = GetComponent<TextMesh>();
        mesh.GetComponent<MeshRenderer>().sortingLayerName = "Foreground";
        mesh.GetComponent<MeshRenderer>().sortingOrder = 10;
        texts[0] = string.Empty;
        texts[1] = "Timecrunch";
        texts[2] = string.Empty;

        StartCoroutine(flipText());
    }

    IEnumerator flipText() {
        while (true) {
            if (lvl != GameManager.Timecrunch.level) {
                // The saved level is zero-based, hence the + 1; Substring(5) needs a stage string
                // of at least five characters.
                texts[0] = "Stage " + SaveData.data.stage.Substring(5) + " Level " + (SaveData.data.level + 1);
                texts[2] = GameManager.Timecrunch.level.name;

                lvl = GameManager.Timecrunch.level;
            }

            mesh.text = texts[n];

            // n wraps 0, 1, 2, 0, and so on.
            n = (n + 1) % 3;

            yield return new WaitForSeconds(5f);
        }

    }

  
}
