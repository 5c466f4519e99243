/*
 * Turns a draggable dial into a clock reading. While the mouse is held over the circle collider,
 * the pointer's angle around the arrow sets the Animator's Rate. Each frame, the change in the
 * arrow's rotation is added to clock, which is clamped to 0..99.
 */
using UnityEngine;

public class ArrowController : MonoBehaviour {

	static int ROTATE = Animator.StringToHash("Rotate");

	private bool rotating;
	[Range(0,99)]
	public float clock;
	[Range(0,5)]
	public float multiplier = 5;

	private float value;
	private CircleCollider2D circle;
	private Animator anim;


	// Use this for initialization
	void Start () {
		circle = GetComponent<CircleCollider2D> ();
		anim = GetComponent<Animator> ();
		anim.SetFloat ("Rate", 0);
	}
	
	// Update is called once per frame
	void Update () {
		Vector2 pos = Camera.main.ScreenToWorldPoint (Input.mousePosition);

		float old = value;
		value = transform.rotation.eulerAngles.z;
		// The change is old angle minus new angle, divided by 40, so turning clockwise raises
		// clock and one full turn adds 9 units.
		clock += Mathf.DeltaAngle (value, old)/40f;
		clock = Mathf.Clamp (clock, 0, 99);

		Vector2 pos2 = transform.InverseTransformPoint (pos);



		bool rot = Input.GetButton ("Fire1") && circle.OverlapPoint (pos);
		if (rotating != rot) {
			rotating = rot;
			if (!rotating) {
				// On release the arrow snaps to the nearest 9-degree step; for example, 50 becomes
				// 54.
				float snapSize = 360f / 40;
				float angle = Mathf.Round (value/snapSize) * snapSize;
				transform.rotation = Quaternion.Euler (0, 0, angle);
				anim.Play (ROTATE, 0, angle/360f);
				anim.SetFloat ("Rate", 0);
				value = angle;
			}
		}

		if (rot) {
			float angle = Mathf.Atan2 (pos2.y, pos2.x) * Mathf.Rad2Deg;
			angle = ((angle < 0 ? 360 + angle : angle) + 270) % 360;
			if(angle > 180) {
				angle -= 360;
			}
			// Pointing straight up from the arrow gives 0. Speed is the signed square of the
			// offset, so 90 degrees with multiplier 5 gives 6.25.
			float speed = Mathf.Abs(multiplier * angle/180) * multiplier * angle/180;
			anim.SetFloat ("Rate", speed);
		}
	}
}
