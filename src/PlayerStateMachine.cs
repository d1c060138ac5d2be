/// <summary>
/// State machine for the game's players.
/// </summary>
/// <typeparam name="T">Type of the object this statemachine needs to handle (e.g. Player)</typeparam>
public partial class PlayerStateMachine<T>
{
    #region Getters Setters
    /// <summary>
    /// Refers to the current active state of the statemachine.
    /// </summary>
    public PlayerSMState<T> CurrentState { get; private set; }
    /// <summary>
    /// Refers to the previous state of the statemachine. (before current state was entered)
    /// </summary>
    public PlayerSMState<T> PreviousState { get; private set; }
    /// <summary>
    /// Refers to a global state, where there is no transitions needed to go from current state to global state and vice versa.
    /// </summary>
    public PlayerSMState<T> GlobalState { get; private set; }
    /// <summary>
    /// Refers to the owner of the statemachine.
    /// </summary>
    public T Owner { get; private set; }
    #endregion

    /// <summary>
    /// Constructor with default states.
    /// </summary>
    public PlayerStateMachine()
    {
        // All states start as null. Owner is not assigned here, so a state must be set before any
        // state is used.
        CurrentState = null;
        PreviousState = null;
        GlobalState = null;
    }

    /// <summary>
    /// Changes that state without knowing which transition to make and also interrupts the previous state its work.
    /// </summary>
    /// <param name="NewState">Target state</param>
    public bool ChangeState(PlayerSMState<T> NewState)
    {
        // Forwards to the two-argument overload with false.
        return ChangeState(NewState, false);
    }
}
