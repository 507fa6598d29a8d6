// Stand-in for UnityEngine's mesh, material, texture, camera, physics and particle types. There is
// no renderer: meshes, materials and sprites are plain data; a camera ray goes straight down.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv, uv2, uv3, uv4;
        public int[] triangles = new int[0];
        public Matrix4x4[] bindposes;
        public BoneWeight[] boneWeights;
        public Bounds bounds;
        public Color[] colors;
        public Color32[] colors32;
        public Vector3[] normals;
        public int subMeshCount = 1;
        public Vector4[] tangents;

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();

        // Each vertex normal is the sum of its triangles' area-weighted normals.
        public void RecalculateNormals()
        {
            normals = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                Vector3 a = vertices[triangles[i]], b = vertices[triangles[i + 1]], c = vertices[triangles[i + 2]];
                Vector3 n = Vector3.Cross(b - a, c - a);
                for (int k = 0; k < 3; k++) normals[triangles[i + k]] += n;
            }
            for (int i = 0; i < normals.Length; i++) normals[i] = normals[i].normalized;
        }

        /// <summary>
        /// Unity's Clear also drops uv, colors, tangents and other vertex data; this stub resets
        /// only these three.
        /// </summary>
        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            normals = null;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        bool ownMaterial;

        // Reading gives this renderer its own copy the first time, as in Unity.
        public Material material
        {
            get
            {
                if (!ownMaterial && sharedMaterial != null) sharedMaterial = new Material(sharedMaterial);
                ownMaterial = true;
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownMaterial = false;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        public Color color = Color.white;
        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }

    public class Texture2D : Object
    {
        readonly Color[] pixels;
        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.white;
        }

        /// <summary>
        /// Always clamps; Unity clamps or repeats by the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }

    public class Gradient { }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public struct LayerMask
    {
        public int value;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider { }

    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera") is { Length: > 0 } cams ? cams[0].GetComponent<Camera>() : null;

        // The plate seen from above: screen x, y are world x, z.
        public Ray ScreenPointToRay(Vector3 pos) => new Ray(new Vector3(pos.x, 1000f, pos.y), new Vector3(0, -1, 0));
    }

    public static class Physics
    {
        // Hits the highest active box (its object's world position and scale) under a downward ray.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            // Only the origin's x and z are read; unlike Unity, the direction and box rotation are
            // ignored.
            hitInfo = default;
            float top = float.NegativeInfinity;
            foreach (GameObject go in EngineHost.objects)
            {
                var box = go.GetComponent<BoxCollider>();
                if (box == null || !box.enabled || !go.activeInHierarchy) continue;
                Vector3 p = go.transform.position, s = go.transform.lossyScale;
                if (Mathf.Abs(ray.origin.x - p.x) > Mathf.Abs(s.x) / 2 || Mathf.Abs(ray.origin.z - p.z) > Mathf.Abs(s.z) / 2) continue;
                if (p.y + Mathf.Abs(s.y) / 2 <= top) continue;
                top = p.y + Mathf.Abs(s.y) / 2;
                hitInfo = new RaycastHit { collider = box };
            }
            return hitInfo.collider != null;
        }
    }

    public class ParticleSystem : Component
    {
        const float duration = 0.5f;
        float playTime;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            playTime = 0;
        }

        // Stops after its duration and tells the scripts on its object.
        internal override void Tick()
        {
            if (!isPlaying) return;
            playTime += Time.deltaTime;
            if (playTime < duration) return;
            isPlaying = false;
            // Sent on every stop here; Unity sends it only when the main module's stop action is
            // Callback, and takes the duration from that module.
            EngineHost.Send(gameObject, "OnParticleSystemStopped");
        }
    }
}
