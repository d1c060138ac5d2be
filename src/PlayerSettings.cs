/*
 * Holds serializable tuning values split into shared, human and shade groups. The player states
 * read them through player.Settings.
 */
using UnityEngine;
using System;

[Serializable]
public class PlayerSettings
{
    [HideInInspector]
    public float Gravity = -0.96f;
    public HumanSettings Human;
    public ShadeSettings Shade;
    /// <summary>
    /// The number of seconds NotGrabbingState keeps the pickup box collider on after a grab press.
    /// </summary>
    [HideInInspector]
    public float GrabbingTimeLimit = 2.4f;
}

[Serializable]
public class HumanSettings
{
    public Mesh HumanMesh;
    public float Speed = 5.0f;
    public float RotationSpeed = 100.0f;
    public float DragSpeed = 3f;
    /// <summary>
    /// GrabbedState drains health in a straight line over this many seconds, so after 2.5 of 5
    /// seconds health is at half.
    /// </summary>
    public float ConversionTime = 5.0f;
    public float HealthRegenPerSecond = 0.05f;
    public float MaxHealth = 100.0f;
    public float HealthRegenTimeout = 5.0f;
    public float BuildTime = 5.0f;
    /// <summary>
    /// HumanState takes this many materials when it requests a lamp build.
    /// </summary>
    public int MaterialsForBuilding = 3;
    public int MaxMaterials = 6;
    public int AttacksUntilConverted = 18;
    public float FocusPointDistanceToPlayer = 5.0f;
}

[Serializable]
public class ShadeSettings
{
	public Mesh ShadeMesh;
	public GameObject TransformParticlePrefab;
    public float FocusPointDistanceToPlayer;
    public float Speed = 12f;
    public float RotationSpeed = 500f;
    public float DragSpeed = 7.5f;
    /// <summary>
    /// Your movement will be multiplied with this value on lamps
    /// </summary>
    public float InLightModifier = 0.8f;
    public float AttackDuration = 1.0f;
    public float AttacksPerLamp = 2.0f;
    public float MaxHealth = 100.0f;
	public float DamageInLight = 0.2f;
    public float RespawnTime = 10.0f;
    public float RegenRate = 0.2f;
    public float CooldownBeforeRegen = 8.0f;
    public float DeadTime = 10.0f;
    public float EnvironmentLightIntensity = 0.5f;
}
