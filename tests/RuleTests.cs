/*
 * Tests of the rules the network jobs build on, covering serialization, state-machine call order,
 * timers, lamp building, lamp lighting, spawning, damage, grabbing, health, ambience and hints.
 * Rec and State provide states that record their callbacks into a StringBuilder, so the order of
 * the machine's calls can be read from one string. Lamps builds a lamp-only scene for Lit to
 * inspect, and Source finds the ambience source holding a given clip.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The rules the jobs rest on: one test a rule, related cases together.
public class Rules
{
    [Fact]
    public void MoveInfoRoundTripsExactly()
    {
        // The values span tiny and large magnitudes and set both flags, so an inexact encoding of
        // any field fails the exact comparisons.
        MoveInfo a = new MoveInfo { Acceleration = new Vector3(0.1f, -2, 3e-7f), Location = new Vector3(-6, 0.5f, 1e6f), Rotation = new Quaternion(0.1f, 0.2f, 0.3f, 0.9f), IsMonster = true, IsDragged = true, Timestamp = 12.34f, Deltatime = 0.02f };
        MoveInfo b = MoveInfo.Unserialize(a.Serialize());
        Assert.Equal(a.Acceleration, b.Acceleration);
        Assert.Equal(a.Location, b.Location);
        Assert.Equal(new[] { a.Rotation.x, a.Rotation.y, a.Rotation.z, a.Rotation.w }, new[] { b.Rotation.x, b.Rotation.y, b.Rotation.z, b.Rotation.w });
        Assert.Equal((a.IsMonster, a.IsDragged, a.Timestamp, a.Deltatime), (b.IsMonster, b.IsDragged, b.Timestamp, b.Deltatime));
        // Setting only IsDragged must leave IsMonster false, so the two flags are encoded
        // separately.
        Assert.False(MoveInfo.Unserialize(new MoveInfo { IsDragged = true }.Serialize()).IsMonster);
    }

    /// <summary>
    /// Each callback appends a mark followed by Name: + for Enter, - for Exit, u for Execute, l for
    /// ExecuteLate and f for ExecuteFixed. BuildMoveInfo returns null only for the state named a.
    /// </summary>
    class Rec : PlayerSMState<System.Text.StringBuilder>
    {
        public string Name;
        public override void Enter(System.Text.StringBuilder s) { s.Append("+" + Name); }
        public override void Exit(System.Text.StringBuilder s) { s.Append("-" + Name); }
        public override void Execute(System.Text.StringBuilder s) { s.Append("u" + Name); }
        public override void ExecuteLate(System.Text.StringBuilder s) { s.Append("l" + Name); }
        public override MoveInfo BuildMoveInfo(System.Text.StringBuilder s) { return Name == "a" ? null : new MoveInfo(); }
        public override void ExecuteFixed(System.Text.StringBuilder s, MoveInfo m) { s.Append("f" + Name); }
    }

    static Rec State(string name)
    {
        // Uses CreateInstance instead of new because Unity requires it for ScriptableObject types,
        // which the constraint of CreateInstance shows Rec to be.
        Rec r = ScriptableObject.CreateInstance<Rec>();
        r.Name = name;
        return r;
    }

    [Fact]
    public void PlayerStateMachineConfiguresChangesAndRunsCurrentThenGlobal()
    {
        System.Text.StringBuilder log = new System.Text.StringBuilder();
        PlayerStateMachine<System.Text.StringBuilder> fsm = new PlayerStateMachine<System.Text.StringBuilder>();
        Rec a = State("a"), b = State("b"), g = State("g"), h = State("h");
        // Trace of the expected log: Configure enters a and then g (+a+g), and BuildMoveInfo is
        // null while a is current. The change to a is refused and logs nothing, b logs -a+b, and
        // the forced change to b re-enters it (-b+b). The global swap logs -g+h. Update,
        // LateUpdate and FixedUpdate then each run current b before global h.
        fsm.Configure(log, a, g);
        Assert.Null(fsm.BuildMoveInfo());
        Assert.False(fsm.ChangeState(a));
        Assert.True(fsm.ChangeState(b));
        Assert.True(fsm.ChangeState(b, true));
        fsm.ChangeGlobalState(h);
        fsm.Update();
        fsm.LateUpdate();
        fsm.FixedUpdate(fsm.BuildMoveInfo());
        Assert.Equal("+a+g-a+b-b+b-g+hubuhlblhfbfh", log.ToString());
        // After the forced re-entry, the previous state is b itself.
        Assert.Same(b, fsm.PreviousState);
    }

    [Fact]
    public void TimerRunsOutOnceAndStopCancels()
    {
        int done = 0;
        Timer t = new Timer();
        t.Start(0.05f, () => done++);
        // With 0.02 s steps against 0.05 s, the timer is still active at 0.04 s and runs out on
        // the third step at 0.06 s. The fourth step must not call the action again, so done stays
        // 1.
        t.Update(0.02f);
        t.Update(0.02f);
        Assert.True(t.IsActive);
        t.Update(0.02f);
        t.Update(0.02f);
        Assert.False(t.IsActive);
        Assert.Equal(1, done);
        t.Start(0.01f, () => done++);
        // Stopping before expiry cancels the timer, so even a 1 s step does not call the action.
        t.Stop();
        t.Update(1);
        Assert.Equal(1, done);
        // A timer started with no action still runs out without error.
        t.Start(0.01f);
        t.Update(1);
        Assert.False(t.IsActive);
    }

    [Fact]
    public void LampGrowsToLargeAndAStoppedBuildKeepsTheStageReached()
    {
        Player p = G.Shade(true);
        LampPoint lamp = G.All<LampPoint>().First(l => l.state == LampState.Empty);
        // Starting from Medium with 6 items, one build must reach Large within 5.1 s, with a light
        // range of 11 and no Glimmer at the lamp's position.
        lamp.SwitchToState(LampState.Medium);
        p.inventory.ItemCount = 6;
        G.Put(p, lamp.transform.position.x, lamp.transform.position.z);
        G.Press(KeyCode.Space);
        G.Run(5.1f);
        Assert.Equal(LampState.Large, lamp.state);
        Assert.Equal(11, lamp.GetComponentInChildren<Light>().range);
        Assert.DoesNotContain("Glimmer pos (" + lamp.transform.position.x.ToString("0.0") + ",1.0," + lamp.transform.position.z.ToString("0.0"), Engine.Show());
        // A second build from Small is interrupted at 2.5 s by LeftShift. The lamp stops building,
        // stays Small and keeps a BuildAmount of 1.
        lamp.SwitchToState(LampState.Small);
        G.Press(KeyCode.Space);
        G.Run(2.5f);
        Assert.True(lamp.IsBuilding);
        G.Press(KeyCode.LeftShift);
        Assert.False(lamp.IsBuilding);
        Assert.Equal(LampState.Small, lamp.state);
        Assert.Equal(1, lamp.BuildAmount);
    }

    [Fact]
    public void BuildIsRefusedWithFewMaterialsOnALargeLampOrOneAlreadyBuilding()
    {
        Player p = G.Shade(true);
        Spy spy = p.gameObject.AddComponent<Spy>();
        LampPoint lamp = G.All<LampPoint>().First(l => l.state == LampState.Empty);
        G.Put(p, lamp.transform.position.x, lamp.transform.position.z);
        // The first two refusals are 2 items on an Empty lamp and 3 items on a Large lamp. Neither
        // changes the item count or sends any answer.
        p.inventory.ItemCount = 2;
        G.Press(KeyCode.Space);
        Assert.False(lamp.IsBuilding);
        lamp.SwitchToState(LampState.Large);
        p.inventory.ItemCount = 3;
        G.Press(KeyCode.Space);
        Assert.False(lamp.IsBuilding);
        Assert.Equal(3, p.inventory.ItemCount);
        Assert.Empty(spy.Got);
        lamp.SwitchToState(LampState.Small);
        G.Press(KeyCode.Space);
        // The Space press makes the first ask, and this second ask arrives while the lamp is
        // building, so the recorded answers are true and then false.
        G.Rfc(p, GlobalNames.RFCFUNCTIONS.AskForBuildingPermission, lamp.LampID);
        Assert.Equal(new object[] { lamp.LampID, true }, spy.Got[0]);
        Assert.Equal(new object[] { lamp.LampID, false }, spy.Got[1]);
    }

    static void Lamps(params float[] xs)
    {
        G.Load(() =>
        {
            // Four models share the YDependentAlpha material and are made prefabs. One lamp is
            // then placed at (x, 0, 0) for each x through London's private static LampPoint, which
            // is reached by reflection because it is not public. A light tagged EnvironmentLight
            // and a City are added last.
            GameObject[] models = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                models[i] = new GameObject("Lamp");
                models[i].AddComponent<MeshRenderer>().material = new Material(Shader.Find(GlobalNames.SHADERS.YDependentAlpha));
                Engine.MakePrefab(models[i]);
            }
            MethodInfo make = typeof(London).GetMethod("LampPoint", BindingFlags.NonPublic | BindingFlags.Static);
            foreach (float x in xs)
            {
                make.Invoke(null, new object[] { new Vector3(x, 0, 0), models });
            }
            new GameObject("Sun").AddComponent<Light>().tag = GlobalNames.TAG.EnvironmentLight;
            new GameObject("Game").AddComponent<City>();
        });
    }

    static float[] Lit()
    {
        // Returns the x of every lamp whose state is not Empty.
        return G.All<LampPoint>().Where(l => l.state != LampState.Empty).Select(l => l.transform.position.x).ToArray();
    }

    [Fact]
    public void BuildLampsLightsNoneOneOrACeiledThirdEachFurthestFromTheLit()
    {
        // Case by case: no lamps still yields a City, and one or two lamps light exactly one. With
        // two pairs 30 apart, the lit lamps must span 29 to 31, so both pairs are lit. Seven lamps
        // light three, one of them the lone lamp at 30.
        Lamps();
        Assert.NotNull(G.Find<City>());
        Lamps(0);
        Assert.Single(Lit());
        Lamps(0, 40);
        Assert.Single(Lit());
        Lamps(0, 1, 30, 31);
        Assert.InRange(Lit().Max() - Lit().Min(), 29, 31);
        Lamps(0, 1, 2, 3, 30, 60, 61);
        Assert.Equal(3, Lit().Length);
        Assert.Contains(30f, Lit());
    }

    [Fact]
    public void SpawnPointsAreEachAssignedOnceInARandomOrder()
    {
        // Loading twice checks that reloading does not grow the spawn list: every call must return
        // exactly 4 points covering all of SpawnPoint.SpawnPoints.
        G.Load(London.Build);
        G.Load(London.Build);
        System.Collections.Generic.HashSet<GameObject> firsts = new System.Collections.Generic.HashSet<GameObject>();
        for (int i = 0; i < 20; i++)
        {
            System.Collections.Generic.List<GameObject> got = SpawnPoint.AssignSpawnPoints();
            Assert.Equal(4, got.Count);
            Assert.All(SpawnPoint.SpawnPoints, s => Assert.Contains(s, got));
            firsts.Add(got[0]);
        }
        // Across 20 calls the first point must differ at least once, which a fixed order never
        // passes.
        Assert.True(firsts.Count > 1);
    }

    [Fact]
    public void ShadeSpawnIsTheFurthestFreeAreaOrTheFirstWhenAllAreLit()
    {
        Player p = G.Shade();
        City city = G.Find<City>();
        G.Put(p, -20, -8);
        // The expected picks, in order, are x 20 while both areas are free, x -20 after the Medium
        // lamp from More.Lamp(20, 20), and SpawnPositions[0] once both areas are lit.
        Assert.Equal(20, city.FindShadeSpawnPoint(p).transform.position.x);
        More.Lamp(20, 20).SwitchToState(LampState.Medium);
        G.Run(0.1f);
        Assert.Equal(-20, city.FindShadeSpawnPoint(p).transform.position.x);
        More.Lamp(-20, -20).SwitchToState(LampState.Medium);
        G.Run(0.1f);
        Assert.Same(ShadeSpawnArea.SpawnPositions[0], city.FindShadeSpawnPoint(p));
        // A lookup by the TNObject uid returns that same spawn position.
        Assert.Same(ShadeSpawnArea.SpawnPositions[1], city.FindShadeSpawnByNetworkID(ShadeSpawnArea.SpawnPositions[1].GetComponent<TNObject>().uid));
    }

    [Fact]
    public void LampHitByAnotherProcessGoesOutOnTheHostOnTheSecondHitLikeAnyDestroyable()
    {
        G.Start();
        LampPoint lamp = More.Lit();
        // The first hit drops the lit lamp to Small, and the second drops it to Empty.
        G.Rfc(lamp, GlobalNames.RFCFUNCTIONS.LampAttacked);
        Assert.Equal(LampState.Small, lamp.state);
        G.Rfc(lamp, GlobalNames.RFCFUNCTIONS.LampAttacked);
        Assert.Equal(LampState.Empty, lamp.state);
        Destroyable d = new GameObject("Crate").AddComponent<Destroyable>();
        G.Run(0.02f);
        // The crate survives one Attack and is gone after the second. The null checks use Unity's
        // overloaded equality, which reports a destroyed object as null.
        d.Attack();
        G.Run(0.02f);
        Assert.True(d != null);
        d.Attack();
        G.Run(0.02f);
        Assert.True(d == null);
    }

    [Fact]
    public void UnGrabWithNoPlayerReleasesTheShadeHereAndOnTheOthers()
    {
        Player p = G.Shade();
        p.Grab(GameObject.FindGameObjectWithTag("Item"));
        Assert.True(p.IsGrabbing);
        // UnGrab with null must still release the item, and so must the Ungrab call that carries
        // the shade's own network id.
        p.UnGrab(null);
        Assert.False(p.IsGrabbing);
        p.Grab(GameObject.FindGameObjectWithTag("Item"));
        G.Rfc(p, GlobalNames.RFCFUNCTIONS.Ungrab, p.NetworkID.id);
        Assert.False(p.IsGrabbing);
    }

    [Fact]
    public void ShadeLosesHealthInLightAndRegainsItOnlyAfterTheCooldown()
    {
        Player p = G.Shade();
        LampPoint lamp = More.Lit();
        G.Put(p, lamp.transform.position.x + 2, lamp.transform.position.z);
        G.Run(1);
        // One second two units from the lit lamp must leave health between 75 and 85.
        Assert.InRange(p.Health.CurrentHealth, 75, 85);
        lamp.SwitchToState(LampState.Medium);
        G.Run(0.1f);
        Assert.True(p.IsInLight);
        G.Put(p, 0, 0);
        float h = p.Health.CurrentHealth;
        G.Run(7);
        // Out of the light, health must hold to one decimal place for 7 s and then rise by more
        // than 1 within the next 2 s, so the cooldown ends between those points.
        Assert.Equal(h, p.Health.CurrentHealth, 1);
        G.Run(2);
        Assert.True(p.Health.CurrentHealth > h + 1);
    }

    static AmbienceSource Source(AudioClip c)
    {
        // Single throws unless exactly one source holds the clip, so every lookup also checks that
        // no clip plays on two sources.
        return G.All<AmbienceSource>().Single(s => s.source.clip == c);
    }

    [Fact]
    public void AmbienceReusesSilentSourcesAndTriggersCount()
    {
        G.Load(London.Build);
        AmbiencePlayer a = AmbiencePlayer.Instance;
        AmbiencePlayer.PlayTrack(a.Menu1);
        AmbiencePlayer.PlayTrack(a.Ambience1);
        G.Run(0.02f);
        AmbiencePlayer.PlayTrack(a.Menu2);
        AmbiencePlayer.PlayTrack(a.Menu2);
        G.Run(0.5f);
        // Repeated PlayTrack calls for Menu2 do not take a second source: three clips use three
        // distinct sources.
        Assert.Equal(3, new[] { Source(a.Menu1), Source(a.Ambience1), Source(a.Menu2) }.Distinct().Count());
        AmbiencePlayer.StopTrack(a.Menu2);
        G.Run(0.1f);
        AmbiencePlayer.PlayTrack(a.Menu2);
        // After a stop, playing Menu2 again must leave its source playing.
        Assert.True(Source(a.Menu2).source.isPlaying);
        AmbienceSource first = Source(a.Menu1);
        AmbiencePlayer.TurnDownTrack(a.Menu1);
        G.Run(4);
        AmbiencePlayer.PlayTrack(a.Theme);
        // After TurnDownTrack and 4 s, Theme reuses Menu1's source instead of a new one, and the
        // source count stays at 4.
        Assert.Same(first, Source(a.Theme));
        Assert.Equal(4, G.All<AmbienceSource>().Length);
        AmbiencePlayer.EnterTrigger(a.Drums2, 0.5f, 1);
        AmbiencePlayer.EnterTrigger(a.Drums2, 0.5f, 1);
        AmbiencePlayer.ExitTrigger(a.Drums2);
        // Triggers are counted: two enters and one exit keep the target volume at 0.5, and only
        // the second exit drops it to 0.
        Assert.Equal(0.5f, Source(a.Drums2).targetVolume);
        AmbiencePlayer.ExitTrigger(a.Drums2);
        Assert.Equal(0, Source(a.Drums2).targetVolume);
    }

    [Fact]
    public void HintsShowOneAtATimeInOrderEachOnce()
    {
        G.Start();
        PlayerTips.Tips.ShowHint("one");
        PlayerTips.Tips.ShowHint("two");
        PlayerTips.Tips.ShowHint("one");
        // Takes from each watched line the text after its first 12 characters, up to the first
        // quote followed by " (".
        string[] seen = More.Watch(40).Select(l => l.Substring(12, l.IndexOf("\" (") - 12)).ToArray();
        // Runs of the same text collapse to one entry, so a hint shown across many lines counts
        // once.
        string[] order = seen.Where((t, i) => i == 0 || seen[i - 1] != t).ToArray();
        // No hint may reappear after another, "one" must come before "two" even though it was
        // asked for twice, and the start-game message comes first.
        Assert.Equal(order.Distinct(), order);
        Assert.True(System.Array.IndexOf(order, "one") < System.Array.IndexOf(order, "two"));
        Assert.Equal(PlayerTips.Messages.StartGame, order[0]);
    }
}
