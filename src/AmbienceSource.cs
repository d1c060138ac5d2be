/*
 * Moves one looping AudioSource toward targetVolume times the master volume each frame, rising in
 * a straight line at FadeSpeed per second and easing down when falling, and reports through
 * redundant whether the pool may reuse it.
 */
using UnityEngine;

public class AmbienceSource : MonoBehaviour 
{
    public AudioSource source;
    public float startPosition;
    public int activatedTriggers;
    public bool redundant = true;
    public float targetVolume = 1.0f;
    public float FadeSpeed = 0.3f;

    void Awake()
    {
        source = GetComponent<AudioSource>();
        source.time = startPosition;
        source.loop = true;
        source.volume = 0.0f;
    }
	
	void Update () 
    {
        // Keeps a count that ExitTrigger drove below zero from blocking later turn-downs.
        if (activatedTriggers < 0)
        {
            activatedTriggers = 0;
        }        

        float tempVol = targetVolume * AmbiencePlayer.MasterVolume;

        if (tempVol > source.volume)
        {
            // Example: at FadeSpeed 0.3 a silent source reaches a target of 1.0 in about 3.3
            // seconds, clamped so it never overshoots.
            source.volume += Time.deltaTime * FadeSpeed;

            if (source.volume > tempVol)
            {
                source.volume = tempVol;
            }
        }
        else if (tempVol < source.volume)
        {
            // Each frame closes a deltaTime fraction of the gap, so the fall slows as it nears the
            // target.
            source.volume = Mathf.Lerp(source.volume, tempVol, Time.deltaTime);
        }        

        // Mark silent sources as redundant so the manager can reuse them
        if (source.clip == null || (source.volume < 0.01f && tempVol < 0.01f) || !source.isPlaying)
        {
            redundant = true;
        }
        else
        {
            redundant = false;
        }
    }

    public void Restart()
    {
        source.Stop();
        source.Play();
        source.time = startPosition;
        // Cleared at once so the pool won't hand this source out again before its own Update
        // re-evaluates it.
        redundant = false;
    }
}
