/*
 * Keeps one scene-wide pool of looping AmbienceSource objects and sends every static track request
 * to it through the Instance set in Awake. A clip is matched to a source by comparing the clip
 * assigned to that source, and the first matching source in list order is the one addressed.
 * Requests only set a source's targetVolume or FadeSpeed, or start and stop it; the fading itself
 * happens in each AmbienceSource every frame. Trigger calls keep a count on each source, so a
 * track shared by overlapping regions is turned down only when the last region is left.
 */
using UnityEngine;
using System.Collections.Generic;

public class AmbiencePlayer : MonoBehaviour 
{
    public static AmbiencePlayer Instance;
    /// <summary>
    /// Global multiplier that every AmbienceSource applies to its target volume each frame, so
    /// changing it rescales all tracks without touching their targets.
    /// </summary>
    public static float MasterVolume = 1.0f;
    
    #region Tracks

    public AudioClip Menu1;
    public AudioClip Menu2;
    public AudioClip Ambience1;
    public AudioClip Ambience2;
    public AudioClip Ambience3;
    public AudioClip Ambience4;
    public AudioClip Dragged;
    public AudioClip Drums1;
    public AudioClip Drums2;
    public AudioClip Victory;
    public AudioClip Defeat;
    public AudioClip Theme;

    #endregion

    /// <summary>
    /// Pool of sources; this class only ever adds to it, so it grows by one source whenever
    /// PlayTrack finds no reusable one.
    /// </summary>
    List<AmbienceSource> sources = new List<AmbienceSource>();

    void Awake()
    {
        // Set before the sources are created, because AddTrack returns null while Instance is
        // unset.
        Instance = this;

        // Create some default sources
        AddTrack();
        // AddTrack marks each new source as redundant, so the first distinct clips reuse these
        // four before any new object is made.
        AddTrack();
        AddTrack();
        AddTrack();
    }

    static bool DoesTrackExist(AudioClip clip)
    {
        if (!Instance)
        {
            return false;
        }

        // Only the clip reference is compared, so a source that has stopped or faded out still
        // counts as holding its clip until it is given another one.
        foreach (AmbienceSource source in Instance.sources)
        {
            if (source.source.clip != null && source.source.clip == clip)
            {
                return true;
            }
        }

        return false;
    }

    static AmbienceSource GetTrackSource(AudioClip clip)
    {
        foreach (AmbienceSource source in Instance.sources)
        {
            if (source.source.clip == clip)
            {
                return source;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first source whose own Update flagged it as redundant (no clip, stopped, or
    /// silent with a silent target); PlayTrack hands these sources a new clip.
    /// </summary>
    static AmbienceSource FindAvaliableSource()
    {
        foreach (AmbienceSource source in Instance.sources)
        {
            if (source.redundant)
            {
                return source;
            }
        }

        return null;
    }

    public static AmbienceSource AddTrack()
    {
        if (!Instance)
        {
            return null;
        }

        GameObject temp = new GameObject();
        temp.name = "Ambience Source";
        temp.AddComponent<AudioSource>();
        temp.AddComponent<AmbienceSource>();

        temp.GetComponent<AmbienceSource>().redundant = true;

        Instance.sources.Add(temp.GetComponent<AmbienceSource>());

        return temp.GetComponent<AmbienceSource>();
    }

    public static void StopAllTracks()
    {
        if (!Instance)
        {
            return;
        }

        foreach (AmbienceSource source in Instance.sources)
        {
            source.source.Stop();
        }
    }

    public static void TurnDownAllTracks()
    {
        if (!Instance)
        {
            return;
        }

        foreach (AmbienceSource source in Instance.sources)
        {
            // Sources still held by a trigger region keep their volume, so only tracks with no
            // active region fade to silence.
            if (source.activatedTriggers <= 0)
            {
                source.targetVolume = 0.0f;
            }
        }
    }

    public static void PlayTrack(AudioClip clip)
    {
        if (DoesTrackExist(clip))
        {
            // A matching source that has stopped is restarted from its start position; one still
            // playing keeps its position and just fades back up.
            if (!GetTrackSource(clip).source.isPlaying)
            {
                GetTrackSource(clip).Restart();
            }
            GetTrackSource(clip).targetVolume = 1.0f;
        }
        else
        {                        
                // Reusing a redundant source replaces whatever clip it held, so a faded-out track
                // loses its slot to the new clip.
                AmbienceSource source = FindAvaliableSource();

                if (source != null)
                {
                    source.source.clip = clip;
                    source.Restart();

                    // No source held this clip before, so this lookup returns the source just
                    // assigned above.
                    GetTrackSource(clip).targetVolume = 1.0f;
                }
                else
                {
                    // No free source, so the pool grows by one new GameObject for this clip.
                    AmbienceSource ambience = AddTrack();

                        if (ambience != null)
                        {
                            ambience.source.clip = clip;
                            ambience.Restart();
                            ambience.targetVolume = 1.0f;
                        }
                }
        }
    }

    public static void TurnDownTrack(AudioClip clip)
    {
        if (DoesTrackExist(clip))
        { 
            GetTrackSource(clip).targetVolume = 0.0f;
        }
    }

    public static void StopTrack(AudioClip clip)
    {
        if (DoesTrackExist(clip))
        {
            GetTrackSource(clip).source.Stop();
        }
    }

    public static void Volume(AudioClip clip, float vol)
    {
        if (DoesTrackExist(clip))
        {
            GetTrackSource(clip).targetVolume = vol;            
        }
    }

    public static void Volume(AudioClip clip, float vol, float fadeSpeed)
    {        
        if (DoesTrackExist(clip))
        {
            GetTrackSource(clip).targetVolume = vol;
            // Unlike the two-argument overload, this also changes how fast the source rises toward
            // its target.
            GetTrackSource(clip).FadeSpeed = fadeSpeed;
        }
    }

    public static void EnterTrigger(AudioClip clip, float volume, float fadeSpeed)
    {        
        PlayTrack(clip);
        // Overrides the full volume that PlayTrack set with the region's own volume and fade
        // speed.
        Volume(clip, volume, fadeSpeed);

        GetTrackSource(clip).activatedTriggers++;
    }

    public static void ExitTrigger(AudioClip clip)
    {
        if (DoesTrackExist(clip))
        {        
            // Example: two overlapping regions give a count of 2; leaving one drops it to 1 and
            // the track keeps playing, and leaving the second drops it to 0 and fades the track
            // out.
            GetTrackSource(clip).activatedTriggers--;

            if (GetTrackSource(clip).activatedTriggers <= 0)
            {
                TurnDownTrack(clip);
            }
        }
    }
}
