/*
 * While the animator's On flag is set and its speed is above zero, alternates randomly timed
 * striking and quiet phases. Each striking frame sets Strike to a random 1 to 8, and each quiet
 * phase resets it to 0.
 */
using UnityEngine;

public class ElectricPieceControl : MonoBehaviour {
	float minWait = 0.45f, maxWait = 0.75f;
	float wait, minStrike = 0.25f, maxStrike = 1.1f;
	float nextWait = 0.5f;
	bool striking;
	
	Animator anim;
	
	// Use this for initialization
	void Start () {
		anim = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
		if (anim.GetBool("On") && anim.speed > 0) {
			wait += Time.deltaTime;
			if (striking) {
				int i = Random.Range(1, 9);
				anim.SetInteger("Strike", i);
			}
			if (wait > nextWait) {
				striking = !striking;
				wait = 0;
				if (striking) {
					nextWait = Random.Range(minStrike, maxStrike);
				}
				else {
					anim.SetInteger("Strike", 0);
					nextWait = Random.Range(minWait, maxWait);
				}
			}
		}
	}
}
