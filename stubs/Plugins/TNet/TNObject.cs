// Stand-in for TNet's TNObject (global namespace, as in TNet 1.x): names an object alike on every process (uid) and sends RFC calls to its copies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TNet;
using UnityEngine;

public class TNObject : MonoBehaviour
{
    internal static uint pendingUid;
    internal static int pendingOwner;
    static uint sceneCount;
    static readonly Dictionary<uint, TNObject> objects = new Dictionary<uint, TNObject>();
    static readonly Dictionary<Type, MethodInfo[]> rfcs = new Dictionary<Type, MethodInfo[]>();

    // Not serialized: an Instantiate copy keeps what TNManager.Create set up for it.
    uint id;
    int owner = 1;

    public TNObject()
    {
        if (pendingUid != 0)
        {
            id = pendingUid;
            owner = pendingOwner;
            pendingUid = 0;
        }
        else
        {
            id = ++sceneCount;
        }
        objects[id] = this;
    }

    public uint uid
    {
        get { return id; }
    }

    public bool isMine
    {
        get { return owner == TNManager.player.id; }
    }

    public void Send(byte rfcId, Target target, params object[] args)
    {
        Send(rfcId, target == Target.Host ? 1 : 0, target == Target.All, args);
    }

    public void Send(byte rfcId, TNPlayer target, params object[] args)
    {
        Send(rfcId, target.id, false, args);
    }

    /// <summary>
    /// SendQuickly takes the same path as Send in this stub, while TNet's own SendQuickly sends
    /// over UDP where it can.
    /// </summary>
    public void SendQuickly(byte rfcId, Target target, params object[] args)
    {
        Send(rfcId, target, args);
    }

    // to: a player id, or 0 for every other process.
    void Send(byte rfcId, int to, bool here, object[] args)
    {
        args = (object[])args.Clone();
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] is Enum)
            {
                args[i] = Convert.ToInt32(args[i]);
            }
        }
        int self = TNManager.player.id;
        if (to != self)
        {
            TNManager.Send(TNManager.Pack(TNManager.Call, to, w =>
            {
                w.Write(id);
                w.Write(rfcId);
                TNManager.WriteArgs(w, args);
            }));
        }
        if (here || to == self)
        {
            Invoke(rfcId, args);
        }
    }

    internal static void Receive(uint uid, byte rfcId, object[] args)
    {
        TNObject o;
        if (objects.TryGetValue(uid, out o) && o != null)
        {
            o.Invoke(rfcId, args);
        }
    }

    internal static void Clear()
    {
        sceneCount = 0;
        objects.Clear();
    }

    void Invoke(byte rfcId, object[] args)
    {
        foreach (MonoBehaviour b in GetComponents<MonoBehaviour>())
        {
            foreach (MethodInfo m in Rfcs(b.GetType()))
            {
                if (m.GetCustomAttribute<RFC>().id == rfcId)
                {
                    ParameterInfo[] p = m.GetParameters();
                    bool packed = p.Length == 1 && p[0].ParameterType == typeof(object[]);
                    m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, packed ? new object[] { args } : args, null);
                }
            }
        }
    }

    static MethodInfo[] Rfcs(Type type)
    {
        MethodInfo[] list;
        if (!rfcs.TryGetValue(type, out list))
        {
            IEnumerable<MethodInfo> all = new MethodInfo[0];
            for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
            {
                all = all.Concat(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            }
            rfcs[type] = list = all.Where(m => m.IsDefined(typeof(RFC), false)).ToArray();
        }
        return list;
    }
}
