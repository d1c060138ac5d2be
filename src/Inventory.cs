/*
 * Counts items that a human player picks up by touching objects tagged Item, up to MaxCapacity,
 * destroying each picked item and showing the related hints.
 */
using UnityEngine;

public class Inventory : MonoBehaviour 
{
    public int MaxCapacity = 6;
    public int ItemCount;
    public Player player;

    void Awake()
    {
        ItemCount = 0;
    }

    void OnTriggerEnter(Collider obj)
    {
        // A full inventory or a player who is not human leaves the item in the world.
        if (obj.tag == "Item" && ItemCount < MaxCapacity)
        {
            if (player.IsHuman)
            {
                SoundFXPlayer sfxp = transform.parent.GetComponent<SoundFXPlayer>();
                if (sfxp != null)
                {
                    sfxp.Play(sfxp.pickUp, 0.3f);
                }
                Destroy(obj.gameObject);
                ItemCount++;
                PlayerTips.Tips.ShowHint(PlayerTips.Messages.Materials);
                PlayerTips.Tips.ShowHint(PlayerTips.Messages.Map);
            }
        }
    }

    public void Remove(int amount)
    {
        ItemCount -= amount;
    }
}
