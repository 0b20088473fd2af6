// Stand-in for the game engine: the camera. There is no renderer here; the camera only does the
// perspective projection between the world and the host's screen (Screen.width x Screen.height,
// origin bottom left as in the engine) from its transform and field of view.
using System.Linq;

namespace UnityEngine
{
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get { return EngineLoop.Live<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
        }

        /// <summary>The older name of Camera.main.</summary>
        public static Camera mainCamera { get { return main; } }

        public float aspect { get { return Screen.width / (float)Screen.height; } }

        float TanHalfFov { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        /// <summary>A point in the world as x, y in 0..1 across the view and z, its depth along the view in world units.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            float x = Vector3.Dot(d, transform.right);
            float y = Vector3.Dot(d, transform.up);
            float z = Vector3.Dot(d, transform.forward);
            float t = TanHalfFov;
            return new Vector3(0.5f + 0.5f * x / (z * t * aspect), 0.5f + 0.5f * y / (z * t), z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        /// <summary>The ray from the near plane through a screen pixel (origin bottom left).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float t = TanHalfFov;
            float dx = (2f * position.x / Screen.width - 1f) * t * aspect;
            float dy = (2f * position.y / Screen.height - 1f) * t;
            Vector3 dir = transform.right * dx + transform.up * dy + transform.forward;
            return new Ray(transform.position + dir * nearClipPlane, dir.normalized);
        }

        /// <summary>The engine's perspective matrix for this camera.</summary>
        public Matrix4x4 projectionMatrix
        {
            get
            {
                float t = TanHalfFov, n = nearClipPlane, f = farClipPlane;
                Matrix4x4 m = new Matrix4x4();
                m.m00 = 1f / (t * aspect);
                m.m11 = 1f / t;
                m.m22 = -(f + n) / (f - n);
                m.m23 = -2f * f * n / (f - n);
                m.m32 = -1f;
                return m;
            }
        }

        /// <summary>World to camera space, which looks down -z as in the engine.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Vector3 r = transform.right, u = transform.up, f = transform.forward, p = transform.position;
                Matrix4x4 m = new Matrix4x4();
                m.m00 = r.x; m.m01 = r.y; m.m02 = r.z; m.m03 = -Vector3.Dot(r, p);
                m.m10 = u.x; m.m11 = u.y; m.m12 = u.z; m.m13 = -Vector3.Dot(u, p);
                m.m20 = -f.x; m.m21 = -f.y; m.m22 = -f.z; m.m23 = Vector3.Dot(f, p);
                m.m33 = 1f;
                return m;
            }
        }
    }
}
