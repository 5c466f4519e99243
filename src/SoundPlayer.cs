/*
 * Plays named sound effects through one static queue shared by every SoundPlayer. Queued entries
 * are keyed by clip name, so queuing the same clip twice before PlayQueue keeps only the later
 * delay and player. PlayQueue plays each entry only if sound is enabled, then empties the queue
 * either way. Each play stops the player's AudioSource, waits out any delay, and plays the clip
 * once at the saved volume when that volume is above 0.05.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

[System.Serializable]
public class SoundEntry
{
    public string name;
    public AudioClip clip;
}

class SoundWithSource
{
    public SoundPlayer player;
    public AudioClip clip;
    public float delay;
}

public class SoundPlayer : MonoBehaviour
{
    public List<SoundEntry> sounds = new List<SoundEntry>();

    public static void ResetQueue()
    {
        soundQueue.Clear();
    }

    public static void PlayQueue()
    {
        if (GamePrefs.SoundEnabled())
        {
            foreach (SoundWithSource wav in soundQueue.Values)
            {
                wav.player.PlaySound(wav.clip, wav.delay);
            }
        }

        soundQueue.Clear();
    }

    static Dictionary<string, SoundWithSource> soundQueue = new Dictionary<string, SoundWithSource>();

    public void QueueSound(float delay = 0.0f)
    {
        AudioSource source = GetComponent<AudioSource>();
        if(source && source.clip)
        {
            SoundWithSource snd = new SoundWithSource();
            snd.clip = source.clip;
            snd.delay = delay;
            snd.player = this;
            soundQueue[source.clip.name] = snd;
        }
    }

    public void QueueAndPlayNow(string sound)
    {
        QueueSound(sound, 0.0f);
        PlayQueue();
    }

    public void QueueSound(string sound, float delay)
    {
        foreach (SoundEntry s in sounds)
        {
            // The first entry with a matching name is queued; an unknown name queues nothing.
            if (sound == s.name)
            {
                SoundWithSource snd = new SoundWithSource();
                snd.clip = s.clip;
                snd.delay = delay;
                snd.player = this;
                soundQueue[s.clip.name] = snd;
                break;
            }
        }
    }

    void PlaySound(AudioClip clip, float delay)
    {
        StartCoroutine(play(clip, delay));
    }

    IEnumerator play(AudioClip clip, float delay)
    {
        if(delay > 0.0f)
        {
            // Delays shrink in FAST mode, e.g. 1 second becomes 0.6.
            if (GamePrefs.mode() == GameMode.FAST)
                delay *= 0.6f;

            // WaitForSeconds uses scaled time, so it does not elapse while Time.timeScale is zero.
            yield return new WaitForSeconds(delay);
        }
        AudioSource source = GetComponent<AudioSource>();
        if(source)
        {
            source.Stop();
            float vol = GamePrefs.SoundVolume();
            if(vol > 0.05f)
                source.PlayOneShot(clip, vol);
        }
    }
}
