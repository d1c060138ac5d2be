using UnityEngine;

/// <summary>
/// Global grab-attempt state. A grab opens the pickup box for GrabbingTimeLimit seconds, and only
/// the local player can start one.
/// </summary>
public class NotGrabbingState : PlayerSMState<Player>
{
    #region Private Fields
    private bool grabbing = false;
    private float elapsedGrabbingTime;
    private PickUpBox hitbox;
    #endregion

    #region Methods

    /// <summary>
    /// Not grabbing!
    /// </summary>
    /// <param name="player">The player that is entering this state.</param>
    public override void Enter(Player player)
    {
        grabbing = false;
        elapsedGrabbingTime = 0;
    }

    /// <summary>
    /// No information to send.
    /// </summary>
    /// <param name="Player">A refence to the player</param>
    /// <returns>The acceleration of the player. "It's the reason that the player is here"</returns>
    public override MoveInfo BuildMoveInfo(Player Player)
    {
        return new MoveInfo();
    }

    /// <summary>
    /// Check if you started grabbing
    /// </summary>
    /// <param name="player">The player that needs to be processed.</param>
    public override void ExecuteFixed(Player player, MoveInfo info)
    {
        // Increment remaining grabbing time.
		if(grabbing)
		{
			// The limit is checked before the increment, so the box closes on the first call at or
			// past the limit. With the defaults that is about 2.4 s.
			if(elapsedGrabbingTime >= player.Settings.GrabbingTimeLimit)
			{
				grabbing = false;
				elapsedGrabbingTime = 0;
                hitbox.gameObject.collider.enabled = false;
			}
			elapsedGrabbingTime += Time.fixedDeltaTime;
		}
		
        // Look if player started to grab.
        if (player.MyInput.GrabPressed && player.IsLocalPlayer && !grabbing)
        {
            hitbox = player.PickupBox;
            hitbox.gameObject.collider.enabled = true;
            hitbox.player = player;
            // The box is parented to the player so it moves with them while open.
            hitbox.transform.parent = player.transform;
            grabbing = true;
            elapsedGrabbingTime = 0;
        }
    }

    public override void Exit(Player player)
    {
        // The box is closed unconditionally, so leaving this state always ends an open grab
        // attempt.
        player.PickupBox.gameObject.collider.enabled = false;
    }
    #endregion
}
