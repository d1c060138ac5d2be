/*
 * Keeps Destroyable's hit handling and does nothing on death.
 */
using UnityEngine;

public class ShadeHealth : Destroyable
{
    public override void OnHit()
    {
        base.OnHit();
    }

    protected override void OnDead()
    {
        
    }
}
