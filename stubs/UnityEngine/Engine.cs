// Stand-in for the Unity player: the scene, level loading, prefabs, the frame loop and the host's view of screen, keyboard and mouse
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static HashSet<string> logged = new HashSet<string>();
        static int deferring;

        internal static List<GameObject> Live()
        {
            return objects.FindAll(go => !go.asset && go.activeInHierarchy);
        }

        static List<MonoBehaviour> Scripts()
        {
            List<MonoBehaviour> found = new List<MonoBehaviour>();
            foreach (GameObject go in Live())
            {
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour)
                    {
                        found.Add((MonoBehaviour)c);
                    }
                }
            }
            return found;
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && mb.started && mb.gameObject.activeInHierarchy;
        }

        internal static object Call(Component target, string name, params object[] args)
        {
            Type type = target.GetType();
            string key = type.FullName + "." + name;
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                {
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (mi.Name == name && mi.GetParameters().Length == args.Length)
                        {
                            m = mi;
                        }
                    }
                }
                methods[key] = m;
            }
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Report(key, e.InnerException);
            }
            return null;
        }

        /// <summary>
        /// Unlike Unity's SendMessage, whose default options log an error when no component has the
        /// method, this gives no sign when nothing receives the message.
        /// </summary>
        internal static void Message(GameObject go, string name, object arg)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.awoken && mb.enabled && !mb.destroyed && go.activeInHierarchy)
                {
                    Call(mb, name, arg);
                }
            }
        }

        /// <summary>
        /// Each distinct pair of method key and exception message is logged only once until Reset,
        /// whereas Unity logs an exception every time it is thrown.
        /// </summary>
        static void Report(string key, Exception e)
        {
            if (logged.Add(key + ": " + e.Message))
            {
                Debug.LogException(e);
            }
        }

        public static void LoadLevel(string name, Action build)
        {
            deferring++;
            try
            {
                build();
            }
            finally
            {
                deferring--;
            }
            foreach (GameObject go in objects.ToArray())
            {
                Wake(go);
            }
            foreach (MonoBehaviour mb in Scripts())
            {
                if (mb.awoken && !mb.destroyed)
                {
                    // OnLevelWasLoaded always gets 0 here, while Unity passes the index of the
                    // level that was loaded.
                    Call(mb, "OnLevelWasLoaded", 0);
                }
            }
        }

        internal static bool Awake(GameObject go)
        {
            return deferring == 0 && !go.asset && go.activeInHierarchy;
        }

        static void Wake(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!c.awoken && !c.destroyed && Awake(go))
                {
                    c.Wake();
                }
            }
        }

        internal static void WakeTree(GameObject go)
        {
            if (!Awake(go))
            {
                return;
            }
            Wake(go);
            foreach (Transform child in go.transform.children.ToArray())
            {
                WakeTree(child.gameObject);
            }
        }

        public static void MakePrefab(GameObject root)
        {
            root.asset = true;
            foreach (Transform child in root.transform.children)
            {
                MakePrefab(child.gameObject);
            }
        }

        public static void RegisterResource(string path, Object asset)
        {
            resources[path] = asset;
        }

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<GameObject> made = new List<GameObject>();
            deferring++;
            try
            {
                GameObject copy = CopyTree(source, null, map, made);
                copy.name = source.name + "(Clone)";
                copy.transform.localPosition = position ?? source.transform.position;
                copy.transform.localRotation = rotation ?? source.transform.rotation;
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is MonoBehaviour)
                    {
                        ((Behaviour)pair.Value).enabled = ((Behaviour)pair.Key).enabled;
                        Serializer.Copy(pair.Key, pair.Value, map, 0);
                    }
                    else if (pair.Key is Component && !(pair.Key is Transform))
                    {
                        for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                        {
                            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            {
                                f.SetValue(pair.Value, Serializer.Map(f.GetValue(pair.Key), map));
                            }
                        }
                        ((Component)pair.Value).Cloned();
                    }
                }
            }
            finally
            {
                deferring--;
            }
            made.ForEach(Wake);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<GameObject> made)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.active = source.active;
            made.Add(copy);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            if (parent != null)
            {
                copy.transform.SetParentLocal(parent);
            }
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    map[c] = copy.Add(c.GetType(), false);
                }
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, copy.transform, map, made);
            }
            return copy;
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj is GameObject || obj is Component)
            {
                pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
            }
            else if (obj)
            {
                // An Object that is neither a GameObject nor a Component is marked destroyed at
                // once and the delay is ignored, whereas Unity honours the delay for any Object.
                obj.destroyed = true;
            }
        }

        static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    DestroyNow(c);
                }
                if (go.transform.parent != null)
                {
                    go.transform.parent.children.Remove(go.transform);
                }
                go.transform.destroyed = true;
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (!(obj is Transform))
            {
                Component c = (Component)obj;
                if (c is MonoBehaviour && c.awoken)
                {
                    Call(c, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine();
            co.owner = owner;
            co.routine = routine;
            if (Advance(co))
            {
                coroutines.Add(co);
            }
            return co;
        }

        static bool Advance(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext())
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Report(co.owner.GetType().FullName + ".coroutine", e);
                return false;
            }
            WaitForSeconds wait = co.routine.Current as WaitForSeconds;
            // Any yielded value other than WaitForSeconds, a nested Coroutine included, just waits
            // one frame here, while Unity waits for a yielded Coroutine to finish.
            co.wakeTime = Time.time + (wait != null ? wait.seconds : 0);
            co.wakeFrame = Time.frameCount + 1;
            return true;
        }

        public static void Step()
        {
            Time.time += Time.deltaTime;
            Time.frameCount++;
            Input.NextFrame();
            foreach (MonoBehaviour mb in Scripts())
            {
                if (mb.awoken && !mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
            // FixedUpdate and the physics step run exactly once per Step, while Unity runs them
            // zero or more times per frame to keep a fixed timestep.
            Phase("FixedUpdate");
            Physics.Step();
            Phase("Update");
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.owner || !co.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(co);
                }
                else if (co.wakeFrame <= Time.frameCount && co.wakeTime <= Time.time + 0.0001f && !Advance(co))
                {
                    coroutines.Remove(co);
                }
            }
            foreach (GameObject go in Live())
            {
                go.components.ForEach(c => c.Tick());
            }
            Phase("LateUpdate");
            GUI.records.Clear();
            // OnGUI runs once per Step with no event handling, while Unity calls it several times
            // a frame, once for each GUI event such as layout and repaint.
            Phase("OnGUI");
            foreach (KeyValuePair<Object, float> pair in pendingDestroys.ToArray())
            {
                if (pair.Value <= Time.time + 0.0001f)
                {
                    pendingDestroys.Remove(pair);
                    DestroyNow(pair.Key);
                }
            }
        }

        static void Phase(string name)
        {
            foreach (MonoBehaviour mb in Scripts())
            {
                if (Runs(mb))
                {
                    GUI.color = Color.white;
                    Call(mb, name);
                }
            }
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                Input.held.Add(key);
            }
            else
            {
                Input.held.Remove(key);
            }
        }

        public static void SetMouse(float x, float y)
        {
            Input.mousePosition = new Vector3(x, Screen.height - y, 0);
        }

        public static string Show()
        {
            StringBuilder text = new StringBuilder();
            foreach (string line in GUI.records)
            {
                text.Append(line).Append('\n');
            }
            foreach (GameObject go in Live())
            {
                List<string> parts = new List<string>();
                foreach (Component c in go.components)
                {
                    string part = c.Shows();
                    if (part != null)
                    {
                        parts.Add(part);
                    }
                }
                if (parts.Count > 0)
                {
                    Vector3 p = go.transform.position;
                    string name = go.name;
                    for (Transform t = go.transform.parent; t != null; t = t.parent)
                    {
                        bool rootLayer = t.parent == null && t.gameObject.layer != go.layer;
                        name = t.name + (rootLayer ? "[" + LayerMask.LayerToName(t.gameObject.layer) + "]" : "") + "/" + name;
                    }
                    text.Append(Format("obj {0} pos ({1:0.0},{2:0.0},{3:0.0}) layer {4}: ", name, Round(p.x), Round(p.y), Round(p.z), LayerMask.LayerToName(go.layer)));
                    text.Append(string.Join("; ", parts)).Append('\n');
                }
            }
            return text.ToString();
        }

        static float Round(float v)
        {
            return (float)Math.Round(v, 1) + 0f;
        }

        internal static string Format(string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.asset && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            coroutines.Clear();
            pendingDestroys.Clear();
            logged.Clear();
            GUI.records.Clear();
            Input.held.Clear();
            Input.NextFrame();
            Input.mousePosition = Vector3.zero;
            Physics.Reset();
            Time.time = 0;
            Time.frameCount = 0;
        }
    }

    static class Serializer
    {
        static bool Custom(Type t)
        {
            return t.IsClass && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);
        }

        static bool Listlike(Type t)
        {
            return t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        internal static void Fill(object o, int depth)
        {
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                object v = f.GetValue(o);
                Type t = f.FieldType;
                if (v == null && t.IsArray)
                {
                    f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                }
                else if (v == null && Listlike(t) || v == null && Custom(t) && depth < 7)
                {
                    v = Activator.CreateInstance(t, true);
                    f.SetValue(o, v);
                }
                if (v != null && Custom(t) && depth < 7)
                {
                    Fill(v, depth + 1);
                }
            }
        }

        internal static void Copy(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(source.GetType()))
            {
                Type t = f.FieldType;
                if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || Listlike(t) || Custom(t))
                {
                    f.SetValue(target, Value(f.GetValue(source), map, depth));
                }
            }
        }

        static object Value(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || depth > 7)
            {
                return null;
            }
            Type t = v.GetType();
            if (t.IsArray)
            {
                Array a = (Array)v;
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(Value(a.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (Listlike(t))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                {
                    copy.Add(Value(item, map, depth + 1));
                }
                return copy;
            }
            if (Custom(t))
            {
                object copy = Activator.CreateInstance(t, true);
                Copy(v, copy, map, depth + 1);
                return copy;
            }
            return Map(v, map);
        }

        internal static object Map(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object;
            Object mapped;
            return (object)o != null && map.TryGetValue(o, out mapped) ? mapped : v;
        }
    }
}
