// A plain stand-in for the Unity engine's old (3.x/4.x) API, not the engine: it holds only the members
// that the game's scripts and the host call. Nothing is drawn or heard; physics is axis-aligned box
// colliders; Engine is the host's side: the scene's objects, the frame loop, level loads and input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;
        /// <summary>
        /// Only this bool conversion sees a destroyed object. == is not overloaded here, so o ==
        /// null stays false after Destroy takes effect, unlike Unity, where a destroyed object also
        /// compares equal to null.
        /// </summary>
        public static implicit operator bool(Object o) => o != null && !o.destroyed;
        public override string ToString() => name + " (" + GetType().Name + ")";
        public static void Destroy(Object o) => Engine.doomed.Add(o);
        public static void DontDestroyOnLoad(Object o) => (o as GameObject ?? ((Component)o).gameObject).kept = true;
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        public static Object[] FindObjectsOfType(Type type)
        {
            Component[] found = Engine.Live<Component>().Where(type.IsInstanceOfType).ToArray();
            Object[] result = (Object[])Array.CreateInstance(type, found.Length);
            Array.Copy(found, result, found.Length);
            return result;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // Only a GameObject can be copied here, and the cast throws for a component, which
            // Unity's Instantiate also accepts.
            GameObject copy = Copy((GameObject)original, null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(parent == null ? original.name + "(Clone)" : original.name) { tag = original.tag };
            // A copied root is always active here, while Unity keeps the original's active state.
            copy.active = parent == null || original.active;
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            {
                // Each component is a shallow copy whose fields still point at the original's
                // objects, unlike Unity, which points references inside the copied hierarchy at
                // the copies. Awake and Start then run at the next Engine.Frame, not during
                // Instantiate as in Unity.
                Component clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour b) b.awoken = b.started = false;
                copy.components.Add(clone);
            }
            foreach (Transform child in original.transform.children) Copy(child.gameObject, copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public Renderer renderer => gameObject.renderer;
        public Collider collider => gameObject.collider;
        public AudioSource audio => gameObject.audio;
        public Animation animation => gameObject.animation;
        public Camera camera => gameObject.camera;
        public bool active { get => gameObject.active; set => gameObject.active = value; }
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component { public virtual bool enabled { get; set; } = true; }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(new Engine.Routine { owner = this, body = routine });
        public static void print(object message) => Debug.Log(message);
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public bool active = true;
        internal bool kept;
        internal readonly List<Component> components = new List<Component>();
        public readonly Transform transform;
        public GameObject(string name) { this.name = name; transform = AddComponent<Transform>(); Engine.objects.Add(this); }
        public Renderer renderer => GetComponent<Renderer>();
        public Collider collider => GetComponent<Collider>();
        public AudioSource audio => GetComponent<AudioSource>();
        public Animation animation => GetComponent<Animation>();
        public Camera camera => GetComponent<Camera>();
        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component, new() { T c = new T { gameObject = this, name = name }; components.Add(c); return c; }
        /// <summary>
        /// A message that no behaviour receives is silently dropped here, while Unity logs an error
        /// by default. Engine.Call also skips disabled behaviours, which Unity's SendMessage still
        /// reaches.
        /// </summary>
        public void SendMessage(string methodName, object value = null) { foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) Engine.Call(b, methodName, value); }
        /// <summary>
        /// Any tag is accepted here, and one that is not defined just finds nothing, unlike Unity,
        /// which throws for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(g => g.active && g.tag == tag).ToArray();
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        public void SetActiveRecursively(bool state)
        {
            active = state;
            foreach (Transform child in transform.children) child.gameObject.SetActiveRecursively(state);
        }
    }

    public sealed class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Transform parent { get => parentTransform; set { parentTransform?.children.Remove(this); parentTransform = value; value?.children.Add(this); } }
        public Vector3 position { get => parent == null ? localPosition : parent.TransformPoint(localPosition); set => localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
        public Quaternion rotation { get => parent == null ? localRotation : parent.rotation * localRotation; set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform FindChild(string name) => children.FirstOrDefault(c => c.gameObject.name == name);
        public Transform Find(string path) => path.Split('/').Aggregate(this, (t, part) => t?.FindChild(part));
        public Vector3 TransformPoint(Vector3 position) => this.position + rotation * position;
        public Vector3 InverseTransformPoint(Vector3 position) => Quaternion.Inverse(rotation) * (position - this.position);
    }

    public struct Vector2 { public float x, y; }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float this[int i] => i == 0 ? x : i == 1 ? y : z;
        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => (float)Math.Sqrt(sqrMagnitude);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);
        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
        public static Quaternion Euler(float x, float y, float z) => Turn(y, 0, 1, 0) * Turn(x, 1, 0, 0) * Turn(z, 0, 0, 1);
        static Quaternion Turn(float degrees, float x, float y, float z) { double h = degrees * Math.PI / 360; float s = (float)Math.Sin(h); return new Quaternion(x * s, y * s, z * s, (float)Math.Cos(h)); }
        public static Quaternion LookRotation(Vector3 forward) { Vector3 f = forward.normalized; return Euler((float)(-Math.Asin(f.y) * 180 / Math.PI), (float)(Math.Atan2(f.x, f.z) * 180 / Math.PI), 0); }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z), t = 2 * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }
    }

    public struct Matrix4x4 { public float m01, m10; }

    public record struct Rect(float x, float y, float width, float height);

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents => size * 0.5f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public override string ToString() => "Center: " + center + ", Extents: " + extents;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        public static float Abs(float f) => Math.Abs(f);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    }

    public class Camera : Behaviour
    {
        public Matrix4x4 projectionMatrix;
        public float[] layerCullDistances = new float[32];
        public bool layerCullSpherical;
        public float farClipPlane = 1000, orthographicSize = 5;
        public Color backgroundColor;
        public Rect rect = new Rect(0, 0, 1, 1);
        public static Camera main => Engine.objects.Where(g => g.active && g.tag == "MainCamera").Select(g => g.camera).FirstOrDefault(c => c != null && c.enabled);
        public static Camera mainCamera => main;

        // A perspective projection with a 60 degree vertical field of view onto Screen's pixels.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.InverseTransformPoint(position);
            float scale = Screen.height / 2f / (float)Math.Tan(Math.PI / 6) / p.z;
            return new Vector3(Screen.width / 2f + p.x * scale, Screen.height / 2f + p.y * scale, p.z);
        }
    }

    public class Renderer : Component { public bool enabled = true; public Bounds bounds; }
    public class SkinnedMeshRenderer : Renderer { }
    public class Collider : Component { public bool enabled = true; }
    public class BoxCollider : Collider { public Vector3 size = new Vector3(1, 1, 1); }
    public class MeshFilter : Component { public Mesh mesh; }
    public class Mesh : Object { public Vector3[] vertices = new Vector3[0]; }
    public class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; }
    public class AudioClip : Object { }
    public class AnimationClip : Object { }

    public class Material : Object
    {
        public void SetTextureOffset(string propertyName, Vector2 offset) { }
        public void SetPass(int pass) { }
    }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// Every pixel reads as transparent black here, whatever the texture holds, unlike Unity,
        /// which returns the texture's colour.
        /// </summary>
        public Color GetPixel(int x, int y) => new Color(0, 0, 0, 0);
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        /// <summary>
        /// Play does nothing here, while Unity starts the default clip.
        /// </summary>
        public void Play() { }
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying;
        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
    }

    // Moves straight toward its destination in the horizontal plane, facing where it goes.
    public class NavMeshAgent : MonoBehaviour
    {
        /// <summary>
        /// acceleration and angularSpeed are read by nothing here. The agent turns at once and
        /// keeps full speed, unlike Unity's, which speeds up and turns at those rates and paths
        /// around obstacles.
        /// </summary>
        public float speed = 3.5f, angularSpeed = 120, acceleration = 8, stoppingDistance;
        public bool hasPath { get; private set; }
        Vector3 target;
        public Vector3 destination { get => target; set { target = value; hasPath = true; } }
        public void SetDestination(Vector3 target) => destination = target;
        public void ResetPath() => hasPath = false;

        // The navigation mesh is the top of the object tagged "Terrain": an agent switched on beyond
        // its edge can't be placed there and stays off.
        public override bool enabled { get => base.enabled; set => base.enabled = value && OnMesh(); }
        bool OnMesh()
        {
            GameObject ground = GameObject.FindGameObjectWithTag("Terrain");
            BoxCollider box = ground == null ? null : ground.GetComponent<BoxCollider>();
            if (box == null) return false;
            Vector3 way = transform.position - box.transform.position;
            return Math.Abs(way.x) <= box.size.x / 2 && Math.Abs(way.z) <= box.size.z / 2;
        }

        void Update()
        {
            Vector3 way = target - transform.position;
            way.y = 0;
            if (!hasPath) return;
            if (way.magnitude <= stoppingDistance) { hasPath = false; return; }
            transform.rotation = Quaternion.LookRotation(way);
            transform.position += way.normalized * Math.Min(speed * Time.deltaTime, way.magnitude - stoppingDistance);
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Vector2 textureCoord;
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) => Raycast(origin, direction, out hitInfo, Mathf.Infinity);

        // The nearest enabled box collider of an active object; a box that holds the origin is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit { distance = distance };
            Vector3 d = direction.normalized;
            foreach (BoxCollider box in Engine.Live<BoxCollider>().Where(c => c.enabled))
            {
                Vector3 min = box.transform.position - box.size * 0.5f, max = box.transform.position + box.size * 0.5f;
                float near = 0, far = hitInfo.distance;
                int axis = -1;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (d[i] == 0) { if (origin[i] < min[i] || origin[i] > max[i]) far = -1; continue; }
                    float t1 = (min[i] - origin[i]) / d[i], t2 = (max[i] - origin[i]) / d[i];
                    if (Math.Min(t1, t2) > near) { near = Math.Min(t1, t2); axis = i; }
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (axis < 0 || near > far) continue;
                Vector3 normal = Vector3.zero;
                if (axis == 0) normal.x = -Math.Sign(d.x); else if (axis == 1) normal.y = -Math.Sign(d.y); else normal.z = -Math.Sign(d.z);
                hitInfo = new RaycastHit { point = origin + d * near, normal = normal, distance = near, collider = box };
            }
            return hitInfo.collider != null;
        }
    }

    public static class Time { public static float deltaTime, time, timeScale = 1; }

    public static class Screen
    {
        public static int width = 1280, height = 720;
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();
        public static int seed { set => generator = new System.Random(value); }
        public static float Range(float min, float max) => min + (max - min) * generator.Next(16777217) / 16777216f;
        public static int Range(int min, int max) => generator.Next(min, max);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    // Kept in a file outside the checkout, so what one run saves the next run reads.
    public static class PlayerPrefs
    {
        public static string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "horror-game", "playerprefs.txt");
        static Dictionary<string, string> All() => File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
        static string Get(string key) => All().TryGetValue(key, out string value) ? value : null;
        public static string GetString(string key, string defaultValue = "") => Get(key) ?? defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Get(key) is string v ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Get(key) is string v ? int.Parse(v) : defaultValue;
        public static void SetString(string key, string value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetInt(string key, int value) => Set(key, value.ToString());
        public static void DeleteAll() { if (File.Exists(file)) File.Delete(file); }

        /// <summary>
        /// Each Set rewrites the whole file at once and each Get reads it again, while Unity keeps
        /// preferences in memory and writes them out on quit or Save.
        /// </summary>
        static void Set(string key, string value)
        {
            Dictionary<string, string> all = All();
            all[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, all.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer }
    public enum SystemLanguage { English, French, German, Italian, Spanish }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        /// <summary>
        /// The level loads all at once at the end of the current Engine.Frame, and nothing is
        /// returned, while Unity's version returns an AsyncOperation and loads over later frames.
        /// </summary>
        public static void LoadLevelAsync(string name) => Engine.levelToLoad = name;
        public static void Quit() { Debug.Log("Application.Quit"); Engine.quit = true; }
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);
    }

    public static class QualitySettings
    {
        public static int antiAliasing;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
    }

    public static class RenderSettings { public static bool fog; public static Color fogColor; }
    public static class SystemInfo { public static string deviceModel = "PC"; }
    public static class Handheld { public static void Vibrate() => Debug.Log("Handheld.Vibrate"); }
    public static class Input { public static bool GetKeyDown(string name) => Engine.keys.Contains(name); }

    // The renderer's immediate-mode calls: nothing is drawn.
    public static class GL
    {
        public const int QUADS = 7;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void TexCoord2(float x, float y) { }
        public static void Vertex3(float x, float y, float z) { }
    }

    // Keeps the texts boxed in the last frame's OnGUI, for the host to show.
    public static class GUILayout
    {
        public static readonly List<string> texts = new List<string>();
        public static void BeginArea(Rect screenRect) { }
        public static void Box(string text) => texts.Add(text);
        public static void EndArea() { }
    }

    public class WaitForSeconds { internal float seconds; public WaitForSeconds(float seconds) => this.seconds = seconds; }
    public class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }
    public class ExecuteInEditMode : Attribute { }
    public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static readonly List<KeyValuePair<string, Action>> levels = new List<KeyValuePair<string, Action>>();
        public static readonly HashSet<string> keys = new HashSet<string>();
        public static bool quit;
        internal static string levelToLoad;
        internal static readonly List<Object> doomed = new List<Object>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        static double fixedTime;
        internal class Routine { public MonoBehaviour owner; public IEnumerator body; public float resumeAt; }

        internal static List<T> Live<T>() => objects.Where(g => g.active).SelectMany(g => g.components).OfType<T>().ToList();

        // An empty world at time 0 with the engine's defaults, the host's levels kept.
        public static void Reset()
        {
            objects.Clear(); doomed.Clear(); routines.Clear(); keys.Clear(); GUILayout.texts.Clear();
            quit = false; levelToLoad = null; fixedTime = Time.time = Time.deltaTime = 0; Time.timeScale = 1;
            Screen.width = 1280; Screen.height = 720; QualitySettings.antiAliasing = 0; RenderSettings.fog = false; RenderSettings.fogColor = default;
            Application.platform = RuntimePlatform.LinuxPlayer; SystemInfo.deviceModel = "PC";
            AudioController.Reset(); Localization.instance = new Localization();
        }

        // One frame of a fixed 0.02 s, scaled by Time.timeScale.
        public static void Frame()
        {
            Time.deltaTime = 0.02f * Time.timeScale;
            Time.time += Time.deltaTime;
            // A disabled behaviour gets no Awake until it is enabled, since Engine.Call refuses
            // disabled ones, unlike Unity, which calls Awake on a disabled script of an active
            // object. New behaviours wake on the next frame, not when they are added.
            foreach (MonoBehaviour b in Live<MonoBehaviour>().Where(b => !b.awoken)) b.awoken = Call(b, "Awake");
            foreach (MonoBehaviour b in Live<MonoBehaviour>().Where(b => b.awoken && !b.started)) b.started = Call(b, "Start");
            for (fixedTime += Time.deltaTime; fixedTime > 0.0199; fixedTime -= 0.02) Broadcast("FixedUpdate");
            Broadcast("Update");
            // A routine whose object is inactive waits and resumes when the object is active
            // again, unlike Unity, which stops coroutines when their object is deactivated.
            foreach (Routine r in routines.ToList()) if (r.owner.gameObject.active && !r.owner.destroyed && Time.time >= r.resumeAt) Resume(r);
            Broadcast("LateUpdate");
            foreach (MonoBehaviour b in Live<MonoBehaviour>().Where(b => b.started && b.camera != null)) Call(b, "OnPostRender");
            GUILayout.texts.Clear();
            Broadcast("OnGUI");
            keys.Clear();
            foreach (Object o in doomed.ToList()) Remove(o);
            doomed.Clear();
            if (levelToLoad != null) Load();
        }

        static void Broadcast(string message) { foreach (MonoBehaviour b in Live<MonoBehaviour>().Where(b => b.started)) Call(b, message); }

        // A message reaches the behaviour's method of that name, public or not, declared on its class or a base.
        internal static bool Call(MonoBehaviour b, string message, object value = null)
        {
            if (b.destroyed || !b.enabled || !b.gameObject.active) return false;
            var key = (b.GetType(), message, value != null);
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == message).OrderBy(m => m.GetParameters().Length == (value == null ? 0 : 1) ? 0 : 1).FirstOrDefault();
                methods[key] = method;
            }
            try { method?.Invoke(b, method.GetParameters().Length == 0 ? null : new[] { value }); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
            return true;
        }

        internal static void Resume(Routine r)
        {
            if (!r.body.MoveNext()) { routines.Remove(r); return; }
            r.resumeAt = Time.time + ((r.body.Current as WaitForSeconds)?.seconds ?? 0);
            if (!routines.Contains(r)) routines.Add(r);
        }

        static void Remove(Object o)
        {
            o.destroyed = true;
            if (o is Component c) { c.gameObject.components.Remove(c); return; }
            GameObject go = (GameObject)o;
            objects.Remove(go);
            go.components.ForEach(x => x.destroyed = true);
            go.transform.parent = null;
            foreach (Transform child in go.transform.children.ToList()) Remove(child.gameObject);
        }

        // Every root not kept by DontDestroyOnLoad goes, the level is built, and each behaviour hears of it.
        static void Load()
        {
            int index = levels.FindIndex(l => l.Key == levelToLoad);
            levelToLoad = null;
            foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.kept).ToList()) Remove(go);
            levels[index].Value();
            foreach (MonoBehaviour b in Live<MonoBehaviour>()) Call(b, "OnLevelWasLoaded", index);
        }
    }
}
