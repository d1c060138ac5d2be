/// <summary>
/// The transitions and updates of the game's player state machine.
/// </summary>
public partial class PlayerStateMachine<T>
{
    /// <summary>
    /// Sets the owner and enters the first state and the global state.
    /// </summary>
    public void Configure(T owner, PlayerSMState<T> state, PlayerSMState<T> globalState)
    {
        Owner = owner;
        CurrentState = state;
        GlobalState = globalState;
        CurrentState.Enter(Owner);
        GlobalState.Enter(Owner);
    }

    /// <summary>
    /// Exits the current state and enters the new one; a state that is already current is only entered again when forced.
    /// </summary>
    public bool ChangeState(PlayerSMState<T> NewState, bool force)
    {
        if (NewState == CurrentState && !force)
        {
            return false;
        }
        if (CurrentState != null)
        {
            CurrentState.Exit(Owner);
        }
        PreviousState = CurrentState;
        CurrentState = NewState;
        CurrentState.Enter(Owner);
        return true;
    }

    public void ChangeGlobalState(PlayerSMState<T> NewState)
    {
        if (GlobalState != null)
        {
            GlobalState.Exit(Owner);
        }
        GlobalState = NewState;
        GlobalState.Enter(Owner);
    }

    public void Update()
    {
        CurrentState.Execute(Owner);
        GlobalState.Execute(Owner);
    }

    public void LateUpdate()
    {
        CurrentState.ExecuteLate(Owner);
        GlobalState.ExecuteLate(Owner);
    }

    /// <summary>
    /// The move information of the current state, null when it has none to send.
    /// </summary>
    public MoveInfo BuildMoveInfo()
    {
        return CurrentState.BuildMoveInfo(Owner);
    }

    public void FixedUpdate(MoveInfo info)
    {
        CurrentState.ExecuteFixed(Owner, info);
        GlobalState.ExecuteFixed(Owner, info);
    }
}
