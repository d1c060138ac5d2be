using UnityEngine;

public class GrabbedState : PlayerSMState<Player>
{
    #region Private/Protected Fields
    private float elapsedConvertedTime;
    #endregion

    #region Public Fields
    /// <summary>
    /// Refers to who is grabbing this player in this state
    /// </summary>
    public Player GrabbingPlayer;
    #endregion

    /// <summary>
    /// You are going to be now grabbed. SEND THE SOS MESSAGE!
    /// </summary>
    /// <param name="player">The player determined that this state is going to be executed at</param>
    public override void Enter(Player player)
    {
		// Being grabbed cancels any grab this player had started.
		player.FSM.ChangeGlobalState(player.StateNotGrabbing);
        player.sfx.Play(player.sfx.dragged);
        if (player.IsLocalPlayer)
        {
            PlayerTips.Tips.ShowHint(PlayerTips.Messages.VillagerGrabbed);
            AmbiencePlayer.PlayTrack(AmbiencePlayer.Instance.Dragged);
        }
        elapsedConvertedTime = 0;
        // Grabbable stays off while held so the player cannot be grabbed a second time. Exit turns
        // it back on.
        player.GetComponent<Grabbable>().enabled = false;
        player.Lantern.SetActive(false);
    }

    /// <summary>
    /// Execute the logic of this state.
    /// </summary>
    /// <param name="entity">The player determined by the state machine to know.</param>
    public override void Execute(Player entity)
    {
        entity.anim.CrossFade("Villager_Dragged");
    }

    /// <summary>
    /// Builds the move information for this state. This is done on the player's machine.
    /// </summary>
    /// <param name="player">A reference to the player that is executing this logic</param>
    /// <returns>The acceleration of the player. "A reason is better than because reasons"</returns>
    public override MoveInfo BuildMoveInfo(Player player)
    {
        MoveInfo info = new MoveInfo();

        // Look at the shade
        player.transform.rotation = GrabbingPlayer.Rotation;
        // The grabbed player copies the grabber's facing, and ExecuteFixed applies the same value
        // on every machine.
        info.Rotation = GrabbingPlayer.Rotation;

        // Never fade out this player while he's grabbed
        GrabbingPlayer.objectFader.AlwaysVisible = true;

        // Count falling, and when the conversion time is hit, tell the server that yo want to conver to a shade, so the world can experience eternal darkness
        elapsedConvertedTime += Time.deltaTime;
        // Health drains linearly to zero over ConversionTime. For example, with ConversionTime 5
        // and MaxHealth 100, 2 seconds held gives (1 - 0.4) * 100 = 60.
        player.Health.CurrentHealth = (1 - elapsedConvertedTime / player.Settings.Human.ConversionTime) * player.Settings.Human.MaxHealth;
        // Past this point the send repeats on every call until the state is left.
        if (elapsedConvertedTime >= player.Settings.Human.ConversionTime)
        {
            // The event carries the grabber's network id so every machine knows who converted this
            // player.
            player.NetworkObject.Send((byte)Events.SendConvertedToShade, TNet.Target.All, GrabbingPlayer.NetworkID.id);
        }
        return info;
    }

    /// <summary>
    /// Execute the state logic synced for all players
    /// </summary>
    /// <param name="player">The player that needs to receive this logic execution</param>
    /// <param name="info">The information that accompanies this</param>
    public override void ExecuteFixed(Player player, MoveInfo info)
    {
        // Apparently still needed to look at the shade after the positions are directly updated
        player.transform.rotation = info.Rotation;
        // Both the transform and the cached Rotation are set, so later reads of either agree.
        player.Rotation = info.Rotation;
    }

    /// <summary>
    /// Goodbye state!
    /// </summary>
    /// <param name="player">The player that needs to receive the callback that he is exiting this state</param>
    public override void Exit(Player player)
    {
        player.GetComponent<Grabbable>().enabled = true;
        AmbiencePlayer.TurnDownAllTracks();
    }
}
