/*
 * Tracks whether this object's trigger sits inside a collider tagged LampArea, keeping that area's
 * LampPoint, showing a hint on entry and pointing PlayerCam's lamp button at this transform until
 * exit.
 */
using UnityEngine;


public class LampDetector : MonoBehaviour
{
    [HideInInspector]
    public bool InSideLampArea = false;
    [HideInInspector]
    public LampPoint Lamp = null;

    void OnTriggerEnter(Collider obj)
    {
        if (obj.tag == "LampArea")
        {
            Lamp = obj.GetComponent<LampPoint>();
            InSideLampArea = true;
            PlayerTips.Tips.ShowHint(PlayerTips.Messages.LampArea);

            PlayerCam.LampButton = transform;
        }
    }
    void OnTriggerExit(Collider obj)
    {
        if (obj.tag == "LampArea")
        {
            Lamp = null;
            InSideLampArea = false;
            PlayerCam.LampButton = null;
        }
    }
}
