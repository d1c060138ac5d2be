// The London level and its prefabs, built in code as the Unity scene held them. Art and sounds are blank placeholders:
// a name with a size or a length.
using System;
using UnityEngine;

/// <summary>
/// Build creates every object and prefab of the level at its final place, using the helper methods
/// below. The public points fix where it puts the spawn points, lamps, shade areas, the building
/// and the ambience zone.
/// </summary>
public static class London
{
    /// <summary>
    /// Four player spawn points, one at each corner of a 12 by 12 square around the origin.
    /// </summary>
    public static readonly Vector3[] SpawnPoints = { new Vector3(-6, 0, -6), new Vector3(6, 0, -6), new Vector3(-6, 0, 6), new Vector3(6, 0, 6) };
    /// <summary>
    /// Six lamp points in two rows of three, at z -20 and z 20, set 20 apart on x. LampPoint raises
    /// each lamp's trigger 1 above its point.
    /// </summary>
    public static readonly Vector3[] LampPoints = { new Vector3(-20, 0, -20), new Vector3(0, 0, -20), new Vector3(20, 0, -20),
        new Vector3(-20, 0, 20), new Vector3(0, 0, 20), new Vector3(20, 0, 20) };
    // 8 from a lamp point: lit by a medium or large lamp there, or by a villager's lantern
    public static readonly Vector3[] ShadeSpawnAreas = { new Vector3(-20, 0, -12), new Vector3(20, 0, 12) };
    /// <summary>
    /// Centre of the building. With its 6-high box, this puts the base at y 0, on the top surface
    /// of the ground.
    /// </summary>
    public static readonly Vector3 Building = new Vector3(0, 3, -10);
    /// <summary>
    /// Centre of the ambience trigger. Its 8 by 4 by 8 box spans x -19 to -11 and z -4 to 4.
    /// </summary>
    public static readonly Vector3 AmbienceZone = new Vector3(-15, 0, 0);

    public static void Build()
    {
        // The ground's 1-high box, centred at y -0.5, has its top at y 0, the height everything
        // else rests on. It covers x and z from -50 to 50, and it is solid, not a trigger.
        GameObject ground = Box("Ground", null, new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100), false);
        Show(ground);

        // A solid 8 by 6 by 2 box spanning x -4 to 4, y 0 to 6 and z -11 to -9.
        GameObject building = Box("Building", null, Building, new Vector3(8, 6, 2), false);
        // NameToLayer gives -1 when no layer has that name. The layer set here also feeds the
        // camera's detection mask below.
        building.layer = LayerMask.NameToLayer("Building");
        Show(building);

        GameObject environment = new GameObject("EnvironmentLight");
        environment.tag = GlobalNames.TAG.EnvironmentLight;
        // A directional light lights by direction only, so its object is left at the origin.
        Light sun = environment.AddComponent<Light>();
        sun.type = LightType.Directional;
        sun.intensity = 0.5f;

        foreach (Vector3 p in SpawnPoints)
        {
            // AddComponent returns the new SpawnPoint, and its transform is the new object's, so
            // this moves the object itself.
            new GameObject("SpawnPoint").AddComponent<SpawnPoint>().transform.position = p;
        }

        // x runs -4, -2, 0, 2, 4 and z runs -2, 2, since the next step, 6, is past 2. That makes
        // ten items.
        for (int x = -4; x <= 4; x += 2)
        {
            for (int z = -2; z <= 2; z += 4)
            {
                // Unit cubes centred at y 0.5 sit on the ground. Their colliders are triggers, so
                // they don't block movement.
                GameObject item = Box("Item", null, new Vector3(x, 0.5f, z), Vector3.one, true);
                item.tag = "Item";
                Show(item);
            }
        }

        // All four lamp materials use this one shader, each through its own Material.
        Shader lampShader = Shader.Find(GlobalNames.SHADERS.YDependentAlpha);
        GameObject[] lampModels = new GameObject[4];
        // The order matters: LampPoint reads models[0] to [3] as empty, small, medium and large,
        // matching LampState's values 0 to 3.
        string[] lampNames = { "EmptyLamp", "SmallLamp", "MediumLamp", "LargeLamp" };
        for (int i = 0; i < 4; i++)
        {
            lampModels[i] = new GameObject(lampNames[i]);
            lampModels[i].AddComponent<MeshRenderer>().material = new Material(lampShader);
            Engine.MakePrefab(lampModels[i]);
        }
        foreach (Vector3 p in LampPoints)
        {
            // Every lamp point is handed the same four model objects; none is copied here.
            LampPoint(p, lampModels);
        }

