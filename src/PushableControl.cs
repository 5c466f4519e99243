/*
 * Animates a pushed piece between two board cells in a coroutine that runs while Otis is
 * animating. It interpolates by Otis's normalized animation time divided by finishTime, then snaps
 * to the end cell. The sorting orders of the piece, its child sprites and its particles keep their
 * ones digit and take the destination row times ten as tens.
 */
using UnityEngine;
using System.Collections;


public class PushableControl : MonoBehaviour {
	
	[Range(0.5f, 1.0f)]
	private float finishTime = 1.0f;
	public GameObject mergePrefab;

	IEnumerator move(XY from, XY to) {
	
		BoxCollider2D box = GetComponent<BoxCollider2D>();
		Vector2 offset = Vector2.zero;
		if (box) {
			offset = box.offset;
		}
		
		// Subtracting the collider offset places the collider, not the transform origin, on the
		// target cell.
		Vector2 start = BoardController.BOARD.LogicalToGamePosition(from) - offset;
		Vector2 end = BoardController.BOARD.LogicalToGamePosition(to) - offset;
		
		if (from.y != to.y) {
			int z = to.y * 10;
			updateZIndex(z); 	
		}
		while(Otis.otis.IsAnimating) {
			float fin = Mathf.Clamp(Otis.otis.AnimationNormalTime / finishTime, 0 , 1);
			transform.localPosition = Vector2.Lerp(start, end, fin);
			yield return null;
		}
		updateZIndex(to.y * 10);
		transform.localPosition = end;
	}
	
	private void updateZIndex(int z) {
		foreach(SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>()) {
			// For example, order 43 moving to row 7 becomes 3 + 70 = 73.
			sr.sortingOrder = (sr.sortingOrder % 10) + z; 	
		}
		foreach(ParticleSystemRenderer sr in GetComponentsInChildren<ParticleSystemRenderer>()) {
			sr.sortingOrder = (sr.sortingOrder % 10) + z; 	
		}
		SpriteRenderer self = GetComponent<SpriteRenderer>();
		self.sortingOrder = (self.sortingOrder % 10) + z; 		
	}
	
	public void BeginMoving(XY from, XY to) {
		StartCoroutine(move(from, to));
	}
		
}
