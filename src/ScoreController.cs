/*
 * Shows score on child digit animators, with the first child as the ones digit. Update pushes each
 * digit whenever score changes and reverses them when it dropped.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoreController : MonoBehaviour {

	public int score;

	private int old;
	private List<Animator> digits = new List<Animator> ();

	[Range(0.5f, 50)]
	public float speed = 1;

	// Use this for initialization
	void Start () {
		foreach(Transform t in transform)
		{
			digits.Add(t.GetComponent<Animator>());
		}

		old = score;
	}
	
	// Update is called once per frame
	void Update () {

		if (score != old) {

			for(int i = 0; i < digits.Count; i++)
			{
				// Digit i is score divided by 10 to the power i, modulo 10; for example, 4721
				// gives 1, 2, 7, 4 for children 0 to 3.
				int digit = score / (int) Mathf.Pow(10,i) % 10;

				digits[i].SetInteger ("Count", digit);
				digits[i].speed = speed;
				digits[i].SetBool ("Reverse", old > score);
			}
			old = score;

		
		}
	}

	public void Reset()
	{
		score = 0;

		for(int i = 0; i < digits.Count; i++)
		{
			digits[i].SetInteger ("Count", 0);
			digits[i].speed = speed;
			digits[i].SetBool ("Reverse", false);
			digits[i].SetTrigger("Reset");
		}


	}
}
