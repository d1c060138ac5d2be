// Stand-in for UnityEngine's Camera and Screen (Unity 4): a perspective camera that only does the math; nothing is drawn.
namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Screen.width and Screen.height are fixed at 1280 by 720 in this stub, unlike Unity,
        /// which reports the size of the actual game window.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
        public float aspect { get; set; } = (float)Screen.width / Screen.height;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;

        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                Camera cam = go == null ? null : go.GetComponent<Camera>();
                return cam != null && cam.enabled ? cam : null;
            }
        }

        public Matrix4x4 projectionMatrix
        {
            get { return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); }
        }

        // View space looks down -Z, as Unity's (OpenGL convention).
        public Matrix4x4 worldToCameraMatrix
        {
            get { return Matrix4x4.Scale(new Vector3(1, 1, -1)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector3 ndc = projectionMatrix.MultiplyPoint(view);
            return new Vector3((ndc.x + 1) / 2 * Screen.width, (ndc.y + 1) / 2 * Screen.height, -view.z);
        }

        // Starts on the near plane, as Unity's.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float t = System.MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            Vector3 local = new Vector3((position.x / Screen.width * 2 - 1) * t * aspect, (position.y / Screen.height * 2 - 1) * t, 1);
            Vector3 dir = transform.rotation * local;
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }
    }
}
