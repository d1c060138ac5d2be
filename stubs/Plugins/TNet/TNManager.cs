// Stand-in for TNet's TNManager (global namespace, as in TNet 1.x): a loopback relay over TCP; the host process listens and relays, each player is a process.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TNet;
using UnityEngine;

public class TNManager : MonoBehaviour
{
    // Message: kind, to (a player id, 0 = every process but the sender's; for Welcome/Joined/Left the player concerned), body.
    internal const byte Call = 0, Spawn = 1, Welcome = 2, Joined = 3, Left = 4;

    public static GameObject[] objects;

    static readonly object sync = new object();
    static readonly SortedDictionary<int, TNPlayer> peers = new SortedDictionary<int, TNPlayer>();
    static readonly Dictionary<int, Link> links = new Dictionary<int, Link>();
    static readonly ConcurrentQueue<byte[]> inbox = new ConcurrentQueue<byte[]>();
    static readonly HashSet<string> logged = new HashSet<string>();
    static TNPlayer self = new TNPlayer(1);
    static TcpListener listener;
    static Link server;
    static int nextId;
    static int created;

    public static bool isHosting
    {
        get { return server == null; }
    }

    public static TNPlayer player
    {
        get { return self; }
    }

    public static TNet.List<TNPlayer> players
    {
        get
        {
            TNet.List<TNPlayer> list = new TNet.List<TNPlayer>();
            lock (sync)
            {
                foreach (TNPlayer p in peers.Values)
                {
                    list.Add(p);
                }
            }
            return list;
        }
    }

