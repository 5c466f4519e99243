/*
 * Base asset for board entities, plus the integer grid coordinate type they use. An EntityObject
 * holds a serialized start cell and a prefab. Reading Piece builds one scene object from that
 * prefab, and ReleaseGameObjects, also called on disable, destroys it again. Sound requests go
 * through that object's SoundPlayer if it has one. Subclasses supply the current location, the
 * per-step hooks and whether a cell is lethal. XY is compared by value, and against a Vector2
 * after rounding; Up decreases y and Down increases it.
 */
using UnityEngine;
using System;

public abstract class EntityObject : ScriptableObject {
	public byte x;
	public byte y;
	public GameObject Prefab;

	[NonSerialized]
	private GameObject go;
	
	/// <summary>
	/// Created lazily, so repeated reads return the same object until ReleaseGameObjects clears go.
	/// </summary>
	public GameObject Piece {
		get {
			if (go == null) {
				go = Instantiate<GameObject>(Prefab); 
			}
			return go;
		}
		
	}
	
	public abstract XY Location { get; }
	
	public abstract void AfterTime();
	public abstract void AfterMove();
	public abstract void ResetEntity();
	
	private void OnDisable() {
		ReleaseGameObjects();
	}

	public void PlaySoundClip(string clip, float delay = 0.0f) {
		SoundPlayer player = Piece.GetComponent<SoundPlayer>();
		if (player) {
			player.QueueSound(clip, delay);
		}
	}

	public void PlaySoundClip(float delay = 0.0f) {
		SoundPlayer player = Piece.GetComponent<SoundPlayer>();
		if (player) {
			player.QueueSound(delay);
		}
	}

	public virtual void TriggerAnimation() {
	}

	public virtual void EndAnimation() {
	}
	
	public abstract bool killsOtisAt(XY pos);
		
	protected virtual void ReleaseGameObjects() {
		if (go != null) {
			Destroy(go);
			go = null;
		}
	}

	public virtual void SetInitialState() {
	}
	
}

public struct XY {
	public int x; 
	public int y;
	
	public XY(int x, int y) {
		this.x = x;
		this.y = y; 
	}
	
	
	public static implicit operator Vector2(XY c) {
		return new Vector2(c.x, c.y);
	}
	
	public override bool Equals(object obj) {
		if (obj is XY) {
			XY otherXY = (XY)obj;
			return otherXY.x == x && otherXY.y == y;
		} else if (obj is Vector2) {
			Vector2 otherXY = (Vector2)obj;
			XY theXY = otherXY.ToXY(); 
			return theXY.x == x && theXY.y == y;
		}
		return false;
	}


	
	public override int GetHashCode() {
		return base.GetHashCode();
	}
	
	public override string ToString() {
		return string.Concat(new object[]{
			"XY(",
			x,
			",",
			y,
			")"
		});
	}
	
	public bool IsAdjacentTo(XY other) {
		return other.Equals(Left()) || other.Equals(Right()) || other.Equals(Up()) || other.Equals(Down());
	}
	
	/// <summary>
	/// Includes the diagonals and the cell itself, so (3,3) against (4,2) is true, whereas
	/// IsAdjacentTo accepts only the four orthogonal neighbours.
	/// </summary>
	public bool IsWithinOneBlock(XY pos) {
		return Mathf.Abs(pos.x - x) <= 1 &&
		       Mathf.Abs(pos.y - y) <= 1;
	}
	
	public XY Left() {
		return new XY(x-1, y);
	}
	
	public XY Right() {
		return new XY(x+1, y);
	}
	
	public XY Up() {
		return new XY(x, y-1);
	}
	
	public XY Down() {
		return new XY(x, y+1);
	}
	
}
