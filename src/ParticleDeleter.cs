using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Destroys its object once its particle system has finished, then raises OnDestroy.
/// </summary>
public class ParticleDeleter : MonoBehaviour {
	public UnityEvent OnDestroy = new UnityEvent();

	private ParticleSystem ps;

	void Start() {
		ps = GetComponent<ParticleSystem>();
	}

	void Update() {
		if (!ps.IsAlive()) {
			Destroy(gameObject);
			OnDestroy.Invoke();
		}
	}
}
