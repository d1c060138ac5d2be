/*
 * A breakable object: each Attack removes MaxHealth divided by AttacksUntilDestroyed, so by
 * default two hits of 50 bring 100 health to zero and destroy the GameObject.
 */
using UnityEngine;

public class Destroyable : MonoBehaviour 
{
    public float MaxHealth { get; protected set; }
    public float CurrentHealth = 100.0f;

    protected float AttacksUntilDestroyed = 2.0f;

    private void Start()
    {
        MaxHealth = 100f;
    }

    public virtual void Attack()
    {
        OnHit();

        if (CurrentHealth <= 0.0f)
        {
            OnDead();
        }
    }

    public virtual void OnHit()
    {        
        CurrentHealth -= MaxHealth / AttacksUntilDestroyed;
    }

    protected virtual void OnDead()
    {
        Destroy(gameObject);
    }
}
