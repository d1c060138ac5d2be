/*
 * Helpers that drive the game either inside the test process or as separate example processes. G
 * reloads London as host with the network torn down, then steps the engine directly at 50 steps
 * per simulated second and feeds keys and mouse through Engine. Proc starts the example executable
 * with dotnet, writes commands to its stdin and collects its stdout, splitting screens at the "--"
 * lines that show prints. More looks up lamp points and gathers GUI lines, and Spy records what
 * RFC 202 receives. Tests run one at a time because the engine and the network manager keep static
 * state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game in this process: London loaded as host with no network, stepped as fast as the CPU allows.
static class G
{
    public static void Load(Action build)
    {
        // Disconnect first so that the sockets, peers and network objects of an earlier test are
        // gone. The static PlayerCam fields are cleared by hand because they outlive the scene.
        TNManager.Disconnect();
        Engine.Reset();
        PlayerCam.LampButton = null;
        PlayerCam.DisplayMap = false;
        Engine.LoadLevel(GlobalNames.SCENES.London, build);
        Engine.Step();
    }

    public static Player Start()
    {
        Load(London.Build);
        // The click at (640,360) starts the game and spawns the local player, as Job01 checks.
        Click(640, 360);
        Run(0.1f);
        return Local;
    }

    // Starts and waits for the shade; Shift makes the converted player a villager again when asked.
    public static Player Shade(bool villager = false)
    {
        Player p = Start();
        Run(1.2f);
        if (villager)
        {
            Press(KeyCode.LeftShift);
        }
        return p;
    }

    public static Player Local
    {
        get { return Find<City>().LocalPlayer; }
    }

    public static T Find<T>() where T : Object
    {
        return (T)Object.FindObjectOfType(typeof(T));
    }

    public static T[] All<T>() where T : Object
    {
        return Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
    }

    public static void Run(float seconds)
    {
        // The step count is rounded, re-evaluated on each iteration: 0.1 s gives 5 steps, 1.2 s
        // gives 60, and 0.02 s gives 1.
        for (int i = 0; i < Math.Round(seconds * 50); i++)
        {
            Engine.Step();
        }
    }

    public static void Hold(float seconds, params KeyCode[] keys)
    {
        Array.ForEach(keys, k => Engine.SetKey(k, true));
        Run(seconds);
        Array.ForEach(keys, k => Engine.SetKey(k, false));
    }

    public static void Press(KeyCode key)
    {
        // Holding for 0.02 s is one step with the key down; the extra step after release means the
        // key has been seen up before Press returns.
        Hold(0.02f, key);
        Engine.Step();
    }

    public static void Click(float x, float y)
    {
        Engine.SetMouse(x, y);
        Press(KeyCode.Mouse0);
    }

    public static void Put(Player p, float x, float z)
    {
        p.transform.position = new Vector3(x, p.transform.position.y, z);
        Run(0.1f);
    }

    public static void Rfc(Component c, byte id, params object[] args)
    {
        // The call goes through the component's TNObject to every target, the same path a
        // networked call takes.
        c.GetComponent<TNObject>().Send(id, TNet.Target.All, args);
    }
}

// One example process (host or joined client) driven through stdin; stdout is collected.
public sealed class Proc : IDisposable
{
    readonly Process p;
    readonly List<string> lines = new List<string>();
    int shows;

    public Proc(params string[] args)
    {
        ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
        info.ArgumentList.Add(typeof(London).Assembly.Location);
        Array.ForEach(args, info.ArgumentList.Add);
        p = Process.Start(info);
        // Output arrives on another thread, so every access to lines takes the same lock.
        p.OutputDataReceived += (s, e) => { lock (lines) { if (e.Data != null) lines.Add(e.Data); } };
        p.BeginOutputReadLine();
    }

    public static int FreePort()
    {
        // Port 0 lets the OS pick a free port; the port number is read and the listener is stopped
        // again.
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public string Log
    {
        get { lock (lines) return string.Join("\n", lines); }
    }

    public void Do(params string[] commands)
    {
        Array.ForEach(commands, p.StandardInput.WriteLine);
        p.StandardInput.Flush();
    }

    public int ExitCode
    {
        get
        {
            // The second, unbounded WaitForExit, after a timed wait that succeeded, lets the
            // redirected output events finish. If 30 s pass first, reading ExitCode throws because
            // the process is still running.
            if (p.WaitForExit(30000))
            {
                p.WaitForExit();
            }
            return p.ExitCode;
        }
    }

    // Runs the commands, then `show`; returns that screen.
    public string Show(params string[] commands)
    {
        Do(commands);
        Do("show");
        // shows counts the calls, so the n-th call returns the block that ends at the n-th "--"
        // line. On the second call, for example, that is the lines after the first "--" up to the
        // second.
        shows++;
        Stopwatch t = Stopwatch.StartNew();
        while (t.Elapsed.TotalSeconds < 30)
        {
            lock (lines)
            {
                int end = -1, n = 0;
                for (int i = 0; i < lines.Count && n < shows; i++)
                {
                    if (lines[i] == "--" && ++n == shows)
                    {
                        end = i;
                    }
                }
                if (end >= 0)
                {
                    // For the first block there is no earlier "--", LastIndexOf gives -1, and
                    // start becomes 0.
                    int start = lines.LastIndexOf("--", end - 1) + 1;
                    return string.Join("\n", lines.GetRange(start, end - start));
                }
            }
            System.Threading.Thread.Sleep(20);
        }
        throw new TimeoutException("no show from the game:\n" + Log);
    }

    public void Dispose()
    {
        try
        {
            // The process is first asked to quit; one still running after 3 s is killed. Errors
            // from an already closed stdin are ignored.
            Do("quit");
            p.WaitForExit(3000);
        }
        catch (Exception)
        {
        }
        if (!p.HasExited)
        {
            p.Kill();
        }
    }
}

static class More
{
    public static LampPoint Lamp(float x, float z)
    {
        // Floats are compared exactly, so the lamp must sit at exactly these coordinates; First
        // throws when none does.
        return G.All<LampPoint>().First(l => l.transform.position.x == x && l.transform.position.z == z);
    }

    public static LampPoint Lit()
    {
        return G.All<LampPoint>().First(l => l.state == LampState.Small);
    }

    // The GUI lines of every frame of the run, in order, each once.
    public static List<string> Watch(float seconds)
    {
        List<string> seen = new List<string>();
        // Runs seconds*50 steps, keeping each distinct gui line once, in order of first
        // appearance, so a message shown over many frames appears once.
        for (int i = 0; i < seconds * 50; i++)
        {
            Engine.Step();
            seen.AddRange(Engine.Show().Split('\n').Where(l => l.StartsWith("gui") && !seen.Contains(l)));
        }
        return seen;
    }
}

// Records the answers a player's object gets on an RFC.
public class Spy : MonoBehaviour
{
    public List<object[]> Got = new List<object[]>();

    [TNet.RFC(202)]
    void Answer(object[] args)
    {
        // Each call's arguments are stored as one array, newest last.
        Got.Add(args);
    }
}
