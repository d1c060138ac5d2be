using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the lights whose GameplayLight trigger overlaps this object. Player counts the point
/// lights in this list to decide whether it stands in light.
/// </summary>
public class LightDetector : MonoBehaviour {

    public List<Light> LightsInReach = new List<Light>();

	// Use this for initialization
	void Start () {
	    
	}
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "GameplayLight")
        {
            //both objects are grouped on the client
            if (other.transform.parent == transform.parent)
                return;
            // right now the point light is a child of the lamp, the collider is on the lamp
            // i want to add the point light to the light list, not the collider
            // so if collider has parent, i search for the first light in the parent
            if (other.transform.parent != null)
            {
                // Enter adds only the first Light under the parent, but exit removes every Light
                // under it.
                Light light = other.transform.parent.GetComponentInChildren<Light>();
                Debug.Log("parent: "+light);
                LightsInReach.Add(light);
            }
            else
            {
                Light light = other.GetComponent<Light>();
                Debug.Log("parent: " + light);
                LightsInReach.Add(light);
            }
        }
    }
    /// <summary>
    /// Removes a light without waiting for a trigger exit. List.Remove drops only one matching
    /// entry, so a light added twice needs two removals.
    /// </summary>
    public void ManualLightExit(Light light)
    {
        LightsInReach.Remove(light);
    }
    public void ManualLightExit(Collider other)
    {
        if (other.tag == "GameplayLight")
        {

            Debug.Log("Exit: " + other.name + " on " + name);
            // see comment at trigger enter
            if (other.transform.parent != null)
            {
                Light[] lights = other.transform.parent.GetComponentsInChildren<Light>();
                foreach (Light light in lights) {
                    LightsInReach.Remove(light);
                }
            }
            else
            {
                Light[] lights = other.GetComponentsInChildren<Light>();
                foreach (Light light in lights)
                {
                    LightsInReach.Remove(light);
                }
                // GetComponentsInChildren already includes the collider's own object, so this is a
                // second removal of the same light.
                LightsInReach.Remove(other.gameObject.GetComponent<Light>());
            }
        }
    }
    /// <summary>
    /// A trigger exit takes the same removal path as a manual exit.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        ManualLightExit(other);
    }
}
