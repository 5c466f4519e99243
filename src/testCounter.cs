/*
 * Drives an Animator from the keyboard: the down key toggles its "Reverse" bool, the horizontal
 * axis adjusts playback speed, and holding space cycles its "Count" integer through 0 to 9.
 */
using UnityEngine;

public class testCounter : MonoBehaviour {	

	Animator anim;
	float t;
	bool reverse = false;
	int count;

	// Use this for initialization
	void Start () {
		anim = GetComponent<Animator> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown ("down")) {
			reverse = !reverse;
			anim.SetBool("Reverse",reverse);
		}
		anim.speed += Input.GetAxis ("Horizontal");
		if (Input.GetKey ("space")) {
			t += Time.deltaTime * 100;
			// t grows by 100 per second, so Count wraps about ten times a second; for example, t =
			// 123.6 rounds to 124, giving 4.
			count = Mathf.RoundToInt(t) % 10;
			anim.SetInteger ("Count", count);
		}

	}
}