        foreach (Vector3 p in ShadeSpawnAreas)
        {
            // A 4 by 1 by 4 trigger box centred on each shade spawn point, with its particle child
            // at the box's centre.
            GameObject area = Box("ShadeSpawnArea", null, p, new Vector3(4, 1, 4), true);
            area.tag = GlobalNames.TAG.ShadeSpawn;
            area.AddComponent<TNObject>();
            area.AddComponent<ShadeSpawnArea>();
            Particles("SpawnParticles", area.transform);
        }

        GameObject zone = Box("AmbienceZone", null, AmbienceZone, new Vector3(8, 4, 8), true);
        AmbienceTrigger trigger = zone.AddComponent<AmbienceTrigger>();
        // A 30-second clip. The ambience player below gets this same AudioClip object as Drums1.
        trigger.Clip = Clip("Drums1", 30);
        trigger.onStay = true;

        // A solid 100 by 0.1 by 100 plate at y 5, matching the ground's extent. The building box
        // reaches y 6, so its top unit rises through the plate.
        GameObject fog = Box("FogPlane", null, new Vector3(0, 5, 0), new Vector3(100, 0.1f, 100), false);
        fog.layer = LayerMask.NameToLayer(GlobalNames.LAYER.FOW);
        Show(fog);
        fog.AddComponent<FogOfWar>();
        // x and z each take -25 and then 25, because adding 50 ends the loop. So four 50 by 50
        // tiles at y 5.5 cover the ground's 100 by 100 exactly; for example, the tile at (-25,
        // -25) spans -50 to 0 on both axes.
        for (int x = -25; x <= 25; x += 50)
        {
            for (int z = -25; z <= 25; z += 50)
            {
                GameObject tile = Box("FogTile", null, new Vector3(x, 5.5f, z), new Vector3(50, 0.1f, 50), false);
                tile.layer = fog.layer;
                Show(tile);
                tile.AddComponent<FOWTile>().FadeOutSeconds = 1;
            }
        }

        GameObject cameraObject = new GameObject("Main Camera");
        cameraObject.tag = GlobalNames.TAG.MainCamera;
        // No rotation is set, so the camera keeps the identity rotation and looks along +z from 12
        // up and 9 back.
        cameraObject.transform.position = new Vector3(0, 12, -9);
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<DepthOfFieldScatter>();
        cameraObject.AddComponent<NoiseEffect>();
        cameraObject.AddComponent<ScreenOverlay>();
        PlayerCam cam = cameraObject.AddComponent<PlayerCam>();
        // One bit for the building's layer; layer 8, for example, would give 256. Of the objects
        // built here, only the building is put on that layer.
        cam.LayersDetected = 1 << building.layer;
        cam.PingTexture = Texture("Ping", 64, 64);
        cam.MapTexture = Texture("Map", 1024, 1024);

        // Registered under the same string as the texture's name.
        Engine.RegisterResource("ButtonKeys/Space", Texture("ButtonKeys/Space", 64, 32));
        // A standalone pick-up box 30 along z, past the lamp row at z 20. It becomes a prefab
        // registered as "PickUpBox", apart from the PickUpBox child that the player prefab
        // carries.
        GameObject pickUpBox = Box("PickUpBox", null, new Vector3(0, 0.5f, 30), Vector3.one, true);
        Show(pickUpBox);
        pickUpBox.AddComponent<PickUpBox>();
        Engine.MakePrefab(pickUpBox);
        Engine.RegisterResource("PickUpBox", pickUpBox);

        GameObject player = PlayerPrefab();
        // TNManager.Create finds a prefab by its index in this array and sends that index. The
        // player, the only entry, is therefore index 0, and each process must hold the same array
        // for the index to name the same prefab.
        TNManager.objects = new GameObject[] { player };

