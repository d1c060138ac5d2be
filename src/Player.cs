/*
 * Drives a networked player avatar that switches between villager and shade forms through a state
 * machine holding a current form state and a separate grabbing or not-grabbing global state. Awake
 * gathers child components and creates the state objects, and Start configures the machine, joins
 * the shared player list through a messenger event and announces the network id. Each Update
 * recomputes the camera frustum, counts nearby lights and watching humans, then ticks the machine.
 * The local instance builds a move every physics step, applies it and sends it to peers, while
 * remote instances replay the queued moves they received. Form switches, grabs, shade death,
 * respawn and lamp building requests are mirrored to peers by RFC calls.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using TNet;

/// <summary>
///     Represents the player.
/// </summary>
public class Player : MonoBehaviour
{
    public enum PlayerType
    {
        VILLAGER, SHADE
    }

    /// <summary>
    /// Counts the local Player instances started in this process; only the first of them gets an
    /// AudioListener.
    /// </summary>
    private static int numLocalPlayers;
    public static ControlScheme Controls = ControlScheme.Mouse;

    public PlayerSettings Settings;
    /// <summary>
    /// Its current state is one of the four form states below, and its global state is
    /// StateGrabbing or StateNotGrabbing; the Is* properties compare against these instances.
    /// </summary>
    public PlayerStateMachine<Player> FSM;

    /// <summary>
    /// Set true by NetworkShadeDeath and back to false by Respawn.
    /// </summary>
    public bool IsDead { get; private set; }
    public HumanState StateHuman { get; private set; }
    public GrabbedState StateGrabbed { get; private set; }
    public ShadeState StateShade { get; private set; }
    public DeadShadeState StateDeadShade { get; private set; }
    /// <summary>
    /// Only converted players can toggle forms with shift in FixedUpdate.
    /// </summary>
    public bool IsConverted { get; set; }
    public GrabbingState StateGrabbing { get; private set; }
    public NotGrabbingState StateNotGrabbing { get; private set; }

    public PickUpBox PickupBox { get; private set; }

    public Transform HumanHip;
    [HideInInspector]
    public GameObject Lantern;
    [HideInInspector]
    public LampDetector lampDetector;
    [HideInInspector]
    public Inventory inventory;
    [HideInInspector]
    public Destroyable Health;
    [HideInInspector]
    public City city;
    [HideInInspector]
    public LightDetector lightDetector;
    [HideInInspector]
    public CharacterController characterController;
    [HideInInspector]
    public ObjectFader objectFader;

    [HideInInspector]
    public ParticleSystem Particles_ShadeHurt;
    [HideInInspector]
    public ParticleSystem Particles_SwitchForms;

    [HideInInspector]
    public MInput MyInput;

    /// <summary>
    /// Recomputed from egoCam at the start of each Update; other players call IsObjectInFoV on this
    /// instance, so they test against the planes from its latest Update.
    /// </summary>
    Camera egoCam;
    Plane[] frustrum;
    AttackTrigger attackTrigger;

    /// <summary>
    /// Found among direct children by name in Awake; currentMesh is whichever of the two SwitchMesh
    /// last activated.
    /// </summary>
    GameObject MeshVillager;
    GameObject MeshShade;
    GameObject currentMesh;

    public LayerMask MouseCollision;

    //Various objects needed to make the player's class work
    public SoundFXPlayer sfx;

    [HideInInspector]
    public TNPlayer NetworkID;

    [HideInInspector]
    public Vector3 Movement;

    [HideInInspector]
    public Quaternion Rotation;

    /// <summary>
    /// Every entry of city.Players except this one; created and refilled by UpdatePlayerList.
    /// </summary>
    [HideInInspector]
    public System.Collections.Generic.List<Player> otherPlayers;

    public int Layer
    {
        get { return gameObject.layer; }
        set { gameObject.layer = value; }
    }

    /// <summary>
    /// With no TNObject the player counts as local; otherwise the network object's ownership
    /// decides.
    /// </summary>
    public bool IsLocalPlayer
    {
        get
        {
            if (NetworkObject)
            {
                return NetworkObject.isMine;
            }
            return true;
        }
    }

    /// <summary>
    /// Reset and recomputed every frame by DetectLightInReach.
    /// </summary>
    public bool IsInLight = false;

    public bool IsShade
    {
        get { return FSM.CurrentState == StateShade; }
    }

    public bool IsGrabbed
    {
        get { return FSM.CurrentState == StateGrabbed; }
    }

    public bool IsHuman
    {
        get { return FSM.CurrentState == StateHuman; }
    }

    public bool IsDeadShade
    {
        get { return FSM.CurrentState == StateDeadShade; }
    }

    public bool IsGrabbing
    {
        get { return FSM.GlobalState == StateGrabbing; }
    }

    /// <summary>
    /// Number of point lights in reach plus human players whose view contains this player.
    /// </summary>
    public int InLightCount { get; private set; }
    public int InvisibleLayer { get; private set; }
    public int DefaultLayer { get; private set; }

    /// <summary>
    /// Moves received through NetworkMove, replayed and emptied each FixedUpdate on remote
    /// instances.
    /// </summary>
    private Queue<MoveInfo> networkedMoves;

    public Animation anim;

    [HideInInspector]
    public TNObject NetworkObject;

    public GameObject footstepPrefab;

    /// <summary>
    /// Systems named Particles_Black_Shade found in Start; SetShadeParticles toggles them together.
    /// </summary>
    System.Collections.Generic.List<ParticleSystem> ShadeParticles = new System.Collections.Generic.List<ParticleSystem>(); 

    void Awake()
    {
        // Only direct children are searched, so the meshes must sit one level below the player.
        for (int i = 0; i < transform.GetChildCount(); i++)
        {
            if (transform.GetChild(i).name == "MeshVillager")
            {
                MeshVillager = transform.GetChild(i).gameObject;
            }
            if (transform.GetChild(i).name == "MeshShade")
            {
                MeshShade = transform.GetChild(i).gameObject;
            }
        }
        sfx = GetComponentInChildren<SoundFXPlayer>();

        networkedMoves = new Queue<MoveInfo>();

        characterController = GetComponent<CharacterController>();

        // The first direct child carrying a Light becomes the lantern and starts hidden;
        // DetectLightInReach skips it so the player's own lantern never counts as being in light.
        for (int i = 0; i < transform.GetChildCount(); i++)
        {
            if (transform.GetChild(i).light != null)
            {
                Lantern = transform.GetChild(i).gameObject;
                break;
            }
        }
        Lantern.SetActive(false);

        lampDetector = GetComponentInChildren<LampDetector>();
        if (lampDetector == null)
        {
            Debug.LogError("Lamp detector is null");
        }

        inventory = GetComponentInChildren<Inventory>();
        if (inventory == null)
        {
            Debug.LogError("Inventory is null");
        }
        else
        {
            inventory.player = this;
        }

        // Each player creates its own state instances, so per-player data such as
        // GrabbedState.GrabbingPlayer is not shared between players.
        StateHuman = ScriptableObject.CreateInstance<HumanState>();
        StateGrabbed = ScriptableObject.CreateInstance<GrabbedState>();
        StateShade = ScriptableObject.CreateInstance<ShadeState>();
        StateDeadShade = ScriptableObject.CreateInstance<DeadShadeState>();

        PickupBox = GetComponentInChildren<PickUpBox>();

        StateGrabbing = ScriptableObject.CreateInstance<GrabbingState>();
        StateNotGrabbing = ScriptableObject.CreateInstance<NotGrabbingState>();

        FSM = new PlayerStateMachine<Player>();

        NetworkObject = GetComponent<TNObject>();
        lightDetector = GetComponentInChildren<LightDetector>();

        // NetworkObject is fetched just above because IsLocalPlayer reads it.
        if (IsLocalPlayer)
        {
            NetworkID = TNManager.player;
        }

        // Health is added at runtime as a HumanHealth component rather than found on the prefab.
        Health = gameObject.AddComponent<HumanHealth>();

        InvisibleLayer = LayerMask.NameToLayer("InvisibleToPlayer");
        DefaultLayer = LayerMask.NameToLayer("Default");

        objectFader = GetComponentInChildren<ObjectFader>();

        // Every player starts in villager form, matching the human state the machine is configured
        // with in Start.
        SwitchMesh(PlayerType.VILLAGER);

    }

    // Use this for initialization
    void Start()
    {
        if (IsLocalPlayer)
        {
            PlayerTips.Tips.ShowHint(PlayerTips.Messages.StartGame);
        }

        // The listener is registered before this player's own announcement, so its
        // UpdatePlayerList can run for its own creation as well as for players created later.
        Messenger<Transform>.AddListener("Player created", UpdatePlayerList);
        Messenger<Transform>.Invoke("Player created", transform);

        // Starts in human form and not grabbing; the Is* properties depend on this having run.
        FSM.Configure(this, StateHuman, StateNotGrabbing);

        egoCam = GetComponentInChildren<Camera>();
        if (!egoCam)
        {
            Debug.LogError("No ego camera on player " + name + ".");
        }

        MyInput = GetComponent<MInput>();
        if (!MyInput)
        {
            Debug.LogError("No input for player " + name + ".");
        }
        // Gives the input component a back-reference to this player.
        MyInput.player = this;

        attackTrigger = GetComponentInChildren<AttackTrigger>();
        if (!attackTrigger)
        {
            Debug.LogError("No attackTrigger for player " + name + ".");
        }

        // The true argument includes inactive children, so systems under the hidden mesh are found
        // too.
        Component[] particleSystems = GetComponentsInChildren(typeof(ParticleSystem), true);
        foreach (Component c in particleSystems)
        {
            ParticleSystem system = (ParticleSystem)c;

            if (system.name == "ShadeHurtParticlesystem")
            {
                Particles_ShadeHurt = system;
            }
            else if (system.name == "Particles_Black_Transform")
            {
                Particles_SwitchForms = system;
            }
            else if (system.name == "Particles_Black_Shade")
            {
                ShadeParticles.Add(system);
            }
        }

        // Hurt emission starts off and is turned off again by ShadeDeath.
        Particles_ShadeHurt.enableEmission = false;

        if (IsLocalPlayer)
        {
            name = "Local player";
            ++numLocalPlayers;

            // With two local players, the second sees numLocalPlayers at 2 and adds no listener.
            if (numLocalPlayers <= 1)
            {
                egoCam.gameObject.AddComponent<AudioListener>();
            }

            // The local player is always drawn and its whole hierarchy goes to the Player layer,
            // while other players' layers are set each frame by UpdateFOV.
            objectFader.AlwaysVisible = true;
            ChangeLayersRecursively(transform, LayerMask.NameToLayer("Player"));

            // Sends the id and name; SetTNPlayerID on the receiving side reads only the id.
            NetworkObject.Send(GlobalNames.RFCFUNCTIONS.SetPlayerID, Target.Others, new object[] { TNManager.player.id, TNManager.player.name });
        }
        else {
            name = "Network player";
        }


    }

    /// <summary>
    /// Restores full health and re-enables the collider and controller that NetworkShadeDeath
    /// disables.
    /// </summary>
    public void Respawn()
    {
        Health.CurrentHealth = Health.MaxHealth;
        IsDead = false;
        collider.enabled = true;
        characterController.enabled = true;
    }

    void Update()
    {
        // The frustum must be fresh before DetectLightInReach and UpdateFOV test colliders against
        // it.
        frustrum = GeometryUtility.CalculateFrustumPlanes(egoCam);

        // Light is counted before FSM.Update so the states see this frame's IsInLight and
        // InLightCount.
        DetectLightInReach();
        FSM.Update();


        if (IsLocalPlayer)
        {
            //show the map while map input is pressed
            if (MyInput.Map)
            {
                PlayerCam.DisplayMap = true;
            }
            else
            {
                PlayerCam.DisplayMap = false;
            }

            //leave out the building, so the builder can see what he's doing
            if (IsHuman && !StateHuman.IsBuilding)
            {
                UpdateFOV();
            }



        }


        // Once an id is known the object name carries it, for both the local and the network copy.
        if (NetworkObject != null && NetworkID != null)
        {
            if (NetworkObject.isMine)
            {
                name = "Local player:" + NetworkID.id;
            }
            else
            {
                name = "Network player:" + NetworkID.id;
            }
        }



    }

    /// <summary>
    /// Counts point lights in reach other than the own lantern, plus each other human who is not
    /// building and whose frustum contains this collider. For example, two street point lights and
    /// one watching villager give InLightCount 3 and IsInLight true; a spot light alone leaves both
    /// at false and 0.
    /// </summary>
    void DetectLightInReach()
    {
        IsInLight = false;
        InLightCount = 0;
        foreach (Light light in lightDetector.LightsInReach)
        {
            if (light.gameObject == Lantern) continue;
            //if its an IN-WORLD light, not a spot light, then the player is in light.
            if (light.type == LightType.Point)
            {
                IsInLight = true;
                InLightCount++;
            }
        }

        foreach (Player player in otherPlayers)
        {
            if (player.IsHuman && player.IsObjectInFoV(collider) && !player.StateHuman.IsBuilding)
            {
                IsInLight = true;
                InLightCount++;
            }
        }
    }

    /// <summary>
    ///     Called to update the Rigidbodies. 
    /// </summary>
    void FixedUpdate()
    {
        // Only the owner builds moves; remote copies take the else branch and replay received
        // moves.
        if (IsLocalPlayer)
        {
            Movement = Vector3.zero;

            // A null move means there is nothing to apply or send this step.
            MoveInfo buildMoveInfo = FSM.BuildMoveInfo();
            if (buildMoveInfo != null)
            {
                FSM.FixedUpdate(buildMoveInfo);
            }

            if (characterController.enabled)
            {
                // Gravity is applied as a per-step displacement: with gravity (0, -9.81, 0) and a
                // 0.02 s step, about 0.2 units down each physics step.
                characterController.Move(Physics.gravity * Time.fixedDeltaTime);
            }

            // The local switch runs first, then peers are told to run the same RFC method; the
            // guards inside those methods make a repeated call change nothing.
            if (MyInput.ShiftPressed && IsLocalPlayer && !IsGrabbing && IsConverted)
            {
                if (IsHuman)
                {
                    
                    SwitchToShadeState();
                    NetworkObject.Send(GlobalNames.RFCFUNCTIONS.SwitchToShadeState, Target.Others);
                }
                else if (IsShade)
                {
                    SwitchToHumanState();
                    NetworkObject.Send(GlobalNames.RFCFUNCTIONS.SwitchToHumanState, Target.Others);
                }
            }

            if (MyInput.PingPressed)
            {
                PingPressed();
            }
            
            if (buildMoveInfo != null)
            {
                // The move is sent only after it has been applied locally above.
                NetworkObject.SendQuickly(GlobalNames.RFCFUNCTIONS.NetworkMove, Target.Others, new object[] { buildMoveInfo.Serialize() });
            }





        }
        else
        {
            // Each queued move is followed by one gravity step, matching the local path. The queue
            // is emptied even when the controller is disabled, so moves received while dead are
            // dropped.
            if (characterController.enabled)
            {
                foreach (MoveInfo moveinfo in networkedMoves)
                {
                    FSM.FixedUpdate(moveinfo);
                    characterController.Move(Physics.gravity * Time.fixedDeltaTime);
                }
            }
            networkedMoves.Clear();
        }

    }

    void LateUpdate()
    {
        FSM.LateUpdate();
    }

    [RFC (GlobalNames.RFCFUNCTIONS.NetworkMove)]
    void NetworkMove(object[] objList)
    {
        // The single argument is the byte array produced by MoveInfo.Serialize on the owner.
        networkedMoves.Enqueue(MoveInfo.Unserialize((byte[])objList[0]));
    }

    /// <summary>
    /// Other players inside this camera's frustum go to the default layer and fade in; the rest go
    /// to the invisible layer.
    /// </summary>
    void UpdateFOV()
    {
        //show the other players that are in view
        foreach (Player player in otherPlayers)
        {
            if (IsObjectInFoV(player.collider))
            {
                player.gameObject.layer = DefaultLayer;
                player.objectFader.FadeIn();
            }
            else
            {
                player.gameObject.layer = InvisibleLayer;
            }

        }


    }

    [RFC (GlobalNames.RFCFUNCTIONS.SwitchToShadeState)]
    public void SwitchToShadeState()
    {
        try
        {
            // Ignored while grabbing or already a shade; exceptions are logged instead of escaping
            // the RFC.
            if (FSM.GlobalState == StateNotGrabbing && FSM.CurrentState != StateShade)
            {
                SwitchMesh(PlayerType.SHADE);
                FSM.ChangeState(StateShade);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        
    }

    [RFC (GlobalNames.RFCFUNCTIONS.SwitchToHumanState)]
    public void SwitchToHumanState()
    {
        // Same guard as the shade switch, so repeated calls leave the state unchanged.
        if (FSM.GlobalState == StateNotGrabbing && FSM.CurrentState != StateHuman)
        {
            SwitchMesh(PlayerType.VILLAGER);
            FSM.ChangeState(StateHuman);
        }        
    }

    void PingPressed()
    {
        // Target.All includes this instance, so the ping also shows and sounds for the sender.
        NetworkObject.Send(GlobalNames.RFCFUNCTIONS.SendPing, Target.All);
    }

    [RFC (GlobalNames.RFCFUNCTIONS.SendPing)]
    void ShowPing()
    {
        PlayerCam.AddPing(gameObject);
        sfx.Play(sfx.ping);
    }

    public void ShowFootstep()
    {
        if (footstepPrefab != null)
            Instantiate(footstepPrefab, transform.position + new Vector3(0, 0.1f, 0), new Quaternion());
    }

    //Conditions for when the player can grab another player
    public bool CanDragHuman()
    {
        //check velocity and shade state
        if (!IsGrabbing && IsShade)
            return true;
        else
            return false;
    }

    /// <summary>
    /// A grabbed Player enters its grabbed state with this player recorded as grabber; any object,
    /// player or not, becomes the grabbing target while this player switches its global state to
    /// grabbing.
    /// </summary>
    public void Grab(GameObject grabObject)
    {
        Player playerScript = grabObject.GetComponent<Player>();
        if (playerScript != null)
        {
            playerScript.StateGrabbed.GrabbingPlayer = this;
            playerScript.FSM.ChangeState(playerScript.StateGrabbed);
        }

        StateGrabbing.GrabbedObject = grabObject;
        FSM.ChangeGlobalState(StateGrabbing);
    }

    /// <summary>
    /// Peers receive either [own id, grabbed id] or just [own id], and UngrabNetwork tells the two
    /// apart by length.
    /// </summary>
    public void UnGrab(Player grabbedPlayer)
    {
        
        if (grabbedPlayer!= null)
        {
            grabbedPlayer.FSM.ChangeState(grabbedPlayer.StateHuman);
        }
        FSM.ChangeGlobalState(StateNotGrabbing);
        NetworkObject.Send(GlobalNames.RFCFUNCTIONS.Ungrab, Target.Others, grabbedPlayer != null ? new object[] { NetworkID.id, grabbedPlayer.NetworkID.id } : new object[] { NetworkID.id });
    }

    [RFC (GlobalNames.RFCFUNCTIONS.Ungrab)]
    void UngrabNetwork(object[] objs)
    {
        // The RFC runs on the grabber's copy, since it is sent through the grabber's
        // NetworkObject; the second id locates the released player in the city.
        if (objs.Length > 1)
        {
            int grabbedID = (int)objs[1];
            TNPlayer grabbedTNPlayer = new TNPlayer(grabbedID);
            Player grabbedPlayer = city.FindPlayerByTNPlayer(grabbedTNPlayer);
            grabbedPlayer.FSM.ChangeState(grabbedPlayer.StateHuman);
        }
        FSM.ChangeGlobalState(StateNotGrabbing);
    }

    /// <summary>
    /// Attacks are refused while grabbing or while the trigger is still active.
    /// </summary>
    public void Attack()
    {
        if (FSM.GlobalState != StateGrabbing && !attackTrigger.Active)
        {
            attackTrigger.Activate();
        }
    }

    /// <summary>
    /// GetComponentInChildren skips inactive objects, so anim and objectFader are fetched again
    /// after the swap to get the components under the mesh now shown.
    /// </summary>
    public void SwitchMesh(PlayerType type)
    {
        if (currentMesh != null)
        {
            currentMesh.SetActive(false);
        }

        switch (type)
        {
            case PlayerType.VILLAGER:
                currentMesh = MeshVillager;
                break;
            case PlayerType.SHADE:
                currentMesh = MeshShade;
                break;
        }

        currentMesh.SetActive(true);

        anim = GetComponentInChildren<Animation>();
        objectFader = GetComponentInChildren<ObjectFader>();

        if (Particles_SwitchForms)
        {
            // Stopping first makes a still running effect restart from its beginning.
            if (Particles_SwitchForms.isPlaying)
            {
                Particles_SwitchForms.Stop();
            }

            Particles_SwitchForms.Play();
        }

    }

    /// <summary>
    /// The optional first element is the id of a player whose global state is reset to not grabbing
    /// before this player turns shade.
    /// </summary>
    [RFC (GlobalNames.RFCFUNCTIONS.ConvertedToShade)]
    public void ConvertedToShade(object[] objs)
    {
        if (objs.Length > 0)
        {
            Player p = city.FindPlayerByTNPlayerID((int)objs[0]);
            p.FSM.ChangeGlobalState(p.StateNotGrabbing);
        }
        FSM.ChangeState(StateShade);
    }

    /// <summary>
    /// True when the collider's bounding box lies at least partly inside the frustum from the last
    /// Update.
    /// </summary>
    public bool IsObjectInFoV(Collider objectCollider)
    {
        return GeometryUtility.TestPlanesAABB(frustrum, objectCollider.bounds);
    }

    void OnDestroy()
    {
        Messenger<Transform>.RemoveListener("Player created", UpdatePlayerList);
    }

    /// <summary>
    /// Rebuilds the list from city.Players without this player, then the local player re-sends its
    /// id so newly created copies learn it.
    /// </summary>
    void UpdatePlayerList(Transform transform)
    {
        if (otherPlayers == null)
        {
            otherPlayers = new System.Collections.Generic.List<Player>();
        }

        otherPlayers.Clear();

        for (int i = 0; i < city.Players.Count; i++)
        {
            if (city.Players[i] == this)
                continue;

            otherPlayers.Add(city.Players[i]);
        }

        if (IsLocalPlayer)
        {
            // Only the id is sent here, which is all SetTNPlayerID reads.
            NetworkObject.Send(GlobalNames.RFCFUNCTIONS.SetPlayerID, Target.Others, new object[] { NetworkID.id });
        }
        
    }

    [RFC (GlobalNames.RFCFUNCTIONS.SetPlayerID)]
    void SetTNPlayerID(object[] objs)
    {
        // A new TNPlayer is built from the id alone; the naming in Update and the city lookups use
        // it.
        TNPlayer id = new TNPlayer((int)objs[0]);
        NetworkID = id;
    }

    /// <summary>
    /// Sound and particle changes happen only on the calling instance, while Target.All makes every
    /// copy, this one included, run NetworkShadeDeath.
    /// </summary>
    public void ShadeDeath()
    {
        if (IsLocalPlayer)
            PlayerTips.Tips.ShowHint(PlayerTips.Messages.Dead);
        
        sfx.Play(sfx.shadeDeath);
        Particles_ShadeHurt.enableEmission = false;
        NetworkObject.Send(GlobalNames.RFCFUNCTIONS.OnShadeDeath, Target.All);
    }

    [RFC(GlobalNames.RFCFUNCTIONS.OnShadeDeath)]
    void NetworkShadeDeath()
    {
        // Collider, controller and mesh are turned off; Respawn re-enables the collider and
        // controller.
        FSM.ChangeState(StateDeadShade);
        IsDead = true;
        collider.enabled = false;
        characterController.enabled = false;
        currentMesh.SetActive(false);        
    }

    /// <summary>
    /// The chosen spawn area is sent by its TNObject uid so every peer can find the same area.
    /// </summary>
    public void ShadeRespawn()
    {
        ShadeSpawnArea saa = city.FindShadeSpawnPoint(this);
        NetworkObject.Send(GlobalNames.RFCFUNCTIONS.OnShadeRespawn, Target.All, saa.GetComponent<TNObject>().uid);
    }

    [RFC (GlobalNames.RFCFUNCTIONS.OnShadeRespawn)]
    void NetworkShadeRespawn(object[] objs)
    {
        // Only x and z come from the spawn area; the player's height is kept.
        uint networkid = (uint)objs[0];
        ShadeSpawnArea saa = city.FindShadeSpawnByNetworkID(networkid);
        transform.position = new Vector3(saa.transform.position.x, transform.position.y, saa.transform.position.z);
        Respawn();
        FSM.ChangeState(StateShade);
    }

    private string IsNull(object obj)
    {
        return obj == null ? "null" : "not-null";
    }

    public void SetRendering(bool render)
    {
        currentMesh.SetActive(render);
    }

    [RFC (GlobalNames.RFCFUNCTIONS.AskForBuildingPermission)]
    public void AskForBuildingPermission(object[] objs)
    {
        // Finds the lamp by id and answers every peer: building is allowed only when nobody is
        // building there and the lamp is not in the Large state.
        int lampID = (int)objs[0];
        LampPoint point = null;
        foreach (LampPoint lampPoint in city.LampPoints)
        {
            if (lampPoint.LampID == lampID)
            {
                point = lampPoint;
                break;
            }
        }
        //restriction that only one village can build at a time
        if (!point.IsBuilding && point.state != LampState.Large)
        {
            NetworkObject.Send(GlobalNames.RFCFUNCTIONS.LampBuildAnswer, Target.All, lampID, true);
        }
        else
        {
            NetworkObject.Send(GlobalNames.RFCFUNCTIONS.LampBuildAnswer, Target.All, lampID, false);
        }
    }

    [RFC (GlobalNames.RFCFUNCTIONS.LampBuildAnswer)]
    void LampBuildAnswer(object[] objs)
    {
        int lampID = (int)objs[0];
        bool success = (bool)objs[1];
        if (success)
        {
            // List.Find returns the first lamp with the matching id.
            LampPoint lampBuildTarget = city.LampPoints.Find(point => point.LampID == lampID);
            StateHuman.BuildingAllowed(this, lampBuildTarget);
        }
    }

    /// <summary>
    /// Sets every descendant's layer but not the parent's own.
    /// </summary>
    private void ChangeLayersRecursively(Transform parent, int layer)
    {
        int childCount = parent.GetChildCount();
        for (int i = 0; i < childCount; i++)
        {
            parent.GetChild(i).gameObject.layer = layer;
            ChangeLayersRecursively(parent.GetChild(i), layer);
        }
    }

    public enum ControlScheme
    {
        Mouse,
        Gamepad
    }

    /// <summary>
    /// Only acts in shade form; the first system's emission stands for all, so nothing is touched
    /// when it already matches.
    /// </summary>
    public void SetShadeParticles(bool state)
    {
        if (IsShade)
        {
            if (ShadeParticles[0].enableEmission == state)
                return;

            ShadeParticles.ForEach(p => p.enableEmission = state);
        }
    }
}
