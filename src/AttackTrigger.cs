/*
 * Owns an attack hitbox collider that stays enabled only for the attack duration from the parent
 * Player's settings, and passes any DestroyableLight it touches to that light's Attack.
 */
using UnityEngine;

public class AttackTrigger : MonoBehaviour 
{
    public bool Active { get; private set; }
    private float timer;
    private Player player;

    public AttackTrigger() { }

    void Start()
    {
        collider.enabled = Active = false;

        // This object must be a child of a Player, because Activate reads the attack duration from
        // that Player's settings.
        player = transform.parent.GetComponent<Player>();
    }

    public void Activate()
    {
        Debug.Log("Attacktrigger activate");
        timer = player.Settings.Shade.AttackDuration;
        Active = true;

        collider.enabled = true;
    }

	public void Deactivate()
    {
        collider.enabled = false;
        Active = false;
    }

    public void Update()
    {
        if (Active)
        {
            // Once the countdown drops below zero the hitbox turns off, and a new Activate
            // restarts the full window.
            timer -= Time.deltaTime;
            if (timer < 0.0f)
            {
                Deactivate();
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        DestroyableLight dl = other.GetComponent<DestroyableLight>();
        Debug.Log("ontrigger enter");
        if (dl != null)
        {
            Debug.Log("Attack ontrigger enter");
            dl.Attack();
        }
    }
}
