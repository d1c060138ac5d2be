/*
 * End-to-end network tests that start a hosting process and a joining process over loopback and
 * drive both with text commands, asserting on the scene dumps that Show returns. Every Net test
 * shares one Session fixture, so the state one test leaves behind carries into the next. ByName
 * runs the tests in method-name order, which puts Job99 last because its grab converts the
 * villager. Pos and ShadeId read positions and the shade's id out of the dumps, and Walk and Grab
 * combine them into moves for the shade's process.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

/// <summary>
/// Sorts test cases by method name alone, so the JobNN prefixes fix the run order within Net.
/// </summary>
public class ByName : ITestCaseOrderer
{
    public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> cases) where T : ITestCase
    {
        return cases.OrderBy(c => c.TestMethod.Method.Name);
    }
}

// A host and a joined client over loopback; the host clicks "Start game" once the client is in.
public sealed class Session : IDisposable
{
    public readonly Proc Host, Client;
    public readonly string Lobby;
    public readonly int Shade;
    public readonly int Ahead; // the villager faces and walks north (1), or south (-1) when the shade stands north of it

    public Session()
    {
        int port = Proc.FreePort();
        Host = new Proc("host", port.ToString(), "Alice");
        Host.Show();
        Client = new Proc("join", "localhost:" + port, "Bob");
        // Polls the host at most 100 times. Lobby keeps the last reply even if two players never
        // appear, and Job02 asserts on it.
        for (int i = 0; i < 100 && !(Lobby = Host.Show("wait 0.05")).Contains("Players: 2"); i++)
        {
        }
        // The host starts only after both players are in, and the scene it then shows fixes Shade
        // and Ahead for every test.
        Host.Do("click 640 360", "wait 2");
        string start = Host.Show();
        Shade = Net.ShadeId(start);
        // Example: a villager at z -10 and a shade at z 10 give -10 < 10, so Ahead is -1.
        Ahead = Net.Pos(start, "player:" + Villager)[1] < Net.Pos(start, "player:" + Shade)[1] ? -1 : 1;
    }

    public Proc Of(int id)
    {
        // Id 1 maps to the host and any other id to the client.
        return id == 1 ? Host : Client;
    }

    public int Villager
    {
        // With ids 1 and 2, subtracting one from 3 gives the other: shade 2 makes villager 1.
        get { return 3 - Shade; }
    }

    public void Dispose()
    {
        Host.Dispose();
        Client.Dispose();
    }
}

[TestCaseOrderer("ByName", "Tests")]
public class Net : IClassFixture<Session>
{
    readonly Session s;

    public Net(Session s)
    {
        this.s = s;
    }

    public static int ShadeId(string show)
    {
        // The pattern takes one digit and the assert needs exactly one match, so a dump with zero
        // or two shades fails here.
        MatchCollection m = Regex.Matches(show, @"player:(\d)\S*/MeshShade ");
        Assert.Single(m);
        return int.Parse(m[0].Groups[1].Value);
    }

    public static float[] Pos(string show, string name)
    {
        // Returns only x and z (groups 1 and 3; y is dropped). The invariant culture keeps the dot
        // as the separator whatever the machine locale is.
        Match m = Regex.Match(show, Regex.Escape(name) + @"\S*/Mesh\w+ pos \(([-\d.]+),([-\d.]+),([-\d.]+)\)");
        Assert.True(m.Success, name + " not in\n" + show);
        return new[] { 1, 3 }.Select(i => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
    }

    static string[] Lamps(string show)
    {
        return show.Split('\n').Where(l => l.Contains("Lamp(Clone)")).ToArray();
    }

    static string Sec(float d)
    {
        // Turns a distance into a hold time by dividing its absolute value by 12: -6 gives "0.50".
        return (Math.Abs(d) / 12).ToString("0.00", CultureInfo.InvariantCulture);
    }

    // Where the villager looks ahead (1) or back (-1), and its key for walking ahead.
    string Look(int way)
    {
        // A positive product means the wanted facing is north, whether that is ahead of a
        // north-facing villager or behind a south-facing one.
        return way * s.Ahead > 0 ? "mouse 640 0" : "mouse 640 720";
    }

    string AheadKey
    {
        // The trailing space lets a duration be appended.
        get { return s.Ahead > 0 ? "W " : "S "; }
    }

    // Two steps beside the villager, away from the middle of London (the building stands there).
    static float Aside(float[] a)
    {
        // Example: x 5 gives 7 and x -3 gives -5. At x 0, Math.Sign is 0, so the result stays 0.
        return a[0] + 2 * Math.Sign(a[0]);
    }

    // The shade walks to x, z: west or east first (never through the villager, who is not in its row), then south or north.
    void Walk(float x, float z)
    {
        // Reads the shade's position from its own process before each move, so the hold times
        // start from where it stands now.
        float[] b = Pos(s.Of(s.Shade).Show(), "Local player:" + s.Shade);
        // Example: going from (10, 4) to (7, -2) sends "hold A 0.25" and then "hold S 0.50".
        s.Of(s.Shade).Show("hold " + (b[0] > x ? "A " : "D ") + Sec(b[0] - x), "hold " + (b[1] > z ? "S " : "W ") + Sec(b[1] - z), "wait 0.3");
    }

    [Fact] // Job 2
    public void Job02_ClientJoinsAndBothSeeBothPlayers()
    {
        Assert.Contains("Players: 2", s.Lobby);
        string host = s.Host.Show(), client = s.Client.Show();
        // Each player's position on its own process must equal what the other process shows for
        // it.
        Assert.Equal(Pos(host, "Network player:2"), Pos(client, "Local player:2"));
        Assert.Equal(Pos(client, "Network player:1"), Pos(host, "Local player:1"));
        Assert.Equal(Lamps(host), Lamps(client));
        Assert.Equal(2, Lamps(client).Count(l => l.Contains("SmallLamp")));
        // Bad commands must not stop the client. The reply still lists its player, and each
        // command is logged as bad on its own line.
        Assert.Contains("Local player:2", s.Client.Show("press Foo", "hold W 1x", "wait"));
        Assert.All(new[] { "press Foo", "hold W 1x", "wait" }, c => Assert.Contains("bad command: " + c + "\n", s.Client.Log));
    }

    [Fact] // Job 2, with no host there
    public void Job02_JoinWithNoHostEndsWithItsMessage()
    {
        using (Proc c = new Proc("join", "localhost:" + Proc.FreePort(), "Carol"))
        {
            Assert.NotEqual(0, c.ExitCode);
            Assert.Matches(@"^Could not join localhost:\d+: ", c.Log);
        }
    }

    [Fact] // Job 4
    public void Job04_OneShadeOnEveryProcessWithItsAmbience()
    {
        Assert.Equal(s.Shade, ShadeId(s.Client.Show()));
        Assert.Matches("Ambience Source .*sound Ambience4", s.Of(s.Shade).Show());
    }

    [Fact] // Job 5
    public void Job05_VillagerWalksAndTheOtherProcessSeesIt()
    {
        Proc v = s.Of(s.Villager);
        string name = "player:" + s.Villager;
        float z = Pos(v.Show(), "Local " + name)[1];
        string walking = v.Show(Look(1), "hold " + AheadKey + "0.6");
        Assert.Matches("Local " + name + @"\S*/MeshVillager .*anim Villager_Run_Forward", walking);
        Assert.Contains("Footstep(Clone)", walking);
        Assert.Matches("Local " + name + " .*sound footstep", walking);
        float[] here = Pos(v.Show("wait 0.5"), "Local " + name), there = Pos(s.Of(s.Shade).Show(), "Network " + name);
        // Multiplying by Ahead makes forward progress positive whichever way the villager faces.
        Assert.InRange((here[1] - z) * s.Ahead, 2, 4);
        // The other process's copy must lie within 0.3 units, summed over x and z.
        Assert.InRange(Math.Abs(here[1] - there[1]) + Math.Abs(here[0] - there[0]), 0, 0.3);
    }

    [Fact] // Job 11
    public void Job11_ConvertedPlayerSwitchesFormWithShiftOnEveryProcess()
    {
        Proc shade = s.Of(s.Shade), other = s.Of(s.Villager);
        Assert.Matches("player:" + s.Shade + @"\S*/MeshVillager ", shade.Show("press LeftShift", "wait 0.3"));
        Assert.Matches("player:" + s.Shade + @"\S*/MeshVillager ", other.Show());
        // The second Shift press returns the shade to its own form, so later tests still find
        // exactly one MeshShade.
        Assert.Equal(s.Shade, ShadeId(shade.Show("press LeftShift", "wait 0.3")));
        Assert.Equal(s.Shade, ShadeId(other.Show()));
    }

    [Fact] // Job 12
    public void Job12_PingShowsOnEveryProcessWithItsSound()
    {
        Proc v = s.Of(s.Villager);
        Assert.Matches("Local player:" + s.Villager + " .*sound .*ping", v.Show("press Mouse0"));
        // On the villager's process only the first gui line is checked, while on the shade's
        // process any gui line may carry the ping.
        Assert.Contains("Ping", v.Show().Split('\n').First(l => l.StartsWith("gui")));
        Assert.Contains(s.Of(s.Shade).Show().Split('\n'), l => l.StartsWith("gui") && l.Contains("Ping"));
    }

    [Fact] // Job 15
    public void Job15_VillagerSeesOthersOnlyInTheLanternViewShadeSeesAll()
    {
        Proc v = s.Of(s.Villager);
        string shade = "Network player:" + s.Shade;
        float[] a = Pos(v.Show(Look(1), "wait 2"), "Local player:" + s.Villager);
        Assert.Matches(shade + @"\[InvisibleToPlayer\]/MeshShade .* a=-?0.0\d", v.Show());
        // Moves the shade beside the villager and 5 units ahead, where the villager faces.
        Walk(Aside(a), a[1] + 5 * s.Ahead);
        // The lookahead requires an alpha other than 0.00.
        Assert.Matches(shade + "/MeshShade pos \\S+ layer Default: renderer a=(?!0.00)", v.Show("wait 0.5"));
        Assert.Matches("Network player:" + s.Villager + @"\S*/MeshVillager .* a=1.00", s.Of(s.Shade).Show());
        // Puts the shade two units behind the villager, the same point Grab walks to first.
        Walk(Aside(a), a[1] - 2 * s.Ahead);
    }

    // The shade comes to the back of the villager, who faces ahead (or turns round to see it), and grabs.
    string Grab(bool seen)
    {
        Proc v = s.Of(s.Villager);
        float[] a = Pos(v.Show(Look(1), "wait 2"), "Local player:" + s.Villager);
        // Because Walk moves x before z, the second Walk only slides sideways into the villager's
        // column while staying two units behind. The short hold ahead then closes the gap.
        Walk(Aside(a), a[1] - 2 * s.Ahead);
        Walk(a[0], a[1] - 2 * s.Ahead);
        s.Of(s.Shade).Show("hold " + AheadKey + "0.25");
        if (seen)
        {
            v.Show(Look(-1), "wait 2");
        }
        s.Of(s.Shade).Show("press Space", "wait 0.5");
        return v.Show();
    }

    [Fact] // Job 10, refused
    public void Job98_VillagerWhoSeesTheShadeIsNotGrabbed()
    {
        Assert.DoesNotContain("Dragged", Grab(true));
        Assert.Equal(s.Shade, ShadeId(s.Of(s.Shade).Show()));
        // Turns the villager ahead again so Job99 starts from the same facing.
        s.Of(s.Villager).Show(Look(1), "wait 2.5");
    }

    [Fact] // Job 10: last, it converts the villager
    public void Job99_ShadeGrabsUnseenVillagerAndConvertsIt()
    {
        Proc v = s.Of(s.Villager), sh = s.Of(s.Shade);
        string grabbed = Grab(false);
        Assert.Matches("Local player:" + s.Villager + @"\S*/MeshVillager .*anim Villager_Dragged", grabbed);
        Assert.Matches("Local player:" + s.Shade + @"\S*/MeshShade .*anim Shade_", sh.Show());
        // After the wait, two MeshShade meshes on each process show that the villager was
        // converted.
        sh.Show("wait 5.5");
        Assert.Equal(2, Regex.Matches(v.Show(), @"/MeshShade ").Count);
        Assert.Equal(2, Regex.Matches(sh.Show(), @"/MeshShade ").Count);
    }
}
