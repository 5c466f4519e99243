/*
 * Moves a grid character in code during its walk and push animations. When the animator enters a
 * new state, the current position is saved. Each animation move step then places the character up
 * to one grid cell away in that state's direction, in proportion to normalized time. Update feeds
 * fresh random values to the material every frame, and OnEnable restores the color captured in
 * Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class OldisController : MonoBehaviour {

	Color matColor = Color.white;

	static int WALK_LEFT = Animator.StringToHash("Base.Left.Walk");
	static int WALK_RIGHT = Animator.StringToHash("Base.Right.Walk");
	static int WALK_UP = Animator.StringToHash("Base.Up.Walk");
	static int WALK_DOWN = Animator.StringToHash("Base.Down.Walk");

	static int PUSH_LEFT = Animator.StringToHash("Base.Left.Push");
	static int PUSH_RIGHT = Animator.StringToHash("Base.Right.Push");
	static int PUSH_UP = Animator.StringToHash("Base.Up.Push");
	static int PUSH_DOWN = Animator.StringToHash("Base.Down.Push");

	static int IDLE = Animator.StringToHash("Idle");

	private Vector3 startPos;
	private int lastHash = IDLE;
	private float gridSize = 1;
	private Material mat;
	private List<float> seed = new List<float>{1,1,1,1};

	// Use this for initialization
	void Start () {
		// Grid size comes from the board when one exists; otherwise it is one unit.
		if (BoardController.BOARD) {
			gridSize = BoardController.BOARD.gridSize;
		}
		mat = GetComponent<SpriteRenderer>().material;
		matColor = mat.color;
	}

	void Update()
	{
		// Only the first two of the four seed slots change; the last two stay at 1.
		seed [0] = Random.Range (0f, 1f);
		seed [1] = Random.Range (0f, 1f);
		mat.SetFloatArray ("RandomSeed", seed);

	}

	void OnEnable()         {
		if (mat) {
			mat.color = matColor;

		}
	}
	
	void OnAnimatorMove()
	{
		AnimatorStateInfo st = GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
		// A new short name hash marks a new clip, so startPos is the position at the moment the
		// current clip began.
		if (st.shortNameHash != lastHash) {
			startPos = transform.localPosition;
		}
		lastHash = st.shortNameHash;

		if (lastHash != IDLE) {
				if (st.fullPathHash == WALK_LEFT || st.fullPathHash == PUSH_LEFT) {
					Vector2 start = startPos;
					Vector2 end = new Vector2(start.x - gridSize, start.y);
					// Vector2.Lerp clamps time to 0..1, matching the Clamp01 used for the other
					// directions. For example, gridSize 1 at time 0.5 places the character half a
					// cell to the left.
					transform.localPosition = Vector2.Lerp (start, end, st.normalizedTime);
				} else if (st.fullPathHash == WALK_DOWN || st.fullPathHash == PUSH_DOWN) {
					Vector2 start = startPos;
					start.y -= gridSize*Mathf.Clamp01(st.normalizedTime);
					transform.localPosition = start;
				} else if (st.fullPathHash == WALK_RIGHT || st.fullPathHash == PUSH_RIGHT) {
					Vector2 start = startPos;
					start.x += gridSize*Mathf.Clamp01(st.normalizedTime);
					transform.localPosition = start;
				} else if (st.fullPathHash == WALK_UP || st.fullPathHash == PUSH_UP) {
					Vector2 start = startPos;
					start.y += gridSize*Mathf.Clamp01(st.normalizedTime);
					transform.localPosition = start;
				}
		}
	}
}
