/*
 * A version of Destroyable for lights: Attack passes the hit to the LampPoint two levels up the
 * hierarchy, and reaching zero health only marks the light dead instead of destroying it.
 */
using UnityEngine;

public class DestroyableLight : Destroyable
{       
    public bool IsDead { get; private set; }
	// Using the inherited destroyable class which off is used by common items
	private void Start () 
    {
        MaxHealth = 100.0f;
	}

    public override void Attack()
    {
        MaxHealth = 100.0f;
        transform.parent.parent.GetComponent<LampPoint>().OnLampHit();
    }

    public override void OnHit()
    {
        // Hits after death are ignored, so health stops dropping and IsDead is set only once.
        if (CurrentHealth <= 0.0f)
        {
            return;
        }   

        CurrentHealth -= MaxHealth / AttacksUntilDestroyed;
        Debug.Log(MaxHealth + " - " + AttacksUntilDestroyed);

        if (CurrentHealth <= 0)
        {
            OnDead();
        }
    }

    protected override void OnDead()
    {        
        IsDead = true;
    }
}
