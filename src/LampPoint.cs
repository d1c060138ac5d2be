/*
 * Drives one buildable street lamp through the Empty, Small, Medium and Large stages across the
 * network. StartBuild shows the next stage's model, then Update grows BuildAmount and, on the
 * builder's own client, broadcasts LampStateSwitch when a stage threshold is crossed; every client
 * applies it through SetState. Attacks travel the same way: OnLampHit broadcasts LampAttacked,
 * each client damages its DestroyableLight and flickers, and only the host broadcasts the reset to
 * Empty once the light is dead. SetState sets each stage's light radius, model and shader value.
 */
using UnityEngine;
using System.Collections.Generic;
using TNet;

public class LampPoint : MonoBehaviour
{
	public Player builder;
	/// <summary>
	/// Build progress in stage units: 0 empty, 1 small, 2 medium, 3 large; SetState snaps it to the
	/// whole value of the stage it applies.
	/// </summary>
	public float BuildAmount;
	public LampState state;

	/// <summary>
	/// Prefab references at load; Start replaces each with its own instance, parented to the lamp 2
	/// units up.
	/// </summary>
	public GameObject EmptyLamp;
	public GameObject SmallLamp;
	public GameObject MediumLamp;
	public GameObject LargeLamp;

	ParticleSystem SparkParticles;

	Light LampLight;
	GameObject LampObject;

	GameObject LightSphere;
	
	Material currentMaterial;

	GameObject currentLamp;
	/// <summary>
	/// Children named Particles_Sparks, played while a stage is being built and stopped by
	/// SetState.
	/// </summary>
	System.Collections.Generic.List<ParticleSystem> buildingParticles;
	SphereCollider LightTrigger;
    
    /// <summary>
    /// Runs for 0.8 s after a hit; while it is active, Update flickers the light.
    /// </summary>
    private Timer attackTimer = new Timer();

	public bool IsBuilding{get;set;}
	public Player BuildingPlayer{get;private set;}

    
	/// <summary>
	/// Shared by every LampPoint; on the host each lamp's Awake takes the next value, so IDs follow
	/// Awake order.
	/// </summary>
	private static int nextID = 1;
	public int LampID;

#region UnityCalls

	void Awake()
	{
		LampLight = GetComponentInChildren<Light>();

		LampObject = LampLight.gameObject;
		// Relies on the light's object having the sphere visual as its second child.
		LightSphere = LampObject.transform.GetChild(1).gameObject;

		SparkParticles = GetComponent<ParticleSystem>();
		SparkParticles.enableEmission = false;
		SphereCollider[] sphereColliders = GetComponentsInChildren<SphereCollider>();


		// Takes the first child sphere collider tagged GameplayLight; the prefab needs one,
		// because the line after the loop dereferences it.
		foreach(SphereCollider sphere in sphereColliders)
		{
			if(sphere.tag == GlobalNames.TAG.GameplayLight)
			{
				LightTrigger = sphere;
				break;
			}
		}
		LightTrigger.enabled = false;

		if(TNManager.isHosting)
		{
			nextID++;
			LampID = nextID;
		}

		SetState(LampState.Empty);
	}

	void Start()
	{
		

		EmptyLamp= (GameObject)Instantiate(EmptyLamp);
		EmptyLamp.transform.parent = transform;
		EmptyLamp.transform.localPosition = new Vector3(0,2f,0);

		SmallLamp = (GameObject)Instantiate(SmallLamp);
		SmallLamp.transform.parent = transform;
		SmallLamp.transform.localPosition = new Vector3(0,2f,0);

		MediumLamp = (GameObject)Instantiate(MediumLamp);
		MediumLamp.transform.parent = transform;
		MediumLamp.transform.localPosition = new Vector3(0,2f,0);

		LargeLamp = (GameObject)Instantiate(LargeLamp);
		LargeLamp.transform.parent = transform;
		LargeLamp.transform.localPosition = new Vector3(0,2f,0);


		buildingParticles = new System.Collections.Generic.List<ParticleSystem>();
		
		ParticleSystem[] allParticles = GetComponentsInChildren<ParticleSystem>();

		// Searched after the stage prefabs are instantiated, so spark systems inside those
		// instances are included.
		foreach(ParticleSystem particle in allParticles)
		{
			if(particle.name == GlobalNames.NAME.Particles_Sparks)
			{
				buildingParticles.Add(particle);
			}
		}

		LampObject.SetActive(false);


		LargeLamp.SetActive(false);
		MediumLamp.SetActive(false);
		SmallLamp.SetActive(false);
		// Awake's SetState made the EmptyLamp prefab current: leave the prefab as it is
		currentLamp = null;
		SetLamp(EmptyLamp,0f);
	}

