/*
 * Fills a level-select button from a Level and the save data, then launches that level when
 * clicked. The level, stageName, levelNumber and locked fields are not serialized, so code must
 * set them before Start reads them once. OnClick saves the choice, passes the level to the game
 * manager and loads the play scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectButton : MonoBehaviour {

	[System.NonSerialized, HideInInspector]
	public Level level;
	[System.NonSerialized, HideInInspector]
	public string stageName;
	[System.NonSerialized, HideInInspector]
	public int levelNumber;
	[System.NonSerialized, HideInInspector]
	public bool locked;
	public Text label;
	public GameObject aethyr1;
	public GameObject aethyr2;
	public GameObject aethyr3;
	public Text highScore;
	public GameObject otisCoin;
	public GameObject lockedIcon;
	public GameObject lockedBg;
	public GameObject lights;
	public GameObject scoreSpace;
	public GameObject aethyrSlot;

	// Use this for initialization
	void Start () {
		// A button with no level keeps its prefab defaults.
		if (level) {
			Sprite screenshot = level.screenShot;
			if(!screenshot)
			{
				screenshot = level.map;
				Debug.Log ("Missing screenshot for level: " + level.name);
			}
			GetComponent<Image>().sprite = screenshot;




			bool enableLights = false;
			if(stageName.Equals(SaveData.data.stage) &&
			   levelNumber == SaveData.data.level)
			{
				enableLights = true;
			}
			// Lights mark only the stage and level recorded as the last one chosen.
			lights.SetActive(enableLights);

			LevelData ld = SaveData.data.dataFor(level);
			label.text = level.name;
			aethyr1.SetActive(!locked);
			aethyr2.SetActive(!locked);
			aethyr3.SetActive(!locked);
			if(!locked)
			{
				// Each aethyr shows as collected when the best count is greater than its index, so
				// 2 lights the first two.
				aethyr1.GetComponent<Animator>().SetBool("Collected", ld.maxAethyrs > 0);
				aethyr2.GetComponent<Animator>().SetBool("Collected", ld.maxAethyrs > 1);
				aethyr3.GetComponent<Animator>().SetBool("Collected", ld.maxAethyrs > 2);
			}
			// The score is padded to seven digits; for example, 1234 shows as 0001234.
			highScore.text = string.Format("{0:0000000}", ld.highscore);
			otisCoin.SetActive(ld.wonArgo);
			lockedBg.SetActive(locked);
			lockedIcon.SetActive(locked);

			highScore.gameObject.SetActive(!locked);
			scoreSpace.SetActive(!locked);
			aethyrSlot.SetActive(!locked);
			GetComponent<Button>().interactable = !locked;
		}
	}

	public void SetLevel(Level lvl)
	{
		level = lvl;
	}

	public void OnClick()
	{
		Transform parent = transform.parent;
		// Walks up through the ancestors and plays the click on the nearest SoundPlayer only.
		while (parent != null) {
			SoundPlayer sound = parent.GetComponent<SoundPlayer>();
			if(sound) {
				sound.QueueAndPlayNow("level");
				break;
			}
			parent = parent.transform.parent;
		}

		SaveData.data.stage = stageName;
		SaveData.data.level = levelNumber;
		GameManager.Timecrunch.SetLevel (level);
		Camera.main.GetComponent<SceneController> ().LoadPlayScene ();
	}
}
