/// <summary>
/// Central string and byte constants that other scripts compare against Unity object names, tags,
/// layers, shader names, animation clip names, scene names and network call IDs. Because they are
/// const, each value is compiled into the code that uses it and must match the name set up in the
/// Unity project exactly. A mismatch only shows up as a comparison or lookup that fails at run
/// time.
/// </summary>
public class GlobalNames 
{
	/// <summary>
	/// Child object names; LampPoint picks its particle systems by comparing GameObject.name
	/// against the particle entries here.
	/// </summary>
	public class NAME
	{
		//OBJECTS
		public const string AttackTrigger = "AttackTrigger";

		public const string MeshVillager = "MeshVillager";
		public const string MeshShade = "MeshShade";

		public const string Particles_SwitchForms = "Particles_Black_Transform";
        public const string Particles_ShadeHurt = "ShadeHurtParticlesystem";

        public const string Particles_Sparks = "Particles_Sparks";
        public const string Particles_Glimmer = "Particles_Glimmer";
        public const string Particles_Black = "Particles_Black_Shade";
    }
	/// <summary>
	/// Tag strings compared against component tags, as LampPoint does with GameplayLight when it
	/// looks for its light trigger collider.
	/// </summary>
	public class TAG
	{
		public const string Default = "Default";

		public const string Lamppost 	= "Lamppost";
		public const string Player 		= "Player";
		public const string GameplayLight		= "GameplayLight";
		public const string PickUpHitbox		= "PickUpHitbox";
		public const string Game 		= "Game";
		public const string ShadeSpawn 	= "ShadeSpawn";
		public const string MainCamera 	= "MainCamera";
		public const string LampArea	= "LampArea";
		public const string HumanSpawn	= "HumanSpawn";
        public const string EnvironmentLight = "EnvironmentLight";

		public const string Server		= "Server";




	}
	/// <summary>
	/// Layer names; Default has the same text as TAG.Default, but the two are separate Unity
	/// settings.
	/// </summary>
	public class LAYER
	{
		public const string InvisibleToPlayer = "InvisibleToPlayer";
		public const string GameplayLight = "GameplayLight";
		public const string Player = "Player";
		public const string Default = "Default";
        public const string FOW = "FogOfWar";

	}
	/// <summary>
	/// Shader names as reported by Material.shader.name; _PercentBuilt is not a shader but a float
	/// property that LampPoint sets on YDependentAlpha materials to show build progress.
	/// </summary>
	public class SHADERS
	{
		public const string CustomColourToGray = "Custom/ColourToGray";
		public const string TransparentDiffuse = "Transparent/Diffuse";
		public const string TransparentBumpedDiffuse = "Transparent/BumpedDiffuse";
		public const string BumpedDiffuse = "BumpedDiffuse";
		public const string Diffuse = "Diffuse";



		public const string YDependentAlpha = "Custom/YDependentAlpha";

		public const string _PercentBuilt = "_PercentBuilt";
	}
	public class SOUND
	{
	}
	/// <summary>
	/// Animation clip names; the shade entries are looked up on the shade's Animation component, so
	/// they must equal the clip names there.
	/// </summary>
	public class ANIM
	{
		// HUMAN
		 //WALKING
		 public const string VillagerRunForward = "Villager_Run_Forward";
		 public const string VillagerRunBackwards = "Villager_Run_Backwards";
		 public const string VillagerRunRight = "Villager_Run_Right";
		 public const string VillagerRunLeft = "Villager_Run_Left";
		 
		 //IDLE
		 public const string VillagerIdle = "Villager_Idle";
		 
		 //BUILDING
		 public const string VillagerBuilding = "Villager_Building"; //Loop
		
		 public const string VillagerDragged  = "Villager_Dragged"; //LOOP
		 
		 // SHADE
		 //WALKING
		 public const string ShadeRun = "Run";
		 
		 //IDLE
		 public const string ShadeIdle = "Idle";
		 
		 //ATTACKING
		 public const string ShadeAttack = "Run_Attack";
		 
		 //GRAB
		 public const string ShadeGrab = "Shade_Grab";
		 
		 //DRAG
		 public const string ShadeDrag = "Shade_Drag";
		
	}

	public class EVENT
	{
		public const string Player_Visible = "player is visible";
        public const string Player_Created = "Player created";
	}

	/// <summary>
	/// Byte IDs shared by TNObject.Send and the RFC attribute, so sender and receiver must name the
	/// same constant. The values are all distinct and, being bytes, limited to 0 to 255.
	/// </summary>
	public class RFCFUNCTIONS
	{
		public const byte PlayerIsReady = 80;
		public const byte CreatePlayer = 81;
        public const byte PickPlayerForShade = 82;
        public const byte ConvertedToShade = 157;
		public const byte GotoState = 110;

		public const byte SetPlayerID = 130;

		public const byte NetworkMove = 123;
        public const byte Ungrab = 155;
        public const byte OnShadeDeath = 160;
        public const byte OnShadeRespawn = 161;


		public const byte SwitchToShadeState = 140;
		public const byte SwitchToHumanState = 141;

		//Lamps
		public const byte BuildLamp = 200;
        public const byte AskForBuildingPermission = 201;
        public const byte LampBuildAnswer = 202;
        public const byte LampStateSwitch = 203;
        public const byte ServerLampBuild = 204;
        public const byte LampAttacked = 205;
        public const byte SetLampID = 206;

		public const byte AskForGrabbingPermision = 150;
		public const byte GrabAnswer = 151;

        //Ping 
        public const byte SendPing = 60;
        public const byte SendFootstep = 61;
		
	}
    public class MAIN_MENU
    {
        public const string Intro = "Intro";
        public const string Main         ="Main";
        public const string Lobby        ="Lobby";
        public const string Waiting      ="Waiting";
        public const string JoinHost     ="Join/Host";
    }

    public class SCENES
    {
        public const string London = "London";
    }
}
