/*
 * Plays a character's sound effects through three AudioSources that Start adds: a shared source
 * for one-shot clips, a damage source holding shadeDamage, and a footstep source with lowered
 * pitch and volume. Start must run before any play method, because each of them uses these
 * sources.
 */
using UnityEngine;

public class SoundFXPlayer : MonoBehaviour 
{
    // Handles a myriad of sound clips (footsteps, attack sounds, grab rdope sound effect, etc)
    private AudioSource source;
    private AudioSource footsteps;
    private AudioSource damage;

    /// <summary>
    /// Applied at play time for one-shots but only once in Start for footsteps, so later changes do
    /// not reach the footstep source.
    /// </summary>
    public static float MasterVolume = 1.0f;

    #region Audio Clips

    public AudioClip click;
    public AudioClip footstep;
    public AudioClip ping;
    public AudioClip attack;
    public AudioClip grab;
    public AudioClip transformation;
    public AudioClip dragged;
    public AudioClip pickUp;
    public AudioClip building;
    public AudioClip buildingComplete;
    public AudioClip shadeDamage;
    public AudioClip shadeDeath;
    public AudioClip shadeBreathe1;
    public AudioClip shadeBreathe2;
    public AudioClip shadeBreathe3;

    #endregion

    void Start()
    {
        // Setup sources.. basically
        source = gameObject.AddComponent<AudioSource>();
        source.playOnAwake = false;

        // Special for shades, since they have an additional attack indicator
        damage = gameObject.AddComponent<AudioSource>();
        damage.playOnAwake = false;
        damage.clip = shadeDamage;

        // And footstep sound, because it has to be screwed with
        footsteps = gameObject.AddComponent<AudioSource>();
        footsteps.playOnAwake = false;
        footsteps.clip = footstep;
        footsteps.pitch = 0.91f;
        // Example: with MasterVolume at 1, footsteps play at volume 0.2 and pitch 0.91.
        footsteps.volume = 0.2f * MasterVolume;
    }

    public void TakingDamage()
    {
        if (!damage.isPlaying)
        {
            damage.Play();
        }
    }

    public void StoppedTakingDamage()
    {
        if (damage.isPlaying)
        {
            // Paused rather than stopped, so the next TakingDamage resumes the clip where it left
            // off.
            damage.Pause();
        }
    }

    public bool PlayFootsteps()
    {
        if (!footsteps.isPlaying)
        {
            footsteps.Play();
            // Returns true only when this call started the footsteps, and false if they were
            // already playing.
            return true;
        }

        return false;
    }

    public void StopFootsteps()
    {
        footsteps.Stop();
    }

    public void Play(AudioClip clip)
    {
        source.volume = MasterVolume;
        source.PlayOneShot(clip);
    }

    public void Play(AudioClip clip, float vol)
    {
        // The shared source's volume is set before each one-shot; Play(pickUp, 0.3f) with a master
        // volume of 0.5 plays at 0.15.
        source.volume = vol * MasterVolume;
        source.PlayOneShot(clip);
    }
}
