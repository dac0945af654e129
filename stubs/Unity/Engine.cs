// Stand-in for Unity's engine services (UnityEngine): log, time, input, cameras, physics, lights,
// terrain, textures, bundles and gizmos. Written from the project's calls, not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Every message logged, prefixed by its level.</summary>
        public static List<string> messages = new List<string>();
        static void Add(string level, object m) { messages.Add(level + ": " + m); }
        public static void Log(object m) { Add("Log", m); }
        /// <summary>
        /// The context object is ignored here; in Unity it links the console message to that
        /// object.
        /// </summary>
        public static void Log(object m, Object context) { Add("Log", m); }
        public static void LogWarning(object m) { Add("Warning", m); }
        public static void LogWarning(object m, Object context) { Add("Warning", m); }
        public static void LogError(object m) { Add("Error", m); }
        public static void LogError(object m, Object context) { Add("Error", m); }
        public static void LogException(Exception e) { Add("Exception", e); }
    }

    public static class Time
    {
        /// <summary>
        /// These are settable fields with fixed defaults. In Unity, deltaTime and time are
        /// read-only and advance with each frame.
        /// </summary>
        public static float deltaTime = 0.02f;
        public static float time;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7 }

    public static class Application
    {
        public static bool isPlaying;
        public static bool isEditor = true;
        /// <summary>
        /// Only the two OS X values can come back, chosen by isEditor, whereas Unity reports the
        /// platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return isEditor ? RuntimePlatform.OSXEditor : RuntimePlatform.OSXPlayer; } }
        public static string dataPath = "";
        public static string streamingAssetsPath = "";
        public static string persistentDataPath = "";
    }

    public static class Screen
    {
        public static int width = 800;
        public static int height = 600;
        public static bool fullScreen;
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt, Mouse0, Mouse1, Mouse2
    }

    /// <summary>Input as the host sets it; the "down" and "up" sets last one frame.</summary>
    public static class Input
    {
        public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static HashSet<int> buttonsDown = new HashSet<int>(), buttonsUp = new HashSet<int>();
        public static Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition;
        public static bool GetKeyDown(KeyCode k) { return keysDown.Contains(k); }
        /// <summary>
        /// An axis the host never set reads as 0 here, whereas Unity throws an ArgumentException
        /// for an axis not set up in the input manager.
        /// </summary>
        public static float GetAxisRaw(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0; }
        public static bool GetMouseButtonDown(int b) { return buttonsDown.Contains(b); }
        public static bool GetMouseButtonUp(int b) { return buttonsUp.Contains(b); }
        public static void EndFrame() { keysDown.Clear(); buttonsDown.Clear(); buttonsUp.Clear(); }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public bool orthographic;
        public static Camera current;
        public static Camera main { get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); } }
        public static Camera[] allCameras { get { return Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray(); } }

        /// <summary>
        /// The orthographic flag is ignored and the ray starts at the camera position. Unity starts
        /// the ray on the near clip plane and casts parallel rays for orthographic cameras.
        /// </summary>
        public Ray ViewportPointToRay(Vector3 v)
        {
            float tan = Mathf.Sin(fieldOfView * Mathf.Deg2Rad / 2) / Mathf.Cos(fieldOfView * Mathf.Deg2Rad / 2);
            float aspect = (float)Screen.width / Screen.height;
            Vector3 dir = new Vector3((v.x * 2 - 1) * tan * aspect, (v.y * 2 - 1) * tan, 1);
            return new Ray(transform.position, transform.rotation * dir);
        }
        public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(new Vector3(p.x / Screen.width, p.y / Screen.height, 0)); }
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1;
        public float range = 10;
        public float spotAngle = 30;
    }

    public class Mesh : Object
    {
        public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
    }
    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }
    public class Material : Object
    {
    }
    public class Renderer : Component
    {
        public bool enabled = true;
        public Bounds bounds { get { return Physics.WorldBounds(transform, GetComponent<MeshFilter>() != null && GetComponent<MeshFilter>().sharedMesh != null ? GetComponent<MeshFilter>().sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one)); } }
    }
    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public virtual Bounds bounds { get { return Physics.WorldBounds(transform, new Bounds(Vector3.zero, Vector3.one)); } }
        /// <summary>
        /// This base test hits the world bounding box, so a MeshCollider or CharacterController is
        /// hit on its box rather than on its mesh or capsule as in Unity.
        /// </summary>
        internal virtual bool Raycast(Ray ray, out float distance)
        {
            return bounds.IntersectRay(ray, out distance);
        }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds { get { return Physics.WorldBounds(transform, new Bounds(center, size)); } }
    }
    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public override Bounds bounds { get { return Physics.WorldBounds(transform, new Bounds(center, Vector3.one * radius * 2)); } }
        internal override bool Raycast(Ray ray, out float distance)
        {
            Vector3 c = transform.TransformPoint(center);
            Vector3 s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction), k = oc.sqrMagnitude - r * r, disc = b * b - k;
            distance = 0;
            if (disc < 0) return false;
            float t = -b - Mathf.Sqrt(disc);
            // When the origin is inside the sphere, this takes the far-side hit, whereas Unity's
            // raycasts do not detect colliders that the ray starts inside.
            if (t < 0) t = -b + Mathf.Sqrt(disc);
            if (t < 0) return false;
            distance = t;
            return true;
        }
    }
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public override Bounds bounds { get { return Physics.WorldBounds(transform, sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero)); } }
    }
    public class TerrainCollider : Collider
    {
        public TerrainData terrainData;
        internal override bool Raycast(Ray ray, out float distance)
        {
            distance = 0;
            Terrain t = GetComponent<Terrain>();
            if (terrainData == null || t == null) return false;
            Vector3 o = transform.position, size = terrainData.size;
            // The ray is marched in fixed steps up to 5000 units, so the distance is only as exact
            // as the step and farther terrain is missed, unlike Unity's exact terrain raycast; for
            // a 100 by 100 terrain the step is max(0.05, 100/400) = 0.25.
            float step = Mathf.Max(0.05f, Mathf.Min(size.x, size.z) / 400f);
            for (float d = 0; d < 5000; d += step)
            {
                Vector3 p = ray.GetPoint(d);
                if (p.x < o.x || p.z < o.z || p.x > o.x + size.x || p.z > o.z + size.z) continue;
                if (p.y <= o.y + t.SampleHeight(p)) { distance = d; return true; }
            }
            return false;
        }
    }
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }
    public class CharacterController : Collider
    {
        public float radius = 0.5f, height = 2;
        public CollisionFlags Move(Vector3 motion)
        {
            // Moves by the full motion with no collision and always reports None, whereas Unity's
            // CharacterController slides along colliders and reports contacts.
            transform.position += motion;
            return CollisionFlags.None;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics
    {
        /// <summary>
        /// Rotation is ignored: the local box is only scaled and its center moved, while Unity's
        /// world bounds enclose the rotated box.
        /// </summary>
        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            Vector3 s = t.lossyScale;
            Vector3 size = Vector3.Scale(local.size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            return new Bounds(t.TransformPoint(local.center), size);
        }
        public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.PositiveInfinity); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                float d;
                if (!c.enabled || !c.Raycast(ray, out d) || d > maxDistance) continue;
                if (!found || d < hit.distance)
                {
                    found = true;
                    hit = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = c };
                }
            }
            return found;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) { return Raycast(new Ray(origin, direction), out hit, maxDistance); }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetInteger(string name, int v) { parameters[name] = v; }
        public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) ? (int)v : 0; }
    }

    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
    public static class RenderSettings
    {
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1);
        public static bool fog;
        public static Color fogColor = Color.grey;
        public static FogMode fogMode = FogMode.ExponentialSquared;
        public static float fogDensity = 0.01f, fogStartDistance = 0, fogEndDistance = 300;
    }

    /// <summary>Records what the scene view pass would draw.</summary>
    public static class Gizmos
    {
        public static Color color = Color.white;
        public static List<string> drawn = new List<string>();
        public static void DrawLine(Vector3 a, Vector3 b) { drawn.Add("line " + a + " -> " + b + " " + color); }
        public static void DrawSphere(Vector3 c, float r) { drawn.Add("sphere " + c + " r=" + r + " " + color); }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public class Texture : Object
    {
        public int width, height;
    }
    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
        /// <summary>
        /// The format and mipmap arguments are ignored; Unity stores pixels in the given format and
        /// builds mip levels when asked.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height;
            pixels = new Color[width * height];
        }
        public void SetPixel(int x, int y, Color c) { pixels[y * width + x] = c; }
        public Color GetPixel(int x, int y) { return pixels[y * width + x]; }
        /// <summary>
        /// Empty, because pixels are read straight from the array; Unity uploads them to the GPU
        /// here.
        /// </summary>
        public void Apply() { }

        /// <summary>Decodes PNG or JPG; rows run bottom-up as in Unity.</summary>
        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            width = img.Width; height = img.Height;
            pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    pixels[y * width + x] = new Color(img.Data[i] / 255f, img.Data[i + 1] / 255f, img.Data[i + 2] / 255f, img.Data[i + 3] / 255f);
                }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            byte[] data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    int i = ((height - 1 - y) * width + x) * 4;
                    data[i] = B(c.r); data[i + 1] = B(c.g); data[i + 2] = B(c.b); data[i + 3] = B(c.a);
                }
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }
        static byte B(float f) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255); }
    }

    [Serializable]
    public class SplatPrototype
    {
        public Texture2D texture;
        public Texture2D normalMap;
        public Vector2 tileOffset;
        public Vector2 tileSize = new Vector2(15, 15);
    }

    /// <summary>Heights are [y, x] from 0 to 1; alphamaps are [y, x, layer], one layer per splat.</summary>
    public class TerrainData : Object
    {
        int _heightmapResolution = 33, _alphamapResolution = 16;
        float[,] heights = new float[33, 33];
        float[,,] alphamaps;
        SplatPrototype[] _splats = new SplatPrototype[0];
        public Vector3 size = new Vector3(100, 20, 100);
        public int baseMapResolution = 512;
        public int detailResolution = 512;

        public int heightmapResolution
        {
            get { return _heightmapResolution; }
            set { _heightmapResolution = value; heights = new float[value, value]; }
        }
        public int alphamapResolution { get { return _alphamapResolution; } set { _alphamapResolution = value; alphamaps = null; } }
        public int alphamapWidth { get { return _alphamapResolution; } }
        public int alphamapHeight { get { return _alphamapResolution; } }
        public int alphamapLayers { get { return Math.Max(1, _splats.Length); } }
        public SplatPrototype[] splatPrototypes { get { return _splats; } set { _splats = value ?? new SplatPrototype[0]; alphamaps = null; } }
        /// <summary>
        /// The perPatch argument is ignored here.
        /// </summary>
        public void SetDetailResolution(int res, int perPatch) { detailResolution = res; }

        public float[,] GetHeights(int x, int y, int w, int h)
        {
            float[,] r = new float[h, w];
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) r[j, i] = heights[y + j, x + i];
            return r;
        }
        public void SetHeights(int x, int y, float[,] h)
        {
            for (int j = 0; j < h.GetLength(0); j++) for (int i = 0; i < h.GetLength(1); i++) heights[y + j, x + i] = h[j, i];
        }

        float[,,] Maps()
        {
            if (alphamaps == null)
            {
                alphamaps = new float[_alphamapResolution, _alphamapResolution, alphamapLayers];
                for (int j = 0; j < _alphamapResolution; j++) for (int i = 0; i < _alphamapResolution; i++) alphamaps[j, i, 0] = 1;
            }
            return alphamaps;
        }
        public float[,,] GetAlphamaps(int x, int y, int w, int h)
        {
            float[,,] m = Maps(), r = new float[h, w, alphamapLayers];
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) for (int l = 0; l < alphamapLayers; l++) r[j, i, l] = m[y + j, x + i, l];
            return r;
        }

        /// <summary>Bilinear height in world units at normalized x and z.</summary>
        public float GetInterpolatedHeight(float nx, float nz)
        {
            float fx = Mathf.Clamp01(nx) * (_heightmapResolution - 1), fz = Mathf.Clamp01(nz) * (_heightmapResolution - 1);
            int x0 = Mathf.FloorToInt(fx), z0 = Mathf.FloorToInt(fz);
            int x1 = Math.Min(x0 + 1, _heightmapResolution - 1), z1 = Math.Min(z0 + 1, _heightmapResolution - 1);
            float tx = fx - x0, tz = fz - z0;
            float h = (heights[z0, x0] * (1 - tx) + heights[z0, x1] * tx) * (1 - tz) + (heights[z1, x0] * (1 - tx) + heights[z1, x1] * tx) * tz;
            return h * size.y;
        }
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData;
        public bool castShadows = true;
        public float detailObjectDensity = 1, detailObjectDistance = 80, heightmapPixelError = 5;
        public float treeBillboardDistance = 50, treeCrossFadeLength = 5, treeDistance = 2000;
        public int heightmapMaximumLOD, treeMaximumFullLODCount = 50;
        public Material materialTemplate;
        bool m_DrawTreesAndFoliage = true;
        /// <summary>
        /// Read-only here, whereas Unity's property can also be set.
        /// </summary>
        public bool drawTreesAndFoliage { get { return m_DrawTreesAndFoliage; } }
        /// <summary>
        /// Empty here; in Unity it makes pending terrain changes take effect.
        /// </summary>
        public void Flush() { }

        /// <summary>Height at a world position, relative to the terrain's own y.</summary>
        public float SampleHeight(Vector3 worldPosition)
        {
            Vector3 local = worldPosition - transform.position;
            return terrainData.GetInterpolatedHeight(local.x / terrainData.size.x, local.z / terrainData.size.z);
        }

        public static GameObject CreateTerrainGameObject(TerrainData data)
        {
            GameObject g = new GameObject("Terrain");
            g.AddComponent<Terrain>().terrainData = data;
            g.AddComponent<TerrainCollider>().terrainData = data;
            return g;
        }
    }

    /// <summary>Bundles written by BuildPipeline in this process, by file path.</summary>
    public class AssetBundle : Object
    {
        internal static Dictionary<string, KeyValuePair<string[], Object[]>> built = new Dictionary<string, KeyValuePair<string[], Object[]>>();
        string[] names;
        Object[] assets;

        public static AssetBundle CreateFromFile(string path)
        {
            string full = Path.GetFullPath(path);
            KeyValuePair<string[], Object[]> content;
            if (!File.Exists(full) || !built.TryGetValue(full, out content)) return null;
            AssetBundle b = new AssetBundle { names = content.Key };
            b.assets = content.Value.Select(o => o is GameObject ? AssetCopy((GameObject)o) : o).ToArray();
            return b;
        }
        internal static Object AssetCopy(GameObject g)
        {
            bool prev = SceneRegistry.creatingAsset;
            SceneRegistry.creatingAsset = true;
            GameObject c = Cloner.CopyTree(g, null, new Dictionary<object, object>());
            SceneRegistry.creatingAsset = prev;
            return c;
        }
        public Object Load(string name) { return Load(name, typeof(Object)); }
        public Object Load(string name, Type type)
        {
            for (int i = 0; i < names.Length; i++)
                if ((names[i] == name || assets[i].name == name) && type.IsInstanceOfType(assets[i])) return assets[i];
            return null;
        }
        public Object[] LoadAll(Type type) { return assets.Where(a => Alive(a) && type.IsInstanceOfType(a)).ToArray(); }
        /// <summary>
        /// With false nothing happens and Load keeps working, whereas Unity releases the bundle so
        /// it can no longer be loaded from.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (Object a in assets) DestroyImmediate(a);
        }
    }

    public static class Resources
    {
        /// <summary>Objects loadable by path, filled by the host.</summary>
        public static Dictionary<string, Object> registry = new Dictionary<string, Object>();
        public static Object Load(string path) { Object o; return registry.TryGetValue(path, out o) ? o : null; }
        public static Object[] FindObjectsOfTypeAll(Type type) { return SceneRegistry.SceneObjects(type, true).ToArray(); }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return SceneRegistry.SceneObjects(typeof(T), true).Cast<T>().ToArray(); }
    }
}
