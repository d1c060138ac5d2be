// The start: does Unity's part. Connects as host or client, loads the London level and runs the loop in real time,
// with the keyboard and mouse fed from stdin, one command a line.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program
{
    // Actions for the main thread; a null ends the frame's batch.
    static readonly ConcurrentQueue<Action> input = new ConcurrentQueue<Action>();
    /// <summary>
    /// Set only by queued actions, so it is written and read on the main thread alone, and the loop
    /// always finishes the frame in progress before stopping.
    /// </summary>
    static bool running = true;

    public static int Main(string[] args)
    {
        if (args.Length < 3 || (args[0] != "host" && args[0] != "join"))
        {
            Console.WriteLine("usage: host PORT NAME | join HOST:PORT NAME");
            // Exit codes: 2 for bad arguments, 1 for a join that failed, 0 after a normal quit.
            return 2;
        }
        // The manager component exists before Host or Join so that its Update can hand received
        // messages to the game as the engine steps.
        new GameObject("TNManager").AddComponent<TNManager>();
        if (args[0] == "host")
        {
            TNManager.Host(int.Parse(args[1]), args[2]);
        }
        else if (!TNManager.Join(args[1], args[2]))
        {
            return 1;
        }
        Engine.LoadLevel(GlobalNames.SCENES.London, London.Build);
        new Thread(ReadCommands) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        long frame = 0;
        while (running)
        {
            Action action;
            // The drain stops at the first null and leaves the rest for the next frame. This is
            // how Press puts the key down in one frame and up in the next.
            while (input.TryDequeue(out action) && action != null)
            {
                action();
            }
            Engine.Step();
            frame++;
            // Deadlines are counted from the start, not from the last frame, which keeps 50 frames
            // a second on average. For example, at frame 100 the target is 2000 ms: if 1990 ms
            // have passed it sleeps 10, and after a late frame the following ones skip sleeping
            // until they catch up.
            long wait = frame * 20 - clock.ElapsedMilliseconds;
            if (wait > 0)
            {
                Thread.Sleep((int)wait);
            }
        }
        TNManager.Disconnect();
        return 0;
    }

    /// <summary>
    /// Runs on a background thread and never touches the engine itself; it only enqueues actions
    /// for the main thread. wait and hold sleep this thread, so later commands are read only after
    /// them while the game keeps stepping.
    /// </summary>
    static void ReadCommands()
    {
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            try
            {
                switch (words[0])
                {
                    case "wait":
                        // Delays reading the next command; frames keep running meanwhile.
                        Thread.Sleep(Seconds(words[1]));
                        break;
                    case "hold":
                        // every word is read before a key goes down, so that a bad one holds no key
                        KeyCode[] keys = Array.ConvertAll(words[1..^1], Key);
                        int time = Seconds(words[words.Length - 1]);
                        foreach (KeyCode key in keys)
                        {
                            input.Enqueue(() => Engine.SetKey(key, true));
                        }
                        // The keys stay down for about this much real time. Each enqueued down or
                        // up takes effect in whatever frame next drains the queue.
                        Thread.Sleep(time);
                        foreach (KeyCode key in keys)
                        {
                            input.Enqueue(() => Engine.SetKey(key, false));
                        }
                        break;
                    case "press":
                        Press(Key(words[1]));
                        break;
                    case "mouse":
                    case "click":
                        // The invariant culture makes "0.5" parse the same under any locale.
                        float x = float.Parse(words[1], CultureInfo.InvariantCulture);
                        float y = float.Parse(words[2], CultureInfo.InvariantCulture);
                        input.Enqueue(() => Engine.SetMouse(x, y));
                        if (words[0] == "click")
                        {
                            // The move is queued before the press, so it is applied in the same
                            // frame as the key going down, and the click lands at the new
                            // position.
                            Press(KeyCode.Mouse0);
                        }
                        break;
                    case "show":
                        // The "--" line marks where each screen ends, so a reader of stdout can
                        // split the output into screens.
                        input.Enqueue(() => Console.WriteLine(Engine.Show() + "--"));
                        break;
                    case "quit":
                        input.Enqueue(() => running = false);
                        // Reading stops here, and the enqueue after the loop is skipped, since
                        // quit has already queued the stop.
                        return;
                    default:
                        Console.WriteLine("unknown command: " + line);
                        break;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                // A missing word gives IndexOutOfRangeException or ArgumentOutOfRangeException, a
                // bad number FormatException, and an unknown key name ArgumentException. The line
                // is reported and reading goes on.
                Console.WriteLine("bad command: " + line);
            }
        }
        // End of stdin stops the game just as quit does.
        input.Enqueue(() => running = false);
    }

    /// <summary>
    /// Because of the null between them, the key is down for exactly one frame.
    /// </summary>
    static void Press(KeyCode key)
    {
        input.Enqueue(() => Engine.SetKey(key, true));
        input.Enqueue(null);
        input.Enqueue(() => Engine.SetKey(key, false));
    }

    static int Seconds(string s)
    {
        // Seconds become truncated milliseconds: "1.5" gives 1500, "0.0125" gives 12.
        return (int)(float.Parse(s, CultureInfo.InvariantCulture) * 1000);
    }

    static KeyCode Key(string name)
    {
        // Names must match KeyCode members with the same case, such as W or LeftShift; any other
        // name throws ArgumentException, which ReadCommands catches.
        return (KeyCode)Enum.Parse(typeof(KeyCode), name);
    }
}
