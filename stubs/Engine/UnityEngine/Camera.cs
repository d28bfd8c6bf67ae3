// Stand-in for the engine's UnityEngine.Camera: nothing is drawn; the camera keeps its settings and converts points
// between world, viewport and screen space as an orthographic camera at its transform's position and rotation,
// looking along its forward axis, over the whole Screen (perspective projection is not modelled).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static readonly List<Camera> s_Cameras = new List<Camera>();

        public Camera()
        {
            s_Cameras.Add(this);
        }

        /// <summary>The first enabled camera tagged "MainCamera"; failing that, the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                for (int i = s_Cameras.Count - 1; i >= 0; i--)
                    if (s_Cameras[i] == null) s_Cameras.RemoveAt(i);
                foreach (Camera c in s_Cameras)
                {
                    if (!c.isActiveAndEnabled) continue;
                    if (c.gameObject.tag == "MainCamera") return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;

        private float m_Aspect = -1f;

        /// <summary>Width over height: the screen's unless set; ResetAspect goes back to the screen's.</summary>
        public float aspect
        {
            get => m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight;
            set => m_Aspect = value;
        }

        public void ResetAspect() => m_Aspect = -1f;

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        //--- conversions (viewport: 0..1 over the view; screen: pixels from the lower-left corner; z: distance along forward)

        private Vector3 camPosition => transform != null ? transform.position : Vector3.zero;
        private Quaternion camRotation => transform != null ? transform.rotation : Quaternion.identity;

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfH = orthographicSize;
            float halfW = halfH * aspect;
            Vector3 local = new Vector3((position.x * 2f - 1f) * halfW, (position.y * 2f - 1f) * halfH, position.z);
            return camPosition + camRotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(camRotation) * (position - camPosition);
            float halfH = orthographicSize;
            float halfW = halfH * aspect;
            return new Vector3(local.x / (2f * halfW) + 0.5f, local.y / (2f * halfH) + 0.5f, local.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position) =>
            new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);

        public Vector3 ScreenToViewportPoint(Vector3 position) =>
            new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        /// <summary>The ray from the screen point on the near plane along the camera's forward axis.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, camRotation * Vector3.forward);
        }
    }
}
