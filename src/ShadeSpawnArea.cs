using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each area registers itself in SpawnPositions in Awake. CanSpawnIn is recomputed every frame from
/// the gameplay lights currently inside its trigger.
/// </summary>
public class ShadeSpawnArea : MonoBehaviour
{
    #region IF YOU WANT THE POSITIONS YOU CAN GET IT HERE, NOT VIA GUID
    /// <summary>
    /// Want to have all the spawn positions of the shade?
    /// Here you go.
    /// </summary>
    public static List<ShadeSpawnArea> SpawnPositions = new List<ShadeSpawnArea>();
    /// <summary>
    /// IS it a place where you can fucking spawn?!
    /// </summary>
    public bool RespawnIn;
    /// <summary>
    /// Contains a reference to the spawning particle system.
    /// </summary>
    ParticleSystem SpawnParticles;
    /// <summary>
    /// Can an ACTIVE light spawn this area
    /// </summary>
    public bool CanSpawnIn { get; private set; }
    #endregion

    private List<Light> lightsInReach = new List<Light>();

    private void Awake()
    {
        SpawnPositions.Add(this);
        SpawnParticles = GetComponentInChildren<ParticleSystem>();
    }

    void Update()
    {
        CanSpawnIn = true;
        // Inactive lights are pruned first so they never block spawning.
        lightsInReach.RemoveAll(l => !l.gameObject.activeSelf);
        foreach (Light light in lightsInReach)
        {
            if (light.type == LightType.Spot)
            {
                // A spot light blocks spawning only while the player it belongs to sees this area.
                // Such a light needs a parent transform.
                var p = light.transform.parent.GetComponent<Player>();
                if (p != null && p.IsObjectInFoV(transform.collider))
                    CanSpawnIn = false;
            }
            else if (light.type == LightType.Point)
                CanSpawnIn = false;
        }
        RespawnIn = CanSpawnIn;
        if(SpawnParticles != null)
        {
            if (CanSpawnIn)
            {
                // Emission is written only when it changes.
                if (!SpawnParticles.enableEmission)
                    SpawnParticles.enableEmission = true;
            }
            else
            {
                if (SpawnParticles.enableEmission)
                    SpawnParticles.enableEmission = false;
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Only objects tagged GameplayLight are tracked, and such objects are expected to carry a
        // Light component.
        if (other.tag == "GameplayLight")
            lightsInReach.Add(other.gameObject.GetComponent<Light>());
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "GameplayLight")
            lightsInReach.Remove(other.gameObject.GetComponent<Light>());
    }

    void OnDestroy()
    {
        SpawnPositions.Clear();
    }
}