    public static void Host(int port, string name)
    {
        self = new TNPlayer(1) { name = name };
        nextId = 2;
        TcpListener l = listener = new TcpListener(IPAddress.Any, port);
        l.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    Link link = new Link(l.AcceptTcpClient());
                    new Thread(() => Serve(link)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
            }
        }) { IsBackground = true }.Start();
    }

    public static bool Join(string address, string name)
    {
        int colon = address.LastIndexOf(':');
        TcpClient tcp = new TcpClient();
        try
        {
            tcp.Connect(address.Substring(0, colon), int.Parse(address.Substring(colon + 1)));
            tcp.ReceiveTimeout = 5000;
            Link link = new Link(tcp);
            link.Send(Encoding.UTF8.GetBytes(name));
            BinaryReader r = new BinaryReader(new MemoryStream(link.Receive()));
            r.ReadByte();
            self = new TNPlayer(r.ReadInt32()) { name = name };
            for (int n = r.ReadInt32(); n > 0; n--)
            {
                TNPlayer p = new TNPlayer(r.ReadInt32()) { name = r.ReadString() };
                peers[p.id] = p;
            }
            tcp.ReceiveTimeout = 0;
            server = link;
            new Thread(() => Listen(link)) { IsBackground = true }.Start();
            return true;
        }
        catch (Exception e)
        {
            Debug.Log("Could not join " + address + ": " + e.Message);
            tcp.Close();
            return false;
        }
    }

    public static void Disconnect()
    {
        lock (sync)
        {
            if (listener != null)
            {
                listener.Stop();
            }
            if (server != null)
            {
                server.Close();
            }
            foreach (Link l in links.Values)
            {
                l.Close();
            }
            listener = null;
            server = null;
            links.Clear();
            peers.Clear();
        }
        inbox.Clear();
        self = new TNPlayer(1);
        created = 0;
        TNObject.Clear();
    }

    public static void Create(GameObject prefab, Vector3 pos, Quaternion rot)
    {
        int index = Array.IndexOf(objects, prefab);
        uint uid = (uint)(self.id << 24 | ++created);
        int owner = self.id;
        // The caller's copy is made at once. When connected, TNet itself creates objects, the
        // caller's included, only once the server answers.
        Make(index, uid, owner, pos, rot);
        Send(Pack(Spawn, 0, w =>
        {
            w.Write(index);
            w.Write(uid);
            w.Write(owner);
            foreach (float f in new[] { pos.x, pos.y, pos.z, rot.x, rot.y, rot.z, rot.w })
            {
                w.Write(f);
            }
        }));
    }

    static void Make(int index, uint uid, int owner, Vector3 pos, Quaternion rot)
    {
        TNObject.pendingUid = uid;
        TNObject.pendingOwner = owner;
        try
        {
            Instantiate(objects[index], pos, rot);
        }
        finally
        {
            TNObject.pendingUid = 0;
        }
    }

    void Update()
    {
        byte[] msg;
        while (inbox.TryDequeue(out msg))
        {
            try
            {
                BinaryReader r = new BinaryReader(new MemoryStream(msg));
                byte kind = r.ReadByte();
                r.ReadInt32();
                if (kind == Spawn)
                {
                    Make(r.ReadInt32(), r.ReadUInt32(), r.ReadInt32(), new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()),
                        new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle()));
                }
                else
                {
                    TNObject.Receive(r.ReadUInt32(), r.ReadByte(), ReadArgs(r));
                }
            }
            catch (Exception e)
            {
                if (logged.Add(e.Message + e.TargetSite))
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    internal static byte[] Pack(byte kind, int to, Action<BinaryWriter> body)
    {
        MemoryStream m = new MemoryStream();
        BinaryWriter w = new BinaryWriter(m);
        w.Write(kind);
        w.Write(to);
        body(w);
        return m.ToArray();
    }

    internal static void WriteArgs(BinaryWriter w, object[] args)
    {
        w.Write(args.Length);
        foreach (object a in args)
        {
            switch (a)
            {
                case int i: w.Write((byte)0); w.Write(i); break;
                case uint u: w.Write((byte)1); w.Write(u); break;
                case bool b: w.Write((byte)2); w.Write(b); break;
                case float f: w.Write((byte)3); w.Write(f); break;
                case string s: w.Write((byte)4); w.Write(s); break;
                case byte[] d: w.Write((byte)5); w.Write(d.Length); w.Write(d); break;
                case Vector3 v: w.Write((byte)6); w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
                default: throw new ArgumentException("TNet can't send " + a);
            }
        }
    }

    static object[] ReadArgs(BinaryReader r)
    {
        object[] args = new object[r.ReadInt32()];
        for (int i = 0; i < args.Length; i++)
        {
            switch (r.ReadByte())
            {
                case 0: args[i] = r.ReadInt32(); break;
                case 1: args[i] = r.ReadUInt32(); break;
                case 2: args[i] = r.ReadBoolean(); break;
                case 3: args[i] = r.ReadSingle(); break;
                case 4: args[i] = r.ReadString(); break;
                case 5: args[i] = r.ReadBytes(r.ReadInt32()); break;
                default: args[i] = new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); break;
            }
        }
        return args;
    }

    // From this process: a client hands everything to the host, the host relays it.
    internal static void Send(byte[] msg)
    {
        if (server != null)
        {
            server.Send(msg);
        }
        else if (listener != null)
        {
            Route(self.id, msg);
        }
    }

    // On the host: pass a message from player `from` to its targets, this process included.
    static void Route(int from, byte[] msg)
    {
        int to = BitConverter.ToInt32(msg, 1);
        lock (sync)
        {
            foreach (KeyValuePair<int, Link> l in links)
            {
                if (to == 0 ? l.Key != from : l.Key == to)
                {
                    l.Value.Send(msg);
                }
            }
        }
        if (from != self.id && (to == 0 || to == self.id))
        {
            inbox.Enqueue(msg);
        }
    }

    // On the host, one thread per client: welcome it, then relay what it sends until it leaves.
    static void Serve(Link link)
    {
        try
        {
            TNPlayer p = new TNPlayer(0) { name = Encoding.UTF8.GetString(link.Receive()) };
            lock (sync)
            {
                p.id = link.id = nextId++;
                link.Send(Pack(Welcome, p.id, w =>
                {
                    w.Write(peers.Count + 1);
                    w.Write(self.id);
                    w.Write(self.name);
                    foreach (TNPlayer o in peers.Values)
                    {
                        w.Write(o.id);
                        w.Write(o.name);
                    }
                }));
                byte[] joined = Pack(Joined, p.id, w => w.Write(p.name));
                foreach (Link o in links.Values)
                {
                    o.Send(joined);
                }
                links[p.id] = link;
                peers[p.id] = p;
            }
            while (true)
            {
                Route(link.id, link.Receive());
            }
        }
        catch (Exception)
        {
        }
        lock (sync)
        {
            Link l;
            if (links.TryGetValue(link.id, out l) && l == link)
            {
                links.Remove(link.id);
                peers.Remove(link.id);
                byte[] left = Pack(Left, link.id, w => { });
                foreach (Link o in links.Values)
                {
                    o.Send(left);
                }
            }
        }
        link.Close();
    }

    // On a client: read what the host sends.
    static void Listen(Link link)
    {
        try
        {
            while (true)
            {
                byte[] msg = link.Receive();
                int id = BitConverter.ToInt32(msg, 1);
                if (msg[0] == Joined)
                {
                    TNPlayer p = new TNPlayer(id) { name = new BinaryReader(new MemoryStream(msg, 5, msg.Length - 5)).ReadString() };
                    lock (sync)
                    {
                        peers[id] = p;
                    }
                }
                else if (msg[0] == Left)
                {
                    lock (sync)
                    {
                        peers.Remove(id);
                    }
                }
                else
                {
                    inbox.Enqueue(msg);
                }
            }
        }
        catch (Exception)
        {
        }
    }

    // One TCP connection: length-prefixed messages.
    class Link
    {
        public int id;
        readonly TcpClient tcp;
        readonly BinaryReader reader;
        readonly BinaryWriter writer;

        public Link(TcpClient tcp)
        {
            this.tcp = tcp;
            tcp.NoDelay = true;
            reader = new BinaryReader(tcp.GetStream());
            writer = new BinaryWriter(tcp.GetStream());
        }

        public byte[] Receive()
        {
            int n = reader.ReadInt32();
            byte[] msg = reader.ReadBytes(n);
            if (msg.Length < n)
            {
                throw new EndOfStreamException();
            }
            return msg;
        }

        // A peer that has gone away just misses the message.
        public void Send(byte[] msg)
        {
            lock (writer)
            {
                try
                {
                    writer.Write(msg.Length);
                    writer.Write(msg);
                    writer.Flush();
                }
                catch (Exception)
                {
                }
            }
        }

        public void Close()
        {
            tcp.Close();
        }
    }
}
