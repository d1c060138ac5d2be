// Stand-in for UnityEngine's physics (Unity 4): Collider, BoxCollider, SphereCollider, CharacterController, Physics, RaycastHit, LayerMask; colliders are world AABBs
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Collider shapes are reduced to world axis-aligned boxes, which raycasts, trigger checks and
    /// CharacterController.Move all test against.
    /// </summary>
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2) - 0.5f);
                    b.Encapsulate(new Bounds(transform.TransformPoint(center + Vector3.Scale(corner, size)), Vector3.zero));
                }
                return b;
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), Vector3.one * r * 2);
            }
        }
    }

    public class CharacterController : Collider
    {
        public Vector3 center;
        public float height = 2, radius = 0.5f;

        public override Bounds bounds
        {
            get { return new Bounds(transform.position + center, new Vector3(radius * 2, height, radius * 2)); }
        }

        /// <summary>
        /// Unlike Unity, whose Move sweeps the capsule and returns CollisionFlags, this stub moves
        /// first, then pushes out of each overlapping solid along the axis of least overlap, and
        /// returns nothing.
        /// </summary>
        public void Move(Vector3 motion)
        {
            transform.position += motion;
            foreach (Collider other in Physics.Solids())
            {
                Transform t = other.transform;
                if (t.IsChildOf(transform) || transform.IsChildOf(t))
                {
                    continue;
                }
                Bounds a = bounds, b = other.bounds;
                Vector3 lo = b.max - a.min, hi = a.max - b.min;
                float[] up = { lo.x, lo.y, lo.z }, down = { hi.x, hi.y, hi.z };
                float best = float.MaxValue;
                int axis = 0;
                for (int i = 0; i < 3; i++)
                {
                    if (Mathf.Min(up[i], down[i]) < best)
                    {
                        best = Mathf.Min(up[i], down[i]);
                        axis = i;
                    }
                }
                float d = up[axis] < down[axis] ? up[axis] : -down[axis];
                Vector3 push = new Vector3(axis == 0 ? d : 0, axis == 1 ? d : 0, axis == 2 ? d : 0);
                if (best > 0)
                {
                    transform.position += push;
                }
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Vector2 textureCoord;

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }

    public struct LayerMask
    {
        static List<string> names = new List<string> { "Default" };

        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            LayerMask mask = new LayerMask();
            mask.value = value;
            return mask;
        }

        /// <summary>
        /// An unknown name is added and given a new layer index here, whereas Unity returns -1.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (!names.Contains(layerName))
            {
                names.Add(layerName);
            }
            int i = names.IndexOf(layerName);
            return i == 0 ? 0 : i + 7;
        }

        public static string LayerToName(int layer)
        {
            int i = layer == 0 ? 0 : layer - 7;
            return i >= 1 && i < names.Count || i == 0 ? names[i] : "";
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

        static List<Collider> All()
        {
            List<Collider> found = new List<Collider>();
            foreach (GameObject go in Engine.Live())
            {
                foreach (Component c in go.components)
                {
                    if (c is Collider && ((Collider)c).enabled)
                    {
                        found.Add((Collider)c);
                    }
                }
            }
            return found;
        }

        internal static List<Collider> Solids()
        {
            return All().FindAll(c => !c.isTrigger);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            foreach (RaycastHit hit in RaycastAll(ray.origin, ray.direction, maxDistance, layerMask))
            {
                if (hitInfo.collider == null || hit.distance <= hitInfo.distance)
                {
                    hitInfo = hit;
                }
            }
            return hitInfo.collider != null;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            Ray ray = new Ray(origin, direction);
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Solids())
            {
                Bounds b = c.bounds;
                float d;
                if ((layerMask >> c.gameObject.layer & 1) != 0 && !b.Contains(ray.origin) && b.IntersectRay(ray, out d) && d <= maxDistance)
                {
                    RaycastHit hit = new RaycastHit();
                    hit.distance = d;
                    hit.collider = c;
                    hit.point = ray.GetPoint(d);
                    // Unity fills textureCoord only for mesh colliders; here it is the hit's x and
                    // z position across the box.
                    hit.textureCoord = new Vector2((hit.point.x - b.min.x) / b.size.x, (hit.point.z - b.min.z) / b.size.z);
                    hits.Add(hit);
                }
            }
            return hits.ToArray();
        }

        /// <summary>
        /// Only trigger enter and exit are sent, with no OnTriggerStay and no collision messages,
        /// and no Rigidbody is needed on either collider, unlike Unity.
        /// </summary>
        internal static void Step()
        {
            List<Collider> all = All();
            List<Bounds> boxes = all.ConvertAll(c => c.bounds);
            HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    if ((all[i].isTrigger || all[j].isTrigger) && all[i].gameObject != all[j].gameObject && boxes[i].Intersects(boxes[j]))
                    {
                        KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(all[i], all[j]);
                        if (!touching.Contains(pair) && !touching.Contains(new KeyValuePair<Collider, Collider>(all[j], all[i])))
                        {
                            Tell(pair, "OnTriggerEnter");
                        }
                        now.Add(pair);
                    }
                }
            }
            foreach (KeyValuePair<Collider, Collider> pair in touching)
            {
                if (!now.Contains(pair) && !now.Contains(new KeyValuePair<Collider, Collider>(pair.Value, pair.Key)))
                {
                    Tell(pair, "OnTriggerExit");
                }
            }
            touching = now;
        }

        static void Tell(KeyValuePair<Collider, Collider> pair, string message)
        {
            Engine.Message(pair.Key.gameObject, message, pair.Value);
            Engine.Message(pair.Value.gameObject, message, pair.Key);
        }

        internal static void Reset()
        {
            touching.Clear();
        }
    }
}
