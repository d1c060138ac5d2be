/*
 * Human health that takes its maximum and its hits-to-convert count from the Player's settings,
 * pauses regeneration for a timeout after each hit, and switches the player to the shade state
 * when health reaches zero.
 */
using UnityEngine;

public class HumanHealth : Destroyable 
{
    public Shader FadeToGrayShader;
    private Player player;
    private float regenTimeout = 0;

	private void Start () 
    {
        player = GetComponent<Player>();

        AttacksUntilDestroyed = player.Settings.Human.AttacksUntilConverted;

        MaxHealth = CurrentHealth = player.Settings.Human.MaxHealth;
	}

    public override void OnHit()
    {
        base.OnHit();

        regenTimeout = player.Settings.Human.HealthRegenTimeout;
    }
	
	// Update is called once per frame
	private void Update () 
    {
        regenTimeout -= Time.deltaTime;

        if (regenTimeout <= 0)
        {
            // Regeneration is a share of the maximum per second: with a maximum of 100 and 0.1 per
            // second, health rises 10 per second, clamped to the range 0 to maximum.
            CurrentHealth += player.Settings.Human.MaxHealth * player.Settings.Human.HealthRegenPerSecond * Time.deltaTime;
            CurrentHealth = Mathf.Clamp(CurrentHealth, 0, player.Settings.Human.MaxHealth);
        }
	}

    protected override void OnDead()
    {
        player.FSM.ChangeState(player.StateShade);
    }
}
