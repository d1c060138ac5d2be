using UnityEngine;

/// <summary>
/// The shade's side of a grab. GrabbedObject must be assigned before Enter, because every method
/// here dereferences it.
/// </summary>
public class GrabbingState : PlayerSMState<Player>
{
    #region Private Field
    private Player grabbedPlayer;
    private float speedDamper;

    #endregion

    #region Public Fields
    /// <summary>
    /// The gameobject that we are currently holding
    /// </summary>
    public GameObject GrabbedObject;

    #endregion

    #region Methods

    /// <summary>
    /// Prepare yourself for a little bit of arm pain. AKA wind up for the pitch.
    /// </summary>
    /// <param name="player">The player that wants to enjoy this state</param>
    public override void Enter(Player player)
    {
        // The carried object's collider is off while held, so it does not collide with the
        // grabber. Exit re-enables it.
        GrabbedObject.GetComponent<Collider>().enabled = false;
        player.anim.CrossFade("Shade_Grab");
        PlayerTips.Tips.ShowHint(PlayerTips.Messages.ShadeGrab);
    }

    /// <summary>
    /// Info goes completely from inside here
    /// </summary>
    /// <param name="Player">A reference to the player</param>
    /// <returns>The acceleration of the player (Because.. reasons)</returns>
    public override MoveInfo BuildMoveInfo(Player Player)
    {
        // No move data is produced. ExecuteFixed ignores its info argument, so null is accepted.
        return null;
    }

    /// <summary>
    /// Plays the drag animation and keeps the grabbed object in front of the player.
    /// </summary>
    /// <param name="player">The player that needs to have the logic executed</param>
    /// <param name="info">The information that goes with this state</param>
    public override void ExecuteFixed(Player player, MoveInfo info)
    {
        // The drag loop takes over only after the grab clip has finished.
        if (!player.anim.IsPlaying("Shade_Grab"))
        {
            player.anim.CrossFade("Shade_Drag");
        }
         // Put grabbed object in front of the player
        GrabbedObject.transform.position = player.transform.position + player.transform.forward;
        // transform.forward is unit length, so the object sits one unit in front of the grabber
        // and faces the same way.
        GrabbedObject.transform.rotation = player.transform.rotation;
    }

    /// <summary>
    /// Getting away from the target grabbed.
    /// </summary>
    /// <param name="player">The player that needs to have the state exit executed</param>
    public override void Exit(Player player)
    {
        GrabbedObject.GetComponent<Collider>().enabled = true;
    }

    #endregion
}
