// Stand-in for Unity's services: time, input, screen, application, camera, animator, text meshes,
// sound, materials, physics (rigidbodies, round colliders, triggers, downward raycasts), resources
// and PlayerPrefs. What a screen, speaker, browser or phone would show is printed as one line.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time;
        public static float timeScale = 1;
        public static float deltaTime { get { return Engine.FRAME * timeScale; } }
        public static int frameCount { get { return Engine.frame; } }
    }

    public class WaitForSeconds
    {
        public float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }

    public enum KeyCode { Escape }

    public static class Input
    {
        /// <summary>
        /// Set by the host for one frame.
        /// </summary>
        public static KeyCode? keyUp;

        public static bool GetKeyUp(KeyCode key) { return keyUp == key; }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed width in this stub, unlike Unity, where Screen.width reports the real width of
        /// the screen or window in pixels.
        /// </summary>
        public static int width = 1000;
    }

    public static class Application
    {
        public static bool isQuitting;

        public static void Quit()
        {
            isQuitting = true;
            Engine.Print("Application quits");
        }

        public static void OpenURL(string url) { Engine.Print("Browser opens " + url); }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Print("Log: " + message); }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main { get { return Engine.All<Camera>().FirstOrDefault(c => c.tag == "MainCamera"); } }
    }

    public class Animator : Behaviour
    {
        Dictionary<int, object> values = new Dictionary<int, object>();

        /// <summary>
        /// This stub uses string.GetHashCode, which .NET does not promise to keep the same from one
        /// run to the next. Unity's StringToHash always gives the same id for a name, so ids must
        /// not be saved between runs here.
        /// </summary>
        public static int StringToHash(string name) { return name.GetHashCode(); }
        public void SetBool(int id, bool value) { values[id] = value; }
        public void SetFloat(int id, float value) { values[id] = value; }
        public bool GetBool(int id) { return values.ContainsKey(id) && (bool)values[id]; }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color;

        internal override string Shown() { return text == "" ? null : gameObject.name + " " + color + ": " + text; }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Texture : Object { }

    public class AudioClip : Object { }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class SkinnedMeshRenderer : Component
    {
        public Material sharedMaterial;

        internal override string Shown() { return sharedMaterial.mainTexture == null ? null : gameObject.name + " wears " + sharedMaterial.mainTexture.name; }
    }

    public class AudioSource : Component
    {
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { Engine.Print("Sound " + clip.name); }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public void AddForce(Vector3 force) { velocity += force / mass * Engine.FRAME; }
    }

    /// <summary>
    /// A collider is round on the ground plane, with its top at its object's height.
    /// </summary>
    public class Collider : Behaviour
    {
        public float radius = 0.5f;
        public bool isTrigger;
    }

    /// <summary>
    /// A box collider here is the same round collider as its base, with a radius and no size.
    /// Unity's BoxCollider instead tests against a box of its own size.
    /// </summary>
    public class BoxCollider : Collider { }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
    }

    public static class Physics
    {
        static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

        /// <summary>
        /// Casts straight down (the only way the game casts) against solid colliders and takes the
        /// highest top within the distance.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance)
        {
            hit = new RaycastHit();
            foreach (var c in Engine.All<Collider>().Where(c => c.enabled && !c.isTrigger))
            {
                Vector3 top = c.transform.position, flat = ray.origin - top;
                flat.y = 0;
                float drop = ray.origin.y - top.y;
                if (flat.magnitude <= c.radius && drop >= 0 && drop <= distance && (hit.collider == null || top.y > hit.point.y))
                    hit = new RaycastHit { collider = c, point = new Vector3(ray.origin.x, top.y, ray.origin.z) };
            }
            return hit.collider != null;
        }

        /// <summary>
        /// The direction is passed in but never read, so this also casts straight down. Unity casts
        /// along the given direction.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance)
        {
            RaycastHit hit;
            return Raycast(new Ray(origin, direction), out hit, distance);
        }

        /// <summary>
        /// One fixed step: bodies fall to the ground at height 0 and move by their velocity;
        /// triggers touched by a collider with a rigidbody get OnTriggerEnter, Stay and Exit.
        /// </summary>
        internal static void Step()
        {
            foreach (var body in Engine.All<Rigidbody>())
            {
                body.velocity.y -= 9.81f * Time.deltaTime;
                Vector3 p = body.transform.position + body.velocity * Time.deltaTime;
                if (p.y < 0)
                {
                    p.y = 0;
                    body.velocity.y = 0;
                }
                body.transform.position = p;
            }
            var colliders = Engine.All<Collider>().Where(c => c.enabled).ToList();
            foreach (var trigger in colliders.Where(c => c.isTrigger))
                foreach (var other in colliders.Where(c => c.gameObject != trigger.gameObject && c.rigidbody != null))
                {
                    var pair = new KeyValuePair<Collider, Collider>(trigger, other);
                    bool was = touching.Contains(pair);
                    if (Vector3.Distance(trigger.transform.position, other.transform.position) < trigger.radius + other.radius)
                    {
                        touching.Add(pair);
                        trigger.gameObject.SendMessage(was ? "OnTriggerStay" : "OnTriggerEnter", other);
                    }
                    else if (touching.Remove(pair))
                        trigger.gameObject.SendMessage("OnTriggerExit", other);
                }
        }
    }

    public static class Resources
    {
        static Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

        /// <summary>
        /// Takes a prefab the host built out of the scene, as Unity keeps it among the assets.
        /// </summary>
        public static void Register(string path, GameObject prefab)
        {
            foreach (var t in prefab.GetComponentsInChildren<Transform>())
                Engine.objects.Remove(t.gameObject);
            prefabs[path] = prefab;
        }

        /// <summary>
        /// A registered prefab, else the text file Resources/path.txt beside the program.
        /// </summary>
        public static Object Load(string path)
        {
            Object prefab;
            string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", path + ".txt");
            if (prefabs.TryGetValue(path, out prefab))
                return prefab;
            return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
        }
    }

    /// <summary>
    /// Keeps its values in a key=value file, so a second run sees what Save wrote.
    /// </summary>
    public static class PlayerPrefs
    {
        static string file = "PlayerPrefs.txt";
        static Dictionary<string, string> values;

        public static string path
        {
            get { return file; }
            set { file = value; values = null; }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue) { return HasKey(key) ? int.Parse(Values[key]) : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
        public static void Save() { File.WriteAllLines(file, Values.Select(p => p.Key + "=" + p.Value)); }
    }
}
