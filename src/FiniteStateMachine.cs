/*
 * Holds a state machine's current, previous and global states and its owner; the constructor nulls
 * the three states, and all four properties change only inside the class.
 */
using UnityEngine;

public partial class FiniteStateMachine<T>
{
	public FiniteStateMachine()
	{
		CurrentState = null;
		PreviousState = null;
		GlobalState = null;
	}

	public FSMState<T> CurrentState { get; private set; }
	
	public FSMState<T> PreviousState { get; private set; }
	
	public FSMState<T> GlobalState { get; private set; }
	
	public T Owner { get; private set; }

	public bool ChangeState(FSMState<T> NewState)
	{
	    return ChangeState(NewState, false);
	}
}
