// Stand-in for the Unity engine's camera, renderers and physics: an orthographic camera looking
// along +z, and rays that hit the unit quads carrying a MeshCollider. Nothing is drawn.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.s_Objects)
                {
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && go.activeInHierarchy)
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float aspect = (float)Screen.width / Screen.height;
            Vector3 p = transform.position;
            p.x += (pos.x / Screen.width * 2 - 1) * orthographicSize * aspect;
            p.y += (pos.y / Screen.height * 2 - 1) * orthographicSize;
            return new Ray(p, new Vector3(0, 0, 1));
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector2 textureCoord;
    }

    public class Collider : Component
    {
    }

    /// <summary>Unity's built-in quad: one unit square in the XY plane, scaled by the transform.</summary>
    public class MeshCollider : Collider
    {
    }

    public static class Physics
    {
        /// <summary>The nearest quad in front of the ray's origin that the ray passes through.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (GameObject go in Engine.s_Objects)
            {
                MeshCollider col = go.GetComponent<MeshCollider>();
                if (col == null || !go.activeInHierarchy)
                {
                    continue;
                }
                Vector3 p = go.transform.position;
                Vector3 s = go.transform.localScale;
                float u = (ray.origin.x - p.x) / s.x + 0.5f;
                float v = (ray.origin.y - p.y) / s.y + 0.5f;
                float distance = p.z - ray.origin.z;
                if (u >= 0 && u < 1 && v >= 0 && v < 1 && distance >= 0 && distance < nearest)
                {
                    nearest = distance;
                    hit.collider = col;
                    hit.textureCoord = new Vector2(u, v);
                }
            }
            return hit.collider != null;
        }
    }

    public class Material : Object
    {
        public Texture mainTexture;
        public Color color = Color.white;

        public Material(Material source)
        {
            if (source != null)
            {
                mainTexture = source.mainTexture;
                color = source.color;
            }
        }
    }

    public class Renderer : Component
    {
        private bool m_Instanced;
        public Material sharedMaterial;

        /// <summary>This renderer's own copy of its material, made on first use as in Unity.</summary>
        public Material material
        {
            get
            {
                if (!m_Instanced)
                {
                    sharedMaterial = new Material(sharedMaterial);
                    m_Instanced = true;
                }
                return sharedMaterial;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
