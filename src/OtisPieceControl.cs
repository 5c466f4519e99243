/*
 * Moves Otis's sprite directly during walk and push animations by reading the Animator's current
 * state in OnAnimatorMove. On each state change the current local position becomes the start. Each
 * frame the sprite is then placed up to one grid unit from that start, along the state's
 * direction, by normalized time. For vertical moves the sorting order is recomputed so its tens
 * digit follows the row being crossed, while the ones digit stays the one taken at Start.
 */
using UnityEngine;

public class OtisPieceControl : MonoBehaviour {

	// Code to work around time crunch lerping when animating otis
	private static int WALK_LEFT = Animator.StringToHash("Base.Left.Walk");
	private static int WALK_RIGHT = Animator.StringToHash("Base.Right.Walk");
	private static int WALK_UP = Animator.StringToHash("Base.Up.Walk");
	private static int WALK_DOWN = Animator.StringToHash("Base.Down.Walk");
	private static int PUSH_LEFT = Animator.StringToHash("Base.Left.Push");
	private static int PUSH_RIGHT = Animator.StringToHash("Base.Right.Push");
	private static int PUSH_UP = Animator.StringToHash("Base.Up.Push");
	private static int PUSH_DOWN = Animator.StringToHash("Base.Down.Push");
	private static int IDLE = Animator.StringToHash("Idle");
	private Vector3 startPos;
	private int lastHash = IDLE;
	private float gridSize = 1;
	
	private int sortOrd;

	void Start() {
		if (BoardController.BOARD) {
			gridSize = BoardController.BOARD.gridSize;
		}
		// Keeps only the ones digit; the tens are rewritten from the row during vertical moves.
		sortOrd = GetComponent<SpriteRenderer>().sortingOrder % 10;
	}
	
	void OnAnimatorMove() {
		AnimatorStateInfo i = GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
		
		// Capturing the start only on a state change keeps the interpolation anchored to where the
		// sprite stood when the move began.
		if (i.shortNameHash != lastHash) {
			startPos = transform.localPosition;
		}
		
		lastHash = i.shortNameHash;
		
		if (lastHash != IDLE) { 
			if (i.fullPathHash == WALK_LEFT || i.fullPathHash == PUSH_LEFT) {
				Vector2 start = startPos;
				Vector2 end = new Vector2(start.x - gridSize, start.y);
				transform.localPosition = Vector2.Lerp(start,end,i.normalizedTime);
			} else if (i.fullPathHash == WALK_DOWN || i.fullPathHash == PUSH_DOWN) {
				Vector2 sPos = startPos;
				sPos.y = sPos.y - gridSize * Mathf.Clamp01(i.normalizedTime);
				transform.localPosition = sPos;
				SpriteRenderer sprite = GetComponent<SpriteRenderer>();
				// Example: Location.y 5 at normalized time 0.25 gives round(5 - 0.75) = 4, so the
				// order is sortOrd + 40; from time 0.75 it is round(4.75) = 5, giving sortOrd +
				// 50.
				sprite.sortingOrder = sortOrd + Mathf.RoundToInt(Otis.otis.Location.y - (1 - Mathf.Clamp01(i.normalizedTime))) * 10;
			} else if (i.fullPathHash == WALK_RIGHT || i.fullPathHash == PUSH_RIGHT) {
				Vector2 sPos = startPos;
				sPos.x = sPos.x + gridSize * Mathf.Clamp01(i.normalizedTime);
				transform.localPosition = sPos;
			} else if (i.fullPathHash == WALK_UP || i.fullPathHash == PUSH_UP) {
				Vector2 sPos = startPos;
				sPos.y = sPos.y + gridSize * Mathf.Clamp01(i.normalizedTime);
				transform.localPosition = sPos;
				SpriteRenderer sprite = GetComponent<SpriteRenderer>();
				sprite.sortingOrder = sortOrd + Mathf.RoundToInt(Otis.otis.Location.y + (1 - Mathf.Clamp01(i.normalizedTime))) * 10;
			}
			
		}
		
		
	}
}
