/*
 * Runs the main-menu animation loop and its button panel. While loop is true, a click shows the
 * panel, which hides again after timeout seconds without the mouse held down. Choosing Levels,
 * Options or About clears loop, records the target scene and loads it after one frame. Play
 * instead triggers the exit animation, which is finished by OnLoopEnd and OnLoadScene, while
 * Update speeds up the animator until the MM-Exit state starts.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MMLoopControl : MonoBehaviour {

	static int MM_EXIT_LOOP = Animator.StringToHash("MM-Exit");

	public float offset = 0.25f;
	private float time;
	public float timeout = 5;

	public GameObject buttonPanel;
	private SceneController sc;

	bool loop = true;
	/// <summary>
	/// The scene to load, -1 until a menu button sets it from SceneController.SCENES.
	/// </summary>
	int scene = -1;
	bool menuPop = false;

	private Animator anim;
	private Animator buttonAnim;

	private SoundPlayer sounds;
	
	// Use this for initialization
	void Start () {
		if (buttonPanel && buttonPanel.GetComponent<Animator>()) {
			buttonAnim = buttonPanel.GetComponent<Animator>();
		}
		anim = GetComponent<Animator> ();
		loop = true;
		scene = -1;
		menuPop = false;
		anim.speed = 1;
		sc = Camera.main.GetComponent<SceneController> ();
	}

	void Update()
	{
		if (loop) {
			if (buttonAnim) {
				if (Input.GetMouseButtonDown (0)) {
						
					// The slide sound plays only when the panel was hidden, so repeated clicks
					// stay silent.
					if (!buttonAnim.GetBool("Visible")) {
						GetComponent<SoundPlayer>().QueueSound("slide", 0.45f);
						SoundPlayer.PlayQueue();
					}
					buttonAnim.SetBool ("Visible", true);
					menuPop = true;
					time = 0;
				} else if (menuPop) {
					// Holding the button keeps resetting the idle timer, so the panel stays up
					// while it is pressed.
					if (Input.GetMouseButton (0)) {
						time = 0;
					}
					if (time > timeout) {
						buttonAnim.SetBool ("Visible", false);
						menuPop = false;
					}
					time += Time.deltaTime;
				}
			}
			
		} else  {
			// The speed rises by 2 per second until it reaches 3, then drops back to 1 once the
			// exit state plays.
			if(anim.GetCurrentAnimatorStateInfo(0).shortNameHash == MM_EXIT_LOOP)
			{
				anim.speed = 1;
			}else if(anim.speed < 3) {
				anim.speed += Time.deltaTime*2; 
			}
		}
	}

	public void OnLoopEnd()
	{
		// With a panel animator the child sprites are hidden; without one the animation freezes.
		// In both cases the chosen scene is then loaded.
		if (buttonAnim) {

			//hide sprites
			foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>()) {
				sr.enabled = false;
			}


		} else {
			anim.speed = 0;
		}
		StartCoroutine (runMenuClick ());
	}

	public void OnLoadScene()
	{
		StartCoroutine (sc.load (scene));
	}

	public void OnPlay() {
		// Ignores further presses once a choice has been made.
		if (!loop) return;

		GetComponent<SoundPlayer>().QueueAndPlayNow("button");
		loop = false;

		//fade
		if (buttonAnim) {
			buttonAnim.SetBool("Visible", false);
			Image img = GameObject.Find("logo").GetComponent<Image>();
			StartCoroutine(FadeOut(img));
			img = GameObject.Find("logo_dropshadow").GetComponent<Image>();
			StartCoroutine(FadeOut(img));
		} else {
			// Without a panel animator, the play button's component is disabled, while every other
			// button is only made non-interactable.
			foreach(Button b in buttonPanel.GetComponentsInChildren<Button>())
			{
				if(b.name == "PlayButton")
				{
					b.enabled = false;
				}else{
					b.interactable = false;
				}
			}
		}


		anim.SetTrigger ("Play");
		scene = (int)SceneController.SCENES.GAME_SCENE;
	}

	
	public void OnLevel() {
		GetComponent<SoundPlayer>().QueueAndPlayNow("button");
		loop = false;
		scene = (int)SceneController.SCENES.LEVELS_SCENE;
		StartCoroutine (runMenuClick ());
	}

	public void OnOptions() {
		GetComponent<SoundPlayer>().QueueAndPlayNow("button");
		loop = false;
		scene = (int)SceneController.SCENES.OPTIONS_SCENE;
		StartCoroutine (runMenuClick ());
	}

	public void OnAbout() {
		GetComponent<SoundPlayer>().QueueAndPlayNow("button");
		loop = false;
		scene = (int)SceneController.SCENES.ABOUT_SCENE;
		StartCoroutine (runMenuClick ());
	}

	IEnumerator runMenuClick()
	{
		yield return null;
		yield return sc.load (scene);
	}

	IEnumerator FadeOut(Image img)
	{
		Color fromColor = img.color;
		Color toColor = new Color (fromColor.r, fromColor.g, fromColor.b, 0);
		float fadeTime = 0f;
		// Fades alpha to zero over 0.5 seconds. Percent can pass 1 on the last frame, and
		// Color.Lerp clamps it.
		while (fadeTime < 0.5f) {
			fadeTime += Time.deltaTime;
			float percent = fadeTime / 0.5f;
			Color color = Color.Lerp(fromColor, toColor, percent);
			img.color = color;
			yield return null;
		}
	}
}
