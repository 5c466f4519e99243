using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "Level", menuName = "Levels/Level", order = 1)]
public class Level : ScriptableObject {
	public string stageName;
	
	public int startingFuel = 50; 

	public float baseScore;

	public Sprite map;
	public Sprite screenShot; 

	public List<EntityObject> entities = new List<EntityObject>();

	/// <summary>
	/// Resets every entity first. Returns false as soon as one has no piece, so later entities stay
	/// unplaced.
	/// </summary>
	public bool CacheGameObjects() {
		//create game objects
		ReleaseGameObjects();
		// Set before placing pieces. It is null when the list holds no Otis.
		Otis.otis = (Otis)entities.Find(e => e is Otis);
		foreach(EntityObject e in entities) {
			if (e.Piece == null) {
				return false;
			}
			BoardController.BOARD.PlacePiece(e.Piece, e.Location);
			e.SetInitialState();
		}
		return true;
	}

	public void ReleaseGameObjects() {
		foreach(EntityObject e in entities.FindAll(e => e is PushableObject)) {
			e.ResetEntity();
		}
		
		foreach(EntityObject e in entities.FindAll(e => !(e is PushableObject))) {
			// Pit will destroy any so called pushable piece, so be nice and let them deactivate first...
			e.ResetEntity();
		}
	}
	
	
	
}
