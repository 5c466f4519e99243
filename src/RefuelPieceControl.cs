/*
 * Plays a three-part refuel sound on the object's AudioSource: the start clip, then a loop while
 * playing stays true, then the end clip once StopPlayingSound clears the flag. PlayReadySound
 * interrupts whatever is playing with a single clip.
 */
using UnityEngine;
using System.Collections;

public class RefuelPieceControl : MonoBehaviour {

	public AudioClip refuelSoundStart;
	public AudioClip refuelSoundLoop;
	public AudioClip refuelSoundEnd;
	public AudioClip refuelSoundReady;

	private bool playing;

	IEnumerator playSound()
	{
		AudioSource src = GetComponent<AudioSource> ();
		src.clip = refuelSoundStart;
		src.loop = false;
		src.Play ();
		yield return null;

		// If stopped during the start clip, the loop clip starts and is replaced by the end clip
		// on the same frame.
		while (src.isPlaying && playing) {
			yield return null;
		}

		src.loop = true;
		src.clip = refuelSoundLoop;
		src.Play ();

		while (playing) {
			yield return null;
		}
		src.Stop ();
		src.clip = refuelSoundEnd;
		src.loop = false;
		src.Play ();
	}

	public void PlayRefuelSound()
	{
		playing = true;
		if (GamePrefs.SoundEnabled ()) {
			StartCoroutine(playSound());
		}
	}

	public void StopPlayingSound()
	{
		playing = false;
	}

	public void PlayReadySound()
	{
		AudioSource src = GetComponent<AudioSource> ();
		if (GamePrefs.SoundEnabled ()) {
			src.Stop ();
			src.clip = refuelSoundReady;
			src.loop = false;
			src.Play ();
		}
	}
}
