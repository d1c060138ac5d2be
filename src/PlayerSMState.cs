using UnityEngine;

/// <summary>
/// Per-state callbacks driven by PlayerStateMachine. BuildMoveInfo runs on the owning machine, and
/// ExecuteFixed receives its result on every machine. Some states return null from BuildMoveInfo,
/// so each ExecuteFixed must accept whatever its own BuildMoveInfo produces. Execute and
/// ExecuteLate default to no-ops.
/// </summary>
public abstract class PlayerSMState<T> : ScriptableObject
{
    /// <summary>
    /// This is called when the state is entered.
    /// </summary>
    /// <param name="entity">Target entity we need to change states (Probably a player.)</param>
    public abstract void Enter(T entity);

    /// <summary>
    /// This function should return the control information needed to pass on.
    /// </summary>
    /// <param name="player">Reference of the player</param>
    /// <returns>Returns the control information.</returns>
    public abstract MoveInfo BuildMoveInfo(T player);

    /// <summary>
    /// This function should execute the state logic in a syncable way after updating the player with the information passedin.
    /// </summary>
    /// <param name="entity">The target entity that needs to have its logic executed</param>
    /// <param name="updateWith">The update information, which the entity is going to be updated with.</param>
    public abstract void ExecuteFixed(T entity, MoveInfo updateWith);
    /// <summary>
    /// This is called when the state is exited.
    /// </summary>
    /// <param name="entity">Target entity we need to change states (Probably a player.)</param>
    public abstract void Exit(T entity);
    /// <summary>
    /// This function should execute the state logic on its own. (Not synced, eitherway the state logic should execute again in ExecuteFixed)
    /// </summary>
    /// <param name="entity">The target entity that needs to have its logic executed</param>
    public virtual void Execute(T entity){ }
    /// <summary>
    /// This function should execute the state logic on its own after all Update methods are executed (Not synced, eitherway the state logic should execute again in ExecuteFixed)
    /// </summary>
    /// <param name="entity">The target entity that needs to have its logic executed</param>
    public virtual void ExecuteLate(T entity) { }
}
