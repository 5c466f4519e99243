/*
 * At startup, spawns the block prefab as a child at the local origin with unit scale and sets its
 * particle start size to 0.2.
 */
using UnityEngine;

public class GrinderController : MonoBehaviour {

	public GameObject blockPrefab;
	public GameObject ccPrefab;

	// Use this for initialization
	void Start () {

		GameObject go = Instantiate (blockPrefab);
		go.transform.parent = transform;
		go.transform.localPosition = Vector2.zero;
		go.transform.localScale = Vector3.one;
		
		ParticleSystem ps = go.GetComponent<ParticleSystem> ();
		ParticleSystem.MainModule main = ps.main;
		main.startSize = 0.2f;

	}
}
