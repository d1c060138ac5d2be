/*
 * Tests of the jobs that a single process can show. Each test loads London through G, drives it
 * with simulated keys, mouse and time, and asserts on component state and on the text of
 * Engine.Show(). Times are simulated seconds of 50 engine steps, not real time. Job22 is the
 * exception: it checks the generic finite state machine directly, using states that log their
 * enters and exits.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// One test a job of JOBS.md that one process can show, run in this process as host.
public class Jobs
{
    static float Range(LampPoint l)
    {
        // This reads the range of the first Light under the lamp point; Job07 expects 8 at Medium.
        return l.GetComponentInChildren<Light>().range;
    }

    [Fact]
    public void Job01_HostStartsAndGetsAPlayerAtASpawnPoint()
    {
        G.Load(London.Build);
        // Before the click only the host is counted.
        Assert.Contains("\"Players: 1\"", Engine.Show());
        G.Click(640, 360);
        G.Run(0.1f);
        Vector3 p = G.Local.transform.position;
        Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
        Assert.Contains(London.SpawnPoints, s => s.x == p.x && s.z == p.z);
        Assert.DoesNotContain("Start game", Engine.Show());
    }

    [Fact]
    public void Job03_HostLightsAThirdOfTheLampsWithIds()
    {
        G.Load(London.Build);
        LampPoint[] lamps = G.All<LampPoint>();
        // Six lamp points, each with its own id, and a third of them, 2, start at Small.
        Assert.Equal(2, lamps.Count(l => l.state == LampState.Small));
        Assert.Equal(6, lamps.Select(l => l.LampID).Distinct().Count());
    }

    [Fact]
    public void Job06_VillagerPicksUpItemsUpToCapacity()
    {
        Player p = G.Shade(true);
        // Starting one item below capacity, the walk from (-4,-6) fills the inventory with a
        // single item. Of the items at x = -4, only the one at z = 2 must be left on the ground.
        p.inventory.ItemCount = p.inventory.MaxCapacity - 1;
        G.Put(p, -4, -6);
        Engine.SetMouse(640, 0);
        G.Hold(2, KeyCode.W);
        Assert.Equal(p.inventory.MaxCapacity, p.inventory.ItemCount);
        Assert.Equal(new[] { 2f }, GameObject.FindGameObjectsWithTag("Item").Where(i => i.transform.position.x == -4).Select(i => i.transform.position.z));
    }

    [Fact]
    public void Job07_VillagerBuildsALampStageByStage()
    {
        Player p = G.Shade(true);
        LampPoint lamp = G.All<LampPoint>().First(l => l.state == LampState.Empty);
        // Six items pay for two stages: the first Space takes 3, and after the second stage none
        // are left.
        p.inventory.ItemCount = 6;
        G.Put(p, lamp.transform.position.x, lamp.transform.position.z);
        G.Press(KeyCode.Space);
        Assert.True(lamp.IsBuilding);
        Assert.Equal(3, p.inventory.ItemCount);
        Assert.Contains("\"ButtonKeys/Space\"", Engine.Show());
        // After 5.1 s of steps the lamp has gone from Empty to Small, and local player 1 has heard
        // the building-complete sound.
        G.Run(5.1f);
        Assert.Equal(LampState.Small, lamp.state);
        Assert.Matches("Local player:1 .*sound .*buildingComplete", Engine.Show());
        G.Press(KeyCode.Space);
        G.Run(5.1f);
        Assert.Equal(LampState.Medium, lamp.state);
        Assert.Equal(8, Range(lamp));
        Assert.Equal(0, p.inventory.ItemCount);
    }

    [Fact]
    public void Job08_ShadePutsALampOutWithTwoAttacks()
    {
        Player p = G.Shade();
        LampPoint lamp = More.Lit();
        // The shade stands 1.5 units short of the lamp in z, and the identity rotation faces +z,
        // which points it at the lamp.
        G.Put(p, lamp.transform.position.x, lamp.transform.position.z - 1.5f);
        p.transform.rotation = Quaternion.identity;
        G.Press(KeyCode.Space);
        Assert.Matches("MeshShade .*anim .*Run_Attack", Engine.Show());
        // After the first attack the lamp is still Small; the second attack puts it out within 0.2
        // s.
        G.Run(1.1f);
        Assert.Equal(LampState.Small, lamp.state);
        G.Press(KeyCode.Space);
        G.Run(0.2f);
        Assert.Equal(LampState.Empty, lamp.state);
    }

    [Fact]
    public void Job09_ShadeDiesInLightAndRespawnsAtTheFurthestFreeArea()
    {
        Player p = G.Shade();
        LampPoint lamp = More.Lit();
        // Standing 2 units from a lit lamp kills the shade within 6 s, and its mesh leaves the
        // screen.
        G.Put(p, lamp.transform.position.x + 2, lamp.transform.position.z);
        Vector3 at = p.transform.position;
        G.Run(6);
        Assert.True(p.IsDeadShade);
        Assert.DoesNotContain("/MeshShade ", Engine.Show());
        // The shade returns after 10.2 more seconds at the spawn area furthest from where it died:
        // the areas are sorted by distance and Last is taken.
        G.Run(10.2f);
        Assert.True(p.IsShade);
        Vector3 far = London.ShadeSpawnAreas.OrderBy(a => Vector3.Distance(a, at)).Last();
        Assert.Equal(new[] { far.x, far.z }, new[] { p.transform.position.x, p.transform.position.z });
    }

    [Fact]
    public void Job13_RightMouseShowsTheMapWithMaterials()
    {
        Player p = G.Shade(true);
        p.inventory.ItemCount = 4;
        // While the right button is held, the map is drawn with the material count, here 4; after
        // release it is gone.
        Engine.SetKey(KeyCode.Mouse1, true);
        G.Run(0.1f);
        string s = Engine.Show();
        Assert.Contains("gui DrawTexture \"Map\"", s);
        Assert.Contains("gui TextArea \": 4\"", s);
        Engine.SetKey(KeyCode.Mouse1, false);
        G.Run(0.1f);
        Assert.DoesNotContain("\"Map\"", Engine.Show());
    }

    [Fact]
    public void Job14_CameraFollowsFadesTheBuildingAndShowsBlood()
    {
        Player p = G.Shade(true);
        Engine.SetMouse(640, 0);
        // With the player at about z = -8, the camera sits 3 to 5 units behind it (z -11 to -13).
        // The building at z = -10 lies between them and is drawn at alpha 0.20.
        G.Put(p, 0, -8);
        G.Run(2);
        Transform cam = Camera.main.transform;
        Assert.InRange(cam.position.x - p.transform.position.x, -0.5f, 0.5f);
        Assert.InRange(cam.position.z - p.transform.position.z, -5, -3);
        Assert.Contains("obj Building pos (0.0,3.0,-10.0) layer Building: renderer a=0.20", Engine.Show());
        // Half health raises the overlay intensity to 1.5, checked to two decimals, and switches
        // noise on.
        p.Health.CurrentHealth = 50;
        G.Run(0.1f);
        Assert.Equal(1.5f, cam.GetComponent<ScreenOverlay>().intensity, 2);
        Assert.True(cam.GetComponent<NoiseEffect>().enabled);
    }

    [Fact]
    public void Job16_HintsWaitForTheFirstDelayThenSlideInWithASound()
    {
        G.Start();
        // The hint box starts above the screen at y = -80, 250 by 80. Its sound plays between 7.5
        // s and 8.3 s, and by 9 s the box has slid down to y = 10 with the start-game message.
        Assert.Contains("(515,-80,250,80)", Engine.Show());
        G.Run(7.5f);
        Assert.DoesNotContain("sound Hint", Engine.Show());
        G.Run(0.8f);
        Assert.Contains("sound Hint", Engine.Show());
        G.Run(0.7f);
        Assert.Contains("\"" + PlayerTips.Messages.StartGame + "\" (515,10,", Engine.Show());
    }

    [Fact]
    public void Job17_AmbienceZonePlaysWhileInsideAndVillagerHearsTheTheme()
    {
        Player p = G.Shade(true);
        // Inside the zone at x = -15, Drums1 plays. Eight seconds after moving to the centre its
        // volume reads 0.0, and 52 s later local player 1 hears the theme.
        G.Put(p, -15, 0);
        G.Run(1);
        Assert.Contains("sound Drums1", Engine.Show());
        G.Put(p, 0, 0);
        G.Run(8);
        Assert.Contains("sound Drums1 v=0.0", Engine.Show());
        G.Run(52);
        Assert.Matches("Local player:1 .*sound .*Theme", Engine.Show());
    }

    [Fact]
    public void Job18_ShadesWinWhenAllAreConvertedVillagersWhenAllAreasAreLit()
    {
        G.Shade();
        // Both lamps at Medium light the areas. Watch gathers every GUI line over 30 s, so both
        // victory messages are found even though they appear at different moments.
        More.Lamp(-20, -20).SwitchToState(LampState.Medium);
        More.Lamp(20, 20).SwitchToState(LampState.Medium);
        string seen = string.Join("\n", More.Watch(30));
        Assert.Contains(PlayerTips.Messages.ShadeVictory, seen);
        Assert.Contains(PlayerTips.Messages.HumanVictory, seen);
    }

    [Fact]
    public void Job19_SpawnAreaParticlesOnlyWithoutLight()
    {
        G.Start();
        // Lighting the lamp at (-20,-20) removes the particles of the area at (-20,0,-12), while
        // the area at (20,0,12) keeps its own.
        const string area = "ShadeSpawnArea/SpawnParticles pos (-20.0,0.0,-12.0) layer Default: particles";
        Assert.Contains(area, Engine.Show());
        More.Lamp(-20, -20).SwitchToState(LampState.Medium);
        G.Run(0.1f);
        Assert.DoesNotContain(area, Engine.Show());
        Assert.Contains("SpawnParticles pos (20.0,0.0,12.0)", Engine.Show());
    }

    [Fact]
    public void Job20_FogFollowsThePlayerAndItsTileFadesAway()
    {
        Player p = G.Start();
        G.Run(0.5f);
        // Shortly after spawning, the fog material's player coordinates are close to 0.5.
        Assert.InRange(G.All<FogOfWar>()[0].renderer.material.GetFloat("_XPlayer"), 0.4f, 0.6f);
        Assert.InRange(G.All<FogOfWar>()[0].renderer.material.GetFloat("_YPlayer"), 0.4f, 0.6f);
        G.Run(1);
        string s = Engine.Show();
        Assert.Equal(3, s.Split('\n').Count(l => l.StartsWith("obj FogTile")));
        // Three FogTile objects remain, and none sits at the tile whose signs match the player's
        // position. A player at (3,-2), for example, means no tile at (25.0,5.5,-25.0).
        Assert.DoesNotContain(string.Format("FogTile pos ({0}.0,5.5,{1}.0)", 25 * System.Math.Sign(p.transform.position.x), 25 * System.Math.Sign(p.transform.position.z)), s);
    }

    [Fact]
    public void Job21_PSpawnsFourBoxesForTwoSeconds()
    {
        G.Start();
        // P spawns four boxes, all gone after 2.1 s.
        G.Press(KeyCode.P);
        Assert.Equal(4, Engine.Show().Split('\n').Count(l => l.StartsWith("obj PickUpBox(Clone)")));
        G.Run(2.1f);
        Assert.DoesNotContain("PickUpBox(Clone)", Engine.Show());
    }

    class Rec : FSMState<string>
    {
        /// <summary>
        /// E is appended on each enter and X on each exit.
        /// </summary>
        public string Log = "";
        public override void Enter(string e) { Log += "E"; }
        public override void Exit(string e) { Log += "X"; }
    }

    [Fact]
    public void Job22_StateMachineExitsTheOldAndEntersTheNew()
    {
        FiniteStateMachine<string> fsm = new FiniteStateMachine<string>();
        Rec a = ScriptableObject.CreateInstance<Rec>(), b = ScriptableObject.CreateInstance<Rec>();
        // The first change enters a ("E"). The second is refused because a is current. The forced
        // one exits and re-enters a ("EXE"). The change to b exits a ("EXEX") and enters b ("E"),
        // leaving a as PreviousState.
        Assert.True(fsm.ChangeState(a));
        Assert.False(fsm.ChangeState(a));
        Assert.True(fsm.ChangeState(a, true));
        Assert.True(fsm.ChangeState(b));
        Assert.Equal("EXEX", a.Log);
        Assert.Equal("E", b.Log);
        Assert.Same(a, fsm.PreviousState);
        Assert.Same(b, fsm.CurrentState);
    }
}
