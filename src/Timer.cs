/*
 * Counts a duration down by the deltas passed to Update and fires its optional action once, on the
 * update that takes it to zero or below. Stop cancels without firing.
 */
using System;

/// <summary>
/// Counts down seconds and calls an action once when it runs out.
/// </summary>
public class Timer
{
    private float remaining;
    private Action onDone;

    public bool IsActive { get; private set; }

    public void Start(float seconds)
    {
        Start(seconds, null);
    }

    public void Start(float seconds, Action action)
    {
        remaining = seconds;
        onDone = action;
        IsActive = true;
    }

    public void Update(float deltaTime)
    {
        if (!IsActive)
        {
            return;
        }
        // Example: Start(1) and then updates of 0.4 leave 0.6, then 0.2, then -0.2, which fires on
        // the third update.
        remaining -= deltaTime;
        if (remaining <= 0)
        {
            // Cleared before the action runs, so an action that calls Start again stays armed.
            IsActive = false;
            if (onDone != null)
            {
                onDone();
            }
        }
    }

    public void Stop()
    {
        IsActive = false;
    }
}
