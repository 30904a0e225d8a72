// Stand-in for UnityEngine's Camera (Unity engine): a perspective or orthographic projection from its transform, for screen and world conversions.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static readonly List<Camera> s_Cameras = new List<Camera>();

        private Matrix4x4? m_CustomProjection;

        public Camera()
        {
            lock (s_Cameras)
            {
                s_Cameras.Add(this);
            }
        }

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public int pixelWidth { get { return Math.Max(1, (int)(Screen.width * rect.width)); } }
        public int pixelHeight { get { return Math.Max(1, (int)(Screen.height * rect.height)); } }
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        public static Camera main
        {
            get
            {
                Camera any = null;
                foreach (Camera cam in Registered())
                {
                    if (cam.tag == "MainCamera")
                    {
                        return cam;
                    }
                    if (any == null)
                    {
                        any = cam;
                    }
                }
                return any;
            }
        }

        private static List<Camera> Registered()
        {
            List<Camera> live = new List<Camera>();
            lock (s_Cameras)
            {
                s_Cameras.RemoveAll(c => c == null);
                foreach (Camera cam in s_Cameras)
                {
                    if (cam.isActiveAndEnabled)
                    {
                        live.Add(cam);
                    }
                }
                if (live.Count == 0)
                {
                    foreach (Camera cam in FindObjectsOfType<Camera>())
                    {
                        if (!s_Cameras.Contains(cam))
                        {
                            s_Cameras.Add(cam);
                            if (cam.isActiveAndEnabled)
                            {
                                live.Add(cam);
                            }
                        }
                    }
                }
            }
            return live;
        }

        public Matrix4x4 worldToCameraMatrix
        {
            get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_CustomProjection.HasValue)
                {
                    return m_CustomProjection.Value;
                }
                if (orthographic)
                {
                    float h = orthographicSize;
                    float w = h * aspect;
                    return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
                }
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            set { m_CustomProjection = value; }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector4 clip = projectionMatrix * (worldToCameraMatrix * new Vector4(position.x, position.y, position.z, 1f));
            float w = clip.w == 0f ? 1e-6f : clip.w;
            float depthAlong = Vector3.Dot(position - transform.position, transform.forward);
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, depthAlong);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float ndcX = position.x * 2f - 1f;
            float ndcY = position.y * 2f - 1f;
            float halfHeight;
            float localX;
            float localY;
            if (orthographic)
            {
                halfHeight = orthographicSize;
                localX = ndcX * halfHeight * aspect;
                localY = ndcY * halfHeight;
            }
            else
            {
                halfHeight = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f) * position.z;
                localX = ndcX * halfHeight * aspect;
                localY = ndcY * halfHeight;
            }
            return transform.position + transform.rotation * new Vector3(localX, localY, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            if (orthographic)
            {
                return new Ray(near, transform.forward);
            }
            return new Ray(near, near - transform.position);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }
    }
}
