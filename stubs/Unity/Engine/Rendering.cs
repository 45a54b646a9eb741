// Stand-in for the engine's scene parts that the renderer and physics would use: Camera (perspective
// projection), Renderer with per-renderer material copies and world bounds, meshes, materials,
// shaders, textures (decode and encode through SkiaSharp; a captured frame is blank pixels), line
// and text renderers, Animator state, Projector, colliders with ray casts, Rigidbody and the
// placeholder model an asset bundle gives (its format is not decoded).
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                return Engine.Objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy)
                    .SelectMany(o => o.components).OfType<Camera>().FirstOrDefault(c => c.enabled);
            }
        }

        float Tan { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }
        float Aspect { get { return (float)Screen.width / Screen.height; } }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((l.x / (l.z * Tan * Aspect) + 1) / 2 * Screen.width, (l.y / (l.z * Tan) + 1) / 2 * Screen.height, l.z);
        }

        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 d = new Vector3((2 * s.x / Screen.width - 1) * Tan * Aspect, (2 * s.y / Screen.height - 1) * Tan, 1);
            return new Ray(transform.position, transform.rotation * d);
        }
    }

    public class Shader : Object
    {
        static Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static Dictionary<string, int> ids = new Dictionary<string, int>();
        public static Shader Find(string name)
        {
            if (!shaders.ContainsKey(name)) shaders[name] = new Shader { name = name };
            return shaders[name];
        }
        public static int PropertyToID(string name)
        {
            if (!ids.ContainsKey(name)) ids[name] = ids.Count + 1;
            return ids[name];
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;
        Dictionary<int, float> floats = new Dictionary<int, float>();

        public Material(Shader shader) { this.shader = shader; name = shader == null ? "Default-Material" : shader.name; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            floats = new Dictionary<int, float>(source.floats);
        }
        internal override Object CloneAsset() { return new Material(this); }
        public void SetFloat(string property, float value) { SetFloat(Shader.PropertyToID(property), value); }
        public void SetFloat(int id, float value) { floats[id] = value; }
        public float GetFloat(int id) { return floats.TryGetValue(id, out float v) ? v : 0f; }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        /// <summary>
        /// Returns the object's hash code as the pointer, whereas Unity returns the texture's
        /// native graphics API handle.
        /// </summary>
        public IntPtr GetNativeTexturePtr() { return (IntPtr)GetHashCode(); }
    }

    public enum TextureFormat { RGB24 = 3 }

    public class Texture2D : Texture
    {
        SKBitmap pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// The format and mipChain arguments are ignored here, while Unity uses them to set the
        /// pixel layout and whether mipmaps are made.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>A picture decoded from PNG or JPG bytes; null when they are not a picture.</summary>
        internal static Texture2D Decode(byte[] data)
        {
            SKBitmap bmp = SKBitmap.Decode(data);
            return bmp == null ? null : new Texture2D(bmp.Width, bmp.Height) { pixels = bmp };
        }

        /// <summary>The renderer is not rebuilt: the pixels read from the screen stay blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        /// <summary>
        /// Does nothing, whereas Unity uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        SKBitmap Pixels { get { return pixels ?? (pixels = new SKBitmap(Math.Max(width, 1), Math.Max(height, 1))); } }
        public byte[] EncodeToPNG() { return Encode(SKEncodedImageFormat.Png, 100); }
        public byte[] EncodeToJPG() { return Encode(SKEncodedImageFormat.Jpeg, 75); }
        byte[] Encode(SKEncodedImageFormat format, int quality)
        {
            using (SKImage image = SKImage.FromBitmap(Pixels)) using (SKData data = image.Encode(format, quality)) return data.ToArray();
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public static class Graphics
    {
        /// <summary>The renderer is not rebuilt: nothing is drawn.</summary>
        public static void Blit(Texture source, RenderTexture dest) { }
    }

    public class Sprite : Object { }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Bounds bounds { get; private set; }
        public Vector3[] vertices { get { return m_Vertices.ToArray(); } set { m_Vertices = value.ToArray(); RecalculateBounds(); } }
        /// <summary>
        /// Leaves the mesh without normals, whereas Unity computes them from the triangles.
        /// </summary>
        public void RecalculateNormals() { }
        public void RecalculateBounds()
        {
            Bounds b = new Bounds(m_Vertices.Length > 0 ? m_Vertices[0] : Vector3.zero, Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [NonSerialized] bool m_Instanced;

        /// <summary>On first use the renderer takes its own copies of its materials.</summary>
        public Material[] materials
        {
            get
            {
                if (!m_Instanced)
                {
                    m_Materials = m_Materials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    m_Instanced = true;
                }
                return m_Materials.ToArray();
            }
            set { m_Materials = value.ToArray(); m_Instanced = false; }
        }
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) m_Materials = new[] { new Material((Shader)null) };
                return materials[0];
            }
            set { materials = new[] { value }; }
        }
        public Material[] sharedMaterials { get { return m_Materials.ToArray(); } }

        /// <summary>The mesh's bounds in world space.</summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter f = GetComponent<MeshFilter>();
                if (f == null || f.mesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = f.mesh.bounds, world = new Bounds(transform.TransformPoint(local.min), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    world.Encapsulate(transform.TransformPoint(local.center + Vector3.Scale(local.extents, new Vector3(i % 2 * 2 - 1, i / 2 % 2 * 2 - 1, i / 4 * 2 - 1))));
                return world;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public Vector3 GetPosition(int index) { return m_Positions[index]; }
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
        /// <summary>The parameters set to true, for the host's listing.</summary>
        public IEnumerable<string> TrueBools { get { return bools.Where(b => b.Value).Select(b => b.Key); } }
    }

    public class Projector : Behaviour
    {
        public float orthographicSize = 2, farClipPlane = 100, nearClipPlane = 0.1f;
        public Material material;
    }

    public class Rigidbody : Component
    {
        public bool useGravity = true, isKinematic;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Transform transform { get { return collider.transform; } }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        /// <summary>
        /// Only BoxCollider overrides this, so other colliders are never hit by Physics.Raycast
        /// here, whereas Unity tests each collider's own shape.
        /// </summary>
        internal virtual bool Raycast(Ray ray, out float distance) { distance = 0; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;

        /// <summary>Added to an object with a mesh, the box takes the mesh's bounds.</summary>
        internal void FitToMesh()
        {
            MeshFilter f = GetComponent<MeshFilter>();
            if (f == null || f.mesh == null) return;
            center = f.mesh.bounds.center;
            size = f.mesh.bounds.size;
        }

        internal override bool Raycast(Ray ray, out float distance)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin), d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 lo = center - size / 2f, hi = center + size / 2f;
            // Because tmin starts at 0, a ray that starts inside the box hits at distance 0,
            // whereas Unity's Physics.Raycast does not report colliders that contain the ray's
            // origin.
            float tmin = 0, tmax = float.MaxValue;
            distance = 0;
            for (int a = 0; a < 3; a++)
            {
                float oa = a == 0 ? o.x : a == 1 ? o.y : o.z, da = a == 0 ? d.x : a == 1 ? d.y : d.z;
                float la = a == 0 ? lo.x : a == 1 ? lo.y : lo.z, ha = a == 0 ? hi.x : a == 1 ? hi.y : hi.z;
                if (Math.Abs(da) < 1e-9f)
                {
                    if (oa < la - 1e-6f || oa > ha + 1e-6f) return false;
                    continue;
                }
                float t1 = (la - oa) / da, t2 = (ha - oa) / da;
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
                if (tmin > tmax + 1e-6f) return false;
            }
            distance = tmin;
            return true;
        }
    }

    public static class Physics
    {
        /// <summary>The nearest enabled collider on an active object along the ray.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            // Unlike Unity's overloads, no maximum distance or layer mask is taken, so every
            // enabled collider on an active object is tested.
            hit = new RaycastHit { distance = float.MaxValue };
            foreach (Collider c in Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<Collider>().ToList())
                if (c.enabled && c.Raycast(ray, out float t) && t < hit.distance)
                    hit = new RaycastHit { collider = c, point = ray.GetPoint(t), distance = t };
            return hit.collider != null;
        }
    }

    public class AssetBundle : Object
    {
        static GameObject assets;

        /// <summary>
        /// The engine's bundle format is not decoded: every bundle holds one blank placeholder model, a
        /// unit box standing on its origin, with child 0 carrying the collider and a grandchild whose
        /// material "change" takes a colour.
        /// </summary>
        public Object[] LoadAllAssets()
        {
            if (assets == null)
            {
                assets = new GameObject("AssetBundle");
                assets.SetActive(false);
            }
            GameObject root = new GameObject("model"), body = new GameObject("body"), part = new GameObject("part");
            root.transform.SetParent(assets.transform, false);
            body.transform.SetParent(root.transform, false);
            part.transform.SetParent(body.transform, false);
            Mesh box = new Mesh { vertices = new[] { new Vector3(-0.5f, 0, -0.5f), new Vector3(0.5f, 1, 0.5f) } };
            body.AddComponent<MeshFilter>().mesh = box;
            body.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard")) { name = "frame" };
            body.AddComponent<BoxCollider>();
            part.AddComponent<MeshFilter>().mesh = box;
            part.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard")) { name = "change", mainTexture = new Texture2D(8, 8) };
            return new Object[] { root };
        }

        /// <summary>
        /// Frees nothing: the placeholder models stay under the hidden container, whereas Unity
        /// releases the bundle's data.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
