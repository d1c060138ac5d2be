using UnityEngine;

/// <summary>
/// Shade state while dead. The player is hidden and non-colliding for the whole stay, and only the
/// local player's machine runs the respawn timer.
/// </summary>
public class DeadShadeState : PlayerSMState<Player>
{
    #region Private fields
    Timer timer = new Timer();
    #endregion

    /// <summary>
    /// Need to hide into a different place or on this place?
    /// </summary>
    /// <param name="player">Target player that needs to go into this state</param>
    public override void Enter(Player player)
    {
        // Both colliders are turned off so a dead shade neither blocks others nor gets pushed.
        // Only rendering is restored in Exit.
        player.collider.enabled = false;
        player.characterController.enabled = false;
        player.SetRendering(false);
        // Remote copies never start the timer, so only the owner calls ShadeRespawn.
        if (player.IsLocalPlayer)
            timer.Start(player.Settings.Shade.DeadTime, () => player.ShadeRespawn());
    }

    /// <summary>
    /// Set the building information that needs to be sent with this state
    /// </summary>
    /// <param name="player">A reference to the player</param>
    /// <returns>The acceleration of the player for the animation. "It needs it because reasons"</returns>
    public override MoveInfo BuildMoveInfo(Player player)
    {
        // The respawn countdown advances here, so it only ticks while BuildMoveInfo keeps being
        // called.
        timer.Update(Time.deltaTime);
        return null;
    }

    /// <summary>
    /// Prepare yourself, we are going to be the real deal, the shade. We are going to wreck people up hardcore.
    /// </summary>
    /// <param name="player">The target player that needs to have the logic of this state executed</param>
    /// <param name="updateWith">The moveinformation that accompanies this state</param>
    public override void ExecuteFixed(Player player, MoveInfo updateWith)
    {

    }

    /// <summary>
    /// Maybe the last call before death.
    /// </summary>
    /// <param name="player">The target player that is exiting this state</param>
    public override void Exit(Player player)
    {
        player.SetRendering(true);
    }
}
