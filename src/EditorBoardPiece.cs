/*
 * Links a placed board object to its entity data and its editor piece definition.
 */
using UnityEngine;

public class EditorBoardPiece : MonoBehaviour {

	public EntityObject entityObject;
	public EditorPiece editorPiece;
	public EditorBoardPiece() {
	}
}
