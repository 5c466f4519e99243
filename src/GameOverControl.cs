/*
 * Picks a death animation prefab from the game manager's state and waits until the monitor
 * animator reaches its loop state or OnLoadDeathAnimation is called. It then instantiates the
 * prefab under the container, or under this object, at the configured sibling index. Some deaths
 * are replayed by hand with their sound restarted on each pass. Quit and Retry resume music before
 * leaving for the menu or restarting the board.
 */
using UnityEngine;
using System.Collections;

public class GameOverControl : MonoBehaviour {

	public GameObject collisionMovie;
	public GameObject paradoxMovie;
	public GameObject shockMovie;
	public GameObject shredMovie;
	public GameObject steamMovie;
	public GameObject fallMovie;
	public GameObject outoftimeMovie;
	public GameObject outoffuelMovie;

	public GameObject parentContainer;

	public Animator monitorAnim;

	public int siblingIndex;

	private GameObject prefab;

	static int MONITOR_LOOP = Animator.StringToHash("monitor-loop");

	private bool manualLoop;
	private bool startLooping;

	// Use this for initialization
	void Start () {
	
		GameManager gm = GameManager.Timecrunch;
		if (!gm)
			return;
		switch (gm.state) {
		case GameState.DIED_TRAP_SHOCK:
			prefab = shockMovie;
			manualLoop = true;
			break;
		case GameState.DIED_TRAP_GRIND:
			prefab = shredMovie;
			manualLoop = true;
			break;
		case GameState.DIED_TRAP_STEAM:
			prefab = steamMovie;
			manualLoop = true;
			break;
		case GameState.DIED_COLLISION:
			prefab = collisionMovie;
			break;
		case GameState.DIED_MERGE:
			prefab = paradoxMovie;
			break;
		case GameState.DIED_END_OF_TIME:
			prefab = outoftimeMovie;
			break;
		case GameState.DIED_OUT_OF_FUEL:
			prefab = outoffuelMovie;
			manualLoop = true;
			break;
		case GameState.DIED_TRAP_PIT:
			prefab = fallMovie;
			manualLoop = true;
			break;
		// Any state not listed falls back to the shredder animation without manual looping.
		default:
			prefab = shredMovie;
			break;
		}

		// A prefab slot left empty in the inspector ends setup silently.
		if (!prefab)
			return;
		StartCoroutine (begin ());
	}
	
	public void OnLoadDeathAnimation()
	{
		startLooping = true;
	}

	IEnumerator begin()
	{
		// Polls once per frame until either the animation event flag is set or the monitor
		// animator is in its monitor-loop state.
		while (true) {
			AnimatorStateInfo st = monitorAnim.GetCurrentAnimatorStateInfo(0);
			if(startLooping || st.shortNameHash == MONITOR_LOOP)
				break;
			yield return null;
		}

		//begin segment
		GameObject deathAnim = Instantiate (prefab);
		if (parentContainer) {
			deathAnim.transform.SetParent(parentContainer.transform, false);
		} else {
			deathAnim.transform.SetParent (transform, false);
		}
		deathAnim.transform.SetSiblingIndex (siblingIndex);

		//make it loop
		if (manualLoop) {
			Animator anim = deathAnim.GetComponent<Animator>();
			while(true)
			{
				bool restart = false;
				// restart is set only if at least one frame passed with the clip below its end. A
				// frame on which the clip still reads as finished therefore does not trigger a
				// second replay. A real restart jumps back to time 0 and replays the attached
				// sound.
				while(anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.9999)
				{
					restart = true;
					yield return null;
				}
				if(restart)
				{
					anim.Play(anim.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, 0);
					AudioSource snd = deathAnim.GetComponent<AudioSource>();
					if(snd)
						snd.Play();
				}
				yield return null;
			}
		}

	}

	public void Quit()
	{
		StopCoroutine ("begin");
		GameManager.Timecrunch.resumeMusicVolume ();
		Camera.main.GetComponent<SceneController> ().LoadMainMenuScene ();
	}
	
	public void Retry()
	{
		StopCoroutine ("begin");
		GameManager.Timecrunch.resumeMusicVolume ();
		if (BoardController.BOARD) {
			BoardController.BOARD.OnRestart();
		}
	}

}
