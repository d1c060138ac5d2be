/*
 * Tags this object's own collider as PickUpHitbox when the scene starts.
 */
using UnityEngine;

public class PickUpBox : MonoBehaviour
{

    [HideInInspector]
    public Player player;

    void Start()
    {
        collider.tag = "PickUpHitbox";
    }
}