        GameObject game = new GameObject("Game");
        game.tag = GlobalNames.TAG.Game;
        City city = game.AddComponent<City>();
        city.PlayerPrefab = player;
        city.StartGameButton = Texture("StartGameButton", 300, 100);
        game.AddComponent<Game>();
        game.AddComponent<TNObject>();
        PlayerTips tips = game.AddComponent<PlayerTips>();
        tips.hintTexture = Texture("Hint", 250, 80);
        tips.hintSound = Clip("Hint", 1);
        AmbiencePlayer ambience = game.AddComponent<AmbiencePlayer>();
        ambience.Menu1 = Clip("Menu1", 60);
        ambience.Menu2 = Clip("Menu2", 60);
        ambience.Ambience1 = Clip("Ambience1", 60);
        ambience.Ambience2 = Clip("Ambience2", 60);
        ambience.Ambience3 = Clip("Ambience3", 60);
        ambience.Ambience4 = Clip("Ambience4", 60);
        ambience.Dragged = Clip("Dragged", 30);
        // Shares the trigger's clip object instead of making a second Drums1 clip.
        ambience.Drums1 = trigger.Clip;
        ambience.Drums2 = Clip("Drums2", 30);
        ambience.Victory = Clip("Victory", 10);
        ambience.Defeat = Clip("Defeat", 10);
        ambience.Theme = Clip("Theme", 20);
        game.AddComponent<TestSpawn>();
    }

    /// <summary>
    /// Builds one lamp point: a trigger area, a point light with a matching trigger sphere and a
    /// hittable part, two particle children, and a LampPoint component given the four shared
    /// models.
    /// </summary>
    static void LampPoint(Vector3 position, GameObject[] models)
    {
        // The 6 by 2 by 6 trigger is raised by 1, so its base sits at the point's height. For a
        // point at y 0 it spans y 0 to 2, and 3 units each way on x and z.
        GameObject root = Box("LampPoint", null, position + new Vector3(0, 1, 0), new Vector3(6, 2, 6), true);
        root.tag = GlobalNames.TAG.LampArea;
        root.AddComponent<TNObject>();
        root.AddComponent<ParticleSystem>();

        GameObject lightObject = new GameObject("Light");
        lightObject.transform.parent = root.transform;
        // 2 above the root's centre, which is 3 above the lamp point.
        lightObject.transform.localPosition = new Vector3(0, 2, 0);
        lightObject.tag = GlobalNames.TAG.GameplayLight;
        lightObject.layer = LayerMask.NameToLayer(GlobalNames.LAYER.GameplayLight);
        Light light = lightObject.AddComponent<Light>();
        light.type = LightType.Point;
        // The light's range and the trigger sphere's radius are both 5, so the trigger covers the
        // same ball the light reaches.
        light.range = 5;
        SphereCollider sphere = lightObject.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        sphere.radius = 5;
        // [0] the part a shade hits, at a shade's height; [1] the light sphere
        Box("DestroyableLight", lightObject.transform, new Vector3(0, -2, 0), new Vector3(1, 2, 1), false).AddComponent<DestroyableLight>();
        // Centred on the light and given a renderer, but no collider.
        GameObject lightSphere = new GameObject("LightSphere");
        lightSphere.transform.parent = lightObject.transform;
        lightSphere.transform.localPosition = Vector3.zero;
        Show(lightSphere);

        // Both particle children sit at the root's origin, 1 above the lamp point.
        Particles(GlobalNames.NAME.Particles_Sparks, root.transform);
        Particles(GlobalNames.NAME.Particles_Glimmer, root.transform);

        LampPoint lamp = root.AddComponent<LampPoint>();
        // The indices follow the order of lampNames in Build.
        lamp.EmptyLamp = models[0];
        lamp.SmallLamp = models[1];
        lamp.MediumLamp = models[2];
        lamp.LargeLamp = models[3];
    }

    /// <summary>
    /// Builds the player prefab: one object that holds both the villager and the shade meshes, a
    /// lantern with its own view, trigger boxes, and the scripts with their sounds.
    /// </summary>
    static GameObject PlayerPrefab()
    {
        GameObject player = new GameObject("Player");
        player.tag = GlobalNames.TAG.Player;
        CharacterController controller = player.AddComponent<CharacterController>();
        // A height of 2 centred 1 up puts the capsule from the player's origin to y 2, so the
        // origin is at the feet.
        controller.height = 2;
        controller.radius = 0.5f;
        controller.center = new Vector3(0, 1, 0);

        GameObject villager = Mesh(GlobalNames.NAME.MeshVillager, player.transform, "Villager_Run_Forward", "Villager_Run_Backwards",
            "Villager_Run_Right", "Villager_Run_Left", "Villager_Idle", "Villager_Building", "Villager_Dragged");
        // Every object here is still at the world origin when it is parented, so the hip ends up
        // at the villager's origin.
        GameObject hip = new GameObject("Hip");
        hip.transform.parent = villager.transform;
        GameObject shade = Mesh(GlobalNames.NAME.MeshShade, player.transform, GlobalNames.ANIM.ShadeRun, GlobalNames.ANIM.ShadeIdle,
            GlobalNames.ANIM.ShadeAttack, GlobalNames.ANIM.ShadeGrab, GlobalNames.ANIM.ShadeDrag);
        Particles(GlobalNames.NAME.Particles_Black, shade.transform);
        // In the prefab, only the villager mesh is left active.
        shade.SetActive(false);

        GameObject lantern = new GameObject("Lantern");
        lantern.transform.parent = player.transform;
        lantern.transform.localPosition = new Vector3(0, 1.5f, 0);
        lantern.tag = GlobalNames.TAG.GameplayLight;
        Light spot = lantern.AddComponent<Light>();
        spot.type = LightType.Spot;
        // Range 10 with a 60-degree cone. The trigger sphere below repeats the 10, and the view
        // camera's far plane and field of view repeat the 10 and the 60.
        spot.range = 10;
        spot.spotAngle = 60;
        SphereCollider reach = lantern.AddComponent<SphereCollider>();
        reach.isTrigger = true;
        reach.radius = 10;

        GameObject eye = new GameObject("LanternView");
        eye.transform.parent = player.transform;
        eye.transform.localPosition = new Vector3(0, 1.5f, 0);
        Camera view = eye.AddComponent<Camera>();
        view.fieldOfView = 60;
        // Aspect 1 gives a square view, so the horizontal angle equals the vertical 60.
        view.aspect = 1;
        view.nearClipPlane = 0.3f;
        view.farClipPlane = 10;
        // Unity doesn't draw a disabled camera each frame; it renders only when Render is called
        // on it.
        view.enabled = false;

        // These 1 by 2 by 1 triggers, centred 1 up, fill the same height as the controller's
        // capsule, y 0 to 2.
        Box("LampDetector", player.transform, new Vector3(0, 1, 0), new Vector3(1, 2, 1), true).AddComponent<LampDetector>();
        Box("Inventory", player.transform, new Vector3(0, 1, 0), new Vector3(1, 2, 1), true).AddComponent<Inventory>();
        Box("LightDetector", player.transform, new Vector3(0, 1, 0), new Vector3(1, 2, 1), true).AddComponent<LightDetector>();
        // Sits 1 ahead of the player. Its collider starts turned off, so it reports no trigger
        // contacts until it is enabled.
        GameObject pickUp = Box("PickUpBox", player.transform, new Vector3(0, 1, 1), new Vector3(1, 2, 1), true);
        pickUp.AddComponent<PickUpBox>();
        pickUp.collider.enabled = false;
        // A 1.5 by 2 by 1.5 box centred 1.2 ahead, so it reaches from 0.45 to 1.95 in front and
        // 0.75 to each side.
        Box(GlobalNames.NAME.AttackTrigger, player.transform, new Vector3(0, 1, 1.2f), new Vector3(1.5f, 2, 1.5f), true).AddComponent<AttackTrigger>();
        Box("PlayerTrigger", player.transform, new Vector3(0, 1, 0), new Vector3(1, 2, 1), true).tag = "PlayerTrigger";
        Particles(GlobalNames.NAME.Particles_ShadeHurt, player.transform);
        Particles(GlobalNames.NAME.Particles_SwitchForms, player.transform);

        Player script = player.AddComponent<Player>();
        script.HumanHip = hip.transform;
        script.MouseCollision = 1 << LayerMask.NameToLayer(GlobalNames.LAYER.Default);
        // The footstep prefab is a separate root object with its own renderer, not a child of the
        // player.
        GameObject footstep = new GameObject("Footstep");
        Show(footstep);
        footstep.AddComponent<Footstep>();
        Engine.MakePrefab(footstep);
        script.footstepPrefab = footstep;
        player.AddComponent<TNObject>();
        player.AddComponent<MInput>();
        player.AddComponent<Grabbable>();
        SoundFXPlayer sfx = player.AddComponent<SoundFXPlayer>();
        foreach (string name in new[] { "click", "ping", "attack", "grab", "transformation", "dragged", "pickUp", "building",
            "buildingComplete", "shadeDamage", "shadeDeath", "shadeBreathe1", "shadeBreathe2", "shadeBreathe3" })
        {
            // GetField finds a public field by its exact name, case included, and returns null if
            // there is none. Each listed name must therefore match a SoundFXPlayer field, or
            // SetValue throws a NullReferenceException. Each field gets a 1-second clip named like
            // it.
            typeof(SoundFXPlayer).GetField(name).SetValue(sfx, Clip(name, 1));
        }
        // 0.4 seconds is 17640 samples at 44100 Hz.
        sfx.footstep = Clip("footstep", 0.4f);

        Engine.MakePrefab(player);
        return player;
    }

    /// <summary>
    /// Makes a named, rendered child at its parent's origin. Its one Animation component holds a
    /// 1-second clip for each name, and an ObjectFader is added last.
    /// </summary>
    static GameObject Mesh(string name, Transform parent, params string[] clips)
    {
        GameObject mesh = new GameObject(name);
        mesh.transform.parent = parent;
        mesh.transform.localPosition = Vector3.zero;
        Show(mesh);
        Animation animation = mesh.AddComponent<Animation>();
        foreach (string clipName in clips)
        {
            AnimationClip clip = new AnimationClip();
            clip.name = clipName;
            clip.length = 1;
            // the attack and the grab play once, the others loop
            bool once = clipName == GlobalNames.ANIM.ShadeAttack || clipName == GlobalNames.ANIM.ShadeGrab;
            clip.wrapMode = once ? WrapMode.Once : WrapMode.Loop;
            // The clip is stored under the same string as its name, so it can be played by that
            // name.
            animation.AddClip(clip, clipName);
        }
        mesh.AddComponent<ObjectFader>();
        return mesh;
    }

    /// <summary>
    /// A parent makes the position local to that parent; without one it is a world position. The
    /// size is the whole box, not half of it, so a 1-high box centred at y -0.5 spans -1 to 0.
    /// </summary>
    static GameObject Box(string name, Transform parent, Vector3 position, Vector3 size, bool trigger)
    {
        GameObject box = new GameObject(name);
        if (parent != null)
        {
            box.transform.parent = parent;
            box.transform.localPosition = position;
        }
        else
        {
            box.transform.position = position;
        }
        BoxCollider collider = box.AddComponent<BoxCollider>();
        collider.size = size;
        collider.isTrigger = trigger;
        return box;
    }

    static void Show(GameObject go)
    {
        // Each call makes a new Material, so no two objects share one, and the shader is looked up
        // by name on every call.
        go.AddComponent<MeshRenderer>().material = new Material(Shader.Find(GlobalNames.SHADERS.Diffuse));
    }

    static void Particles(string name, Transform parent)
    {
        GameObject particles = new GameObject(name);
        particles.transform.parent = parent;
        particles.transform.localPosition = Vector3.zero;
        particles.AddComponent<ParticleSystem>();
    }

    static Texture2D Texture(string name, int width, int height)
    {
        Texture2D texture = new Texture2D(width, height);
        texture.name = name;
        return texture;
    }

    static AudioClip Clip(string name, float seconds)
    {
        // The length in samples is the seconds times the 44100 Hz rate, cut to an int: 30 seconds
        // gives 1,323,000 samples. The clip is mono, not 3D and not streamed.
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false, false);
    }
}
