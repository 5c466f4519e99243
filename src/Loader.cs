/*
 * Instantiates the game manager prefab on Awake unless GameManager.Timecrunch already exists.
 */
using UnityEngine;

public class Loader : MonoBehaviour {
	public GameObject gameManager;

	void Awake() {
		if (GameManager.Timecrunch == null) {
			Instantiate(gameManager);
		}
	}
}
