/*
 * ScriptableObject state for an owner of type T; Enter and Exit required, update hooks optional.
 */
using UnityEngine;

public abstract class FSMState<T> : ScriptableObject
{
    public abstract void Enter(T entity);
    public virtual void Execute(T entity) { }
    public virtual void ExecuteFixed(T entity) { }
    public virtual void ExecuteLate(T entity) { }
    public abstract void Exit(T entity);
}
