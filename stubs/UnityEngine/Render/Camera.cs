// Stand-in for Unity's UnityEngine.Camera and CameraClearFlags (engine not available here): its
// settings, and real perspective / orthographic projection between world, viewport and screen for
// the fixed Screen size (or the target texture's size).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3
    }

    public class Camera : Behaviour
    {
        private float? m_Aspect;
        private Matrix4x4? m_Projection;

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        /// <summary>Unity's default camera background, RGBA(49, 77, 121, 5) / 255.</summary>
        public Color backgroundColor { get; set; } = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0.0196078438f);
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public float depth { get; set; }
        /// <summary>Normalised viewport rectangle on the screen.</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        /// <summary>The first enabled camera tagged "MainCamera" on an active GameObject, or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in allCameras)
                    if (c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        /// <summary>The enabled cameras on active GameObjects.</summary>
        public static Camera[] allCameras
        {
            get
            {
                var result = new List<Camera>();
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c != null && c.isActiveAndEnabled) result.Add(c);
                return result.ToArray();
            }
        }

        private float TargetWidth => targetTexture != null ? targetTexture.width : Screen.width;
        private float TargetHeight => targetTexture != null ? targetTexture.height : Screen.height;

        public Rect pixelRect
        {
            get => new Rect(rect.x * TargetWidth, rect.y * TargetHeight, rect.width * TargetWidth, rect.height * TargetHeight);
            set => rect = new Rect(value.x / TargetWidth, value.y / TargetHeight, value.width / TargetWidth, value.height / TargetHeight);
        }

        /// <summary>Width / height; follows the pixel size until set.</summary>
        public float aspect
        {
            get => m_Aspect ?? (pixelRect.height > 0f ? pixelRect.width / pixelRect.height : 1f);
            set => m_Aspect = value;
        }

        /// <summary>World to camera space (camera looks down -Z in that space, OpenGL style, as in Unity).</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Transform t = transform;
                Matrix4x4 world = t != null ? Matrix4x4.TRS(t.position, t.rotation, Vector3.one) : Matrix4x4.identity;
                return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * world.inverse;
            }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_Projection.HasValue) return m_Projection.Value;
                if (orthographic)
                {
                    float h = orthographicSize, w = orthographicSize * aspect;
                    return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
                }
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            set => m_Projection = value;
        }

        // ---- projection ----

        /// <summary>x, y in 0..1 across the camera's viewport; z is the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 cam = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 clip = projectionMatrix * new Vector4(cam.x, cam.y, cam.z, 1f);
            if (clip.w == 0f) return new Vector3(0.5f, 0.5f, -cam.z);
            return new Vector3(clip.x / clip.w * 0.5f + 0.5f, clip.y / clip.w * 0.5f + 0.5f, -cam.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        /// <summary>Ray from the near plane through the viewport point.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            ViewportLine(position, out Vector3 near, out Vector3 far);
            return new Ray(near, far - near);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));

        // The world points on the near and far planes under a viewport position.
        private void ViewportLine(Vector3 viewport, out Vector3 near, out Vector3 far)
        {
            Matrix4x4 inv = (projectionMatrix * worldToCameraMatrix).inverse;
            float x = viewport.x * 2f - 1f, y = viewport.y * 2f - 1f;
            near = inv.MultiplyPoint(new Vector3(x, y, -1f));
            far = inv.MultiplyPoint(new Vector3(x, y, 1f));
        }

        public static float HorizontalToVerticalFieldOfView(float horizontalFieldOfView, float aspectRatio) =>
            2f * Mathf.Atan(Mathf.Tan(horizontalFieldOfView * Mathf.Deg2Rad * 0.5f) / aspectRatio) * Mathf.Rad2Deg;
    }
}
