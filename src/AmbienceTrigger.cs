using UnityEngine;

/// <summary>
/// Controls ambience through a simple trigger.  Activation happens when the player enters the region, and
/// transitions to an inactive state when the player leaves. Fading is done automatically by AmbiencePlayer.
/// </summary>
public class AmbienceTrigger : MonoBehaviour
{
    /// <summary>
    /// Audio clip to play when the trigger is activated.
    /// </summary>
    public AudioClip Clip;

    /// <summary>
    /// If true, the audio source turns off again once leaving the trigger area, otherwise,
    /// these ambience pieces are one shots.
    /// </summary>
    public bool onStay = false;

    /// <summary>
    /// Volume to play the clip at, from 0 to 1
    /// </summary>
    public float Volume = 1.0f;

    /// <summary>
    /// How quick the volume is up and down.
    /// </summary>
    public float FadeSpeed = 0.25f;

    void OnTriggerEnter(Collider obj)
    {
        if (obj.tag == "PlayerTrigger")
        {
            // Every entry adds to the clip's trigger count.
            AmbiencePlayer.EnterTrigger(Clip, Volume, FadeSpeed);
        }

    }

    void OnTriggerExit(Collider obj)
    {
        // Without onStay the count is never decremented, so the track stays up and
        // TurnDownAllTracks leaves it alone.
        if (onStay)
        {
            if (obj.tag == "PlayerTrigger")
            {
                AmbiencePlayer.ExitTrigger(Clip);
            }
        }
    }
}
