/*
 * An editor-menu asset that bundles an entity object, a prefab, sprite and prefab lists created
 * empty with capacity four, and a preview texture.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "EditorPiece", menuName = "Levels/Editor Piece", order = 2)]
public class EditorPiece : ScriptableObject {
	public EntityObject entityObject;
	public GameObject Prefab;
	public List<Sprite> directionSprites = new List<Sprite>(4);
	public List<GameObject> prefabs = new List<GameObject>(4);
	public Texture2D preview;
}
