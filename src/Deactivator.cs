using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Deactivator : MonoBehaviour
{
    ParticleSystem ps;

    public float timeOut = 0.5f;
    public bool waitForOtis = true;
    void OnEnable()
    {
        ps = GetComponent<ParticleSystem>();
        // The effect is held until the piece's move is well under way, then played and turned off
        // after timeOut real seconds.
        if (waitForOtis)
        {
            ps.Pause();
        }
        StartCoroutine(turnOff());
    }

    IEnumerator turnOff()
    {
        if (waitForOtis)
        {
            // Only wait if Otis exists.
            if (Otis.otis)
            {
                // If you're on the start of the level Otis won't move.
                yield return new WaitUntil(() => Otis.otis.IsAnimating);

                // Since the 3TT effect doesn't actually trigger Otis teleport
                // animation (weird, but whatever), there's basically no way to
                // deterministically wait for it to start. So the fastest we
                // can do is just wait for Otis to be fading. Hopefully the
                // transition will look okay.
                yield return new WaitWhile(() => Otis.otis.IsAnimating && Otis.otis.AnimationNormalTime < 0.75f);
            }

            ps.Play();
        }
        yield return new WaitForSecondsRealtime(timeOut);
        gameObject.SetActive(false);
    }
}
