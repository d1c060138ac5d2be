public partial class FiniteStateMachine<T>
{
	public bool ChangeState(FSMState<T> NewState, bool force)
	{
		// Re-entering the current state needs force; otherwise nothing exits or enters, and the
		// call returns false.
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
}