	void SetSize(float radius)
	{

		LampLight.range = radius;
		LightTrigger.radius = radius;

		// Example: radius 8 gives light range 8, trigger radius 8 and a sphere scale of (16, 12.8,
		// 16), so the sphere spans the light's reach horizontally and is flattened vertically.
		LightSphere.transform.localScale = new Vector3(radius*2,radius*1.6f,radius*2);
	}

	/// <summary>
	/// Starts work on the next stage by showing that stage's model with its build shader at 0,
	/// which Build then raises; a Large lamp ignores the call.
	/// </summary>
	public void StartBuild(Player player)
	{
		if(state == LampState.Large) return;

		SparkParticles.enableEmission = true;
		IsBuilding = true;
		BuildingPlayer = player;

		if(state == LampState.Empty)
		{
			LampLight.enabled = false;
			SetLamp(SmallLamp,0f);

		}
		else if(state == LampState.Small)
		{
			SetLamp(MediumLamp,0f);
		}
		else if(state == LampState.Medium)
		{
			SetLamp(LargeLamp,0f);
		}

		foreach(ParticleSystem particle in buildingParticles)
		{
			particle.Play();
		}

	}
	void Update()
	{

        attackTimer.Update(Time.deltaTime);

        if(attackTimer.IsActive)
        {
            LampLight.intensity = Random.Range(0f,8f);
        }

		if(IsBuilding)
		{

			// Progress rate is 1/BuildTime stages per second; for example, BuildTime 4 at 60 fps
			// adds about 0.0042 per frame, so one stage takes 4 s.
			LampState newState = Build(1.0f/BuildingPlayer.Settings.Human.BuildTime*Time.deltaTime);
			LampLight.intensity = Random.Range(0.2f,8);

			// Only the builder's client announces the new stage, and every client applies it
			// through the RFC; SetState then clears IsBuilding, which ends this build.
			if (newState != state && BuildingPlayer.IsLocalPlayer) 
            {
				GetComponent<TNObject>().Send(GlobalNames.RFCFUNCTIONS.LampStateSwitch,Target.All,newState);
			}
		}
		else
		{
			SparkParticles.enableEmission = false;
		}
	}
#endregion
	public void OnLampHit()
	{
        GetComponent<TNObject>().Send(GlobalNames.RFCFUNCTIONS.LampAttacked,Target.All);
	}

    /// <summary>
    /// Runs on every client, and each client hits its own DestroyableLight; only the host sends the
    /// reset to Empty, so the reset is broadcast once.
    /// </summary>
    [RFC(GlobalNames.RFCFUNCTIONS.LampAttacked)]
    private void NetworkOnLampHit()
    {
        DestroyableLight dLight = GetComponentInChildren<DestroyableLight>();
        dLight.OnHit();
        OnAttackHit();
        Debug.Log("On hit " + dLight.CurrentHealth + " - " + dLight.IsDead);
        if (TNManager.isHosting && dLight.IsDead)
        {
            GetComponent<TNObject>().Send(GlobalNames.RFCFUNCTIONS.LampStateSwitch, Target.All, LampState.Empty);
        }
    }

    private void OnAttackHit()
    {
        // While the timer is active, Update randomizes the intensity; the callback given here sets
        // it to 8.
        attackTimer.Start(0.8f, () => LampLight.intensity = 8);
    }

    public void NetworkSetState(LampState newState)
    {
        GetComponent<TNObject>().Send(GlobalNames.RFCFUNCTIONS.LampStateSwitch,Target.All,newState);
    }

    public void SwitchToState(LampState state)
    {
        SetState(state);
    }

	[RFC(GlobalNames.RFCFUNCTIONS.LampStateSwitch)]
	public void SwitchToState(object[] objs)
	{

		// The payload is unboxed as int, so it has to arrive as an int or an int-backed enum value
		// before it is converted to LampState.
		SetState((LampState)(int)objs[0]);
	}

