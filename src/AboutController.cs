/*
 * Runs an about/help panel: one toggle swaps between two scroll views, a second toggle reads and
 * writes the startup-help preference, and closing either returns to the main menu or removes the
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class AboutController : MonoBehaviour {

	public GameObject helpScroll;
	public GameObject pieceScroll;
	public Toggle showHelpStart;

	// Use this for initialization
	void Start () {
		if (showHelpStart)
		{
			showHelpStart.isOn = GamePrefs.showHelp ();
		}
	}

	public void GotoVelvavo()
	{
		Application.OpenURL ("http://www.studio.example");
	}

	public void OnToggleHelp(bool on)
	{
		helpScroll.SetActive (on);
		pieceScroll.SetActive (!on);
	}

	public void OnToggleStartupHelp(bool on)
	{
		GamePrefs.showHelp (on);
	}

	public void OnClose()
	{
		gameObject.SetActive(false);
		// Inside a scene whose name contains "about", the main menu is loaded; in any other scene
		// the panel is destroyed.
		if (SceneManager.GetActiveScene ().name.ToLower ().Contains ("about"))
		{
			Camera.main.GetComponent<SceneController> ().LoadMainMenuScene ();
		}else{
			Destroy(gameObject);
		}
	}
}
