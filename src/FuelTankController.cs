/*
 * Shows a fuel level from 0 to 99 on a tank. SetFuel moves the handle, resizes the gauge, scales
 * the particles and tints the counters when fuel is low. Update then animates the two digit
 * counters toward the new value. Set jumps straight to a value, and Start must run first to
 * capture the handle's end positions and the gauge height.
 */
using UnityEngine;

public class FuelTankController : MonoBehaviour {

	public GameObject handle;
	public GameObject guage;
	public GameObject handleBottom;
	public Color warnColor = Color.yellow;
	public Animator counter1;
	public Animator counter10;
	public ParticleSystem ps;

	private float guage_height = 1.0f;
	private Vector2 handle_position_top;
	private Vector2 handle_position_bottom;
	private SpriteRenderer sr;

	private int current;
	private int old;

	void Start () {
		handle_position_top = handle.transform.localPosition;
		handle_position_bottom = handleBottom.transform.localPosition;
		handleBottom.GetComponent<SpriteRenderer> ().enabled = false;

		// The 0.25 base is left out of the usable height and added back by SetFuel, so the gauge
		// sprite never gets shorter than 0.25.
		guage_height = guage.GetComponent<SpriteRenderer> ().size.y - 0.25f;
		sr = guage.GetComponent<SpriteRenderer> ();

		old = current = 99;
		counter1.speed = 2;
		counter10.speed = 2;
	}

	public void SetFuel(int fuel)
	{
		current = Mathf.Clamp (fuel, 0, 99);

		// Fraction full. For example, fuel 33 gives p 0.333, so the handle drops two thirds of the
		// way to the bottom marker and the gauge keeps a third of its height.
		float p = current/99f;
		float p2 = Mathf.Clamp(1 - p, 0, 1);

		//handle
		float len = handle_position_top.y - handle_position_bottom.y;
		handle.transform.localPosition = handle_position_top - new Vector2 (0, len * p2);

		//guage
		float h = guage_height * p;
		sr.size = new Vector2 (sr.size.x, h + 0.25f);
		
		//particles
		ParticleSystem.MinMaxCurve lowVolEmission;
		lowVolEmission = new ParticleSystem.MinMaxCurve();
		lowVolEmission.constant = current/99f;
		ParticleSystem.LimitVelocityOverLifetimeModule lifetime = ps.limitVelocityOverLifetime;
		ParticleSystem.MainModule main = ps.main;
		// The particle speed limit equals the fill fraction, and lifetime runs from 3 seconds when
		// empty to 6 seconds when full.
		main.startLifetime = lowVolEmission.constant * 3.0f + 3.0f;
		lifetime.limit = lowVolEmission;

		//color
		if(current > 5)
		{
			counter1.gameObject.GetComponent<SpriteRenderer>().color = Color.white;
			counter10.gameObject.GetComponent<SpriteRenderer>().color = Color.white;
		}
		else
		{
			counter1.gameObject.GetComponent<SpriteRenderer>().color = warnColor;
			counter10.gameObject.GetComponent<SpriteRenderer>().color = warnColor;
		}
	}

	void Update () {
		// Only Update drives the digit animators, so the counters follow SetFuel one frame later.
		// Reverse runs them backward when fuel dropped.
		if (current != old) {

			counter1.speed = 2;
			counter10.speed = 2;

			int digit = current % 10;
			counter1.SetInteger ("Count", digit);
			counter1.SetBool ("Reverse", old > current);

			digit = (current / 10) % 10;
			counter10.SetInteger ("Count", digit);
			counter10.SetBool ("Reverse", old > current);

			old = current;
		}
	}
	
	public void Set(int fuel)
	{
		// Making old equal current stops Update from animating again. Reverse is chosen by whether
		// the value is in the upper half.
		old =current = Mathf.Clamp (fuel, 0, 99);

		counter1.SetInteger ("Count", current % 10);
		counter1.SetBool ("Reverse", current >= 50);
		counter1.SetTrigger ("Reset");
		
		counter10.SetInteger ("Count", (current / 10) % 10);
		counter10.SetBool ("Reverse", current >= 50);
		counter10.SetTrigger ("Reset");

		SetFuel (current);
	}
}