	[RFC(GlobalNames.RFCFUNCTIONS.SetLampID)]
	void SetLampID(object[] objs)
	{
		LampID = (int)objs[0];
	}
	/// <summary>
	/// Ends a build early and keeps only completed stages; for example, BuildAmount 1.7 becomes
	/// Small, and SetState resets it to 1, dropping the partial progress.
	/// </summary>
	public void Interrupt()
	{
		Debug.Log(1);
		IsBuilding = false;
		if(BuildAmount >= 3)
		{
			SetState(LampState.Large);
		}
		else if(BuildAmount >= 2)
		{
			SetState(LampState.Medium);
		}
		else if(BuildAmount >= 1)
		{
			SetState(LampState.Small);
		}
		else
		{
			LightTrigger.enabled = false;
			SetState(LampState.Empty);
		}
		return;
	}
	private void SetState(LampState newState)
	{
        if (newState == LampState.Empty)
        {
            // Runs before the light object is deactivated further down, while
            // GetComponentInChildren can still find the light to report.
            ManuallyRemoveLight();
        }

		IsBuilding = false;
		// BuildingPlayer stays set after a build, so once anyone has built here, every later state
		// change calls FinishedBuilding on that player's human state.
		if(BuildingPlayer != null)
		{
			BuildingPlayer.StateHuman.FinishedBuilding();
		}
		state = newState;

        if (newState != LampState.Empty)
        {
            LampObject.SetActive(true);
            LampLight.enabled = true;
            LightTrigger.enabled = true;
            LampLight.intensity = 8;
        }
        
		// Stage radii are 5, 8 and 11, and BuildAmount is snapped to the whole value of the stage.
		if(newState == LampState.Small)
		{
			BuildAmount = 1f;
			SetSize(5);
			SetLamp(SmallLamp);
		}
		else if(newState == LampState.Medium)
		{
			BuildAmount = 2f;
			SetSize(8);
			SetLamp(MediumLamp);
		}
		else if(newState == LampState.Large)
		{
			BuildAmount = 3f;
			SetSize(11);
			SetLamp(LargeLamp);

			// Glimmer particles stop once the lamp is fully built.
			ParticleSystem[] allParticles = GetComponentsInChildren<ParticleSystem>();

			foreach(ParticleSystem particle in allParticles)
			{
				if(particle.name == GlobalNames.NAME.Particles_Glimmer)
				{
					particle.Stop();
				}
			}
		}
		else if(newState == LampState.Empty)
		{
			LampObject.SetActive(false);
			LampLight.enabled = false;
			LightTrigger.enabled = false;
			BuildAmount = 0f;
			SetLamp(EmptyLamp);
		}

		// GetComponentInChildren skips inactive objects, so with the lamp object off this can
		// return null, and the trigger radius then stays as it was.
		Light l = GetComponentInChildren<Light>();
		if(l != null)
		{
			LightTrigger.radius = l.range;
		}

		SetShaderProp(BuildAmount-(int)state + 1);


		if(buildingParticles != null)
		foreach(ParticleSystem particle in buildingParticles)
		{
			particle.Stop();
		}
	}

    private void ManuallyRemoveLight()
    {
        // Reaches the player list through whichever Player FindObjectOfType returns; nothing
        // happens when there is no Player or it has no city.
        Player p = (Player)GameObject.FindObjectOfType(typeof(Player));
        if(p != null && p.city != null)
        {
            foreach(Player other in p.city.Players)
            {
                LightDetector ld = other.GetComponentInChildren<LightDetector>();
                if (ld!= null)
                {
                    ld.ManualLightExit(GetComponentInChildren<Light>());
                }
            }
        }

    }

	void SetLamp(GameObject lamp)
	{
		SetLamp(lamp,1f);
	}

	/// <summary>
	/// Only one stage model is active at a time: the previous model is hidden before the new one is
	/// shown and given the build value.
	/// </summary>
	void SetLamp(GameObject lamp, float builtAmount)
	{
		if(currentLamp)
		currentLamp.SetActive(false);

		currentLamp = lamp;
		currentLamp.SetActive(true);
		SetShaderProp(builtAmount);

	}

	/// <summary>
	/// Renderer.materials returns per-renderer material instances; only the first material using
	/// the YDependentAlpha shader gets _PercentBuilt, and a model without a renderer is left
	/// unchanged.
	/// </summary>
	void SetShaderProp(float height)
	{
		Renderer lampRenderer = currentLamp.GetComponentInChildren<Renderer>();
		if(lampRenderer == null) return;

		foreach(Material mat in lampRenderer.materials)
		{
			if(mat.shader.name == GlobalNames.SHADERS.YDependentAlpha)
			{
				mat.SetFloat(GlobalNames.SHADERS._PercentBuilt,height);
				break;
			}
		}

	}

	/// <summary>
	/// Adds progress, updates the shader, and maps the total to the stage it has reached without
	/// applying it; Update decides whether to broadcast that stage.
	/// </summary>
	LampState Build(float amount)
	{
		BuildAmount += amount;
		SetShaderProp(BuildAmount-(int)state);

		if(BuildAmount >= 3)
		{
			return LampState.Large;
		}
		else if(BuildAmount >=2)
		{
			return LampState.Medium;
		}
		else if(BuildAmount>=1)
		{
			return LampState.Small;
		}

		return LampState.Empty;

	}


}
