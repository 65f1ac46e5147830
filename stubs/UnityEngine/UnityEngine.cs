// A plain stand-in for the Unity engine, not Unity itself: it holds only what the game's scripts and their
// host call, so that they run on .NET. Physics, sound and particles only record what they were asked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	/// <summary>
	/// Keeps every live GameObject in Engine.objects and queues each new MonoBehaviour until
	/// Engine.Frame wakes it. Scene loads, Destroy and Invoke all take effect through that list and
	/// through Frame.
	/// </summary>
	public class Object {
		public string name { get; set; }
		internal bool destroyed;

		// Clones a GameObject with copies of its components.
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
			var clone = new GameObject(original.name + "(Clone)");
			clone.tag = original.tag;
			// Only the object's own components are copied, member by member, and its children are
			// not cloned. Unity clones the whole hierarchy and points references inside it at the
			// copies.
			foreach (var c in original.components.Where(c => !(c is Transform))) {
				clone.Add(c.Clone());
			}
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			clone.transform.localScale = original.transform.localScale;
			return clone;
		}

		// Carried out at the end of the frame, or once the delay has passed.
		public static void Destroy(GameObject obj, float t = 0f) {
			obj.dieAt = Math.Min(obj.dieAt, Time.time + t);
		}

		public static void DontDestroyOnLoad(GameObject target) {
			target.keep = true;
		}

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b) {
			bool aGone = a is null || a.destroyed, bGone = b is null || b.destroyed;
			return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return this == other as Object; }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		internal Component Clone() { return (Component)MemberwiseClone(); }
	}

	public class Behaviour : Component {
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour {
		public static void print(object message) { Console.WriteLine(message); }

		public void Invoke(string methodName, float time) {
			Engine.invokes.Add((Time.time + time, this, methodName));
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public Transform transform { get; private set; }
		internal List<Component> components = new List<Component>();
		internal float dieAt = float.PositiveInfinity;
		internal bool keep;

		public GameObject(string name, params Type[] components) {
			this.name = name;
			Engine.objects.Add(this);
			// A RectTransform, where one is asked for, takes the place of the Transform.
			transform = (Transform)AddComponent(components.FirstOrDefault(typeof(Transform).IsAssignableFrom) ?? typeof(Transform));
			foreach (var type in components.Where(type => !typeof(Transform).IsAssignableFrom(type))) {
				AddComponent(type);
			}
		}

		public Component AddComponent(Type componentType) { return Add((Component)Activator.CreateInstance(componentType)); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal Component Add(Component component) {
			component.gameObject = this;
			components.Add(component);
			// Awake here waits for the next Engine.Frame, after the host has wired the fields;
			// Unity calls Awake as soon as an active component is added.
			if (component is MonoBehaviour) Engine.fresh.Add((MonoBehaviour)component);
			return component;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		// Itself first, then each child and its children in turn.
		public T GetComponentInChildren<T>() {
			T found = GetComponent<T>();
			for (int i = 0; found == null && i < transform.childCount; ++i) {
				found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
			}
			return found;
		}

		public static GameObject Find(string name) { return Engine.objects.FirstOrDefault(o => o.name == name); }

		// Calls the method on each component that has it; the host delivers collisions this way.
		public void SendMessage(string methodName, object value) {
			// A method that no component has is skipped without a word; Unity's SendMessage logs
			// an error by default when nothing receives it.
			foreach (var c in components.ToArray()) Engine.Call(c, methodName, value);
		}
	}

	public class Transform : Component {
		private Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);

		// Only the parent's position carries down; its rotation and scale don't.
		public Vector3 position {
			get { return parentTransform is null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform is null ? value : value - parentTransform.position; }
		}

		// A new parent keeps the object where it is.
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 p = position;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = p;
			}
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta;
	}

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public Vector3 normalized { get { return this * (1f / magnitude); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public override string ToString() { return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z); }
	}

	// Holds its rotation as Euler angles.
	public struct Quaternion {
		public Vector3 eulerAngles;
		public static Quaternion identity { get { return new Quaternion(); } }
		public static Quaternion Euler(float x, float y, float z) { return new Quaternion { eulerAngles = new Vector3(x, y, z) }; }
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public static class Mathf {
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp(t, 0f, 1f); }
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static float Max(float a, float b) { return Math.Max(a, b); }
	}

	public static class Random {
		private static System.Random random = new System.Random();

		public static int Range(int min, int max) { return random.Next(min, max); }

		public static Vector3 insideUnitSphere {
			get {
				Vector3 v;
				do {
					v = new Vector3((float)random.NextDouble() * 2f - 1f, (float)random.NextDouble() * 2f - 1f, (float)random.NextDouble() * 2f - 1f);
				} while (v.magnitude > 1f);
				return v;
			}
		}
	}

	public static class Debug {
		public static void LogFormat(string format, params object[] args) { Console.WriteLine(format, args); }
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public static class Application {
		private static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "C_");

		// The user's folder for saved data, made when missing; tests point it elsewhere.
		public static string persistentDataPath {
			get { Directory.CreateDirectory(dataPath); return dataPath; }
			// Unity gives this property no setter.
			set { dataPath = value; }
		}
	}

	public enum CursorLockMode { None, Locked }

	public static class Cursor {
		public static CursorLockMode lockState;
		public static bool visible = true;
	}

	public static class Input {
		internal static HashSet<string> held = new HashSet<string>();

		public static bool GetButton(string buttonName) { return held.Contains(buttonName); }

		// Host side: holds a button down, or lets it go.
		public static void SetButton(string buttonName, bool down) {
			if (down) held.Add(buttonName); else held.Remove(buttonName);
		}
	}

	public enum ForceMode { Impulse }

	// Adds what it is pushed with to its velocity.
	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) {
			// The radius, the upwards modifier and the mass are ignored, and the whole force goes
			// straight into velocity; Unity weakens the push with distance and divides it by mass.
			velocity += (transform.position - explosionPosition).normalized * explosionForce;
		}
		/// <summary>
		/// The mode and the mass are ignored; Unity divides an impulse by the body's mass.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode) { velocity += force; }
		public void AddRelativeTorque(Vector3 torque, ForceMode mode) { angularVelocity += torque; }
	}

	public class Collider : Component {
		public bool enabled = true;
	}

	public class Collision {
		public GameObject gameObject;
		public Vector3 relativeVelocity;
	}

	public class AudioClip : Object {
		public float length;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool isPlaying;
		/// <summary>
		/// isPlaying stays true from then on; in Unity it turns false when the clip ends.
		/// </summary>
		public void Play() { isPlaying = true; }
	}

	public class Material : Object {
	}

	public class ParticleSystem : Component {
		public bool isPlaying;
		public void Play() { isPlaying = true; }
	}

	public class ParticleSystemRenderer : Component {
		public Material material;
	}

	public class Camera : Behaviour {
	}

	public class TooltipAttribute : Attribute {
		public readonly string tooltip;
		public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
	}

	// The engine's own part, which the host calls.
	public static class Engine {
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> fresh = new List<MonoBehaviour>(), live = new List<MonoBehaviour>();
		internal static List<(float time, MonoBehaviour target, string methodName)> invokes = new List<(float, MonoBehaviour, string)>();

		// Runs one frame: Awake and Start on what is new, Update on all, then what has come due.
		public static void Frame(float deltaTime) {
			MonoBehaviour[] woken = fresh.ToArray();
			fresh.Clear();
			foreach (var c in woken.Where(Alive)) Call(c, "Awake");
			foreach (var c in woken.Where(Alive)) {
				Call(c, "Start");
				live.Add(c);
			}
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			foreach (var c in live.Where(Alive).ToArray()) Call(c, "Update");
			foreach (var invoke in invokes.Where(i => i.time <= Time.time).ToArray()) {
				invokes.Remove(invoke);
				if (Alive(invoke.target)) Call(invoke.target, invoke.methodName);
			}
			foreach (var o in objects.Where(o => o.dieAt <= Time.time).ToArray()) Remove(o);
			live.RemoveAll(c => c.destroyed);
		}

		// Clears the whole world: objects, time, the active scene and the buttons held.
		public static void Clear() {
			foreach (var o in objects.ToArray()) Remove(o);
			fresh.Clear();
			live.Clear();
			invokes.Clear();
			Input.held.Clear();
			Time.time = Time.deltaTime = 0f;
			SceneManagement.SceneManager.Clear();
		}

		static bool Alive(MonoBehaviour c) { return !c.destroyed && c.gameObject.dieAt > Time.time; }

		internal static void Call(Component c, string methodName, params object[] args) {
			c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, args);
		}

		internal static void Remove(GameObject o) {
			if (o.destroyed) return;
			o.destroyed = true;
			objects.Remove(o);
			foreach (var c in o.components) c.destroyed = true;
			foreach (var child in o.transform.children.ToArray()) Remove(child.gameObject);
			o.transform.parent?.children.Remove(o.transform);
		}
	}
}

namespace UnityEngine.UI {

	public class Graphic : Behaviour {
		public Color color = new Color(1f, 1f, 1f);
	}

	public class Text : Graphic {
		public string text;
	}

	public class Image : Graphic {
	}
}

namespace UnityEngine.SceneManagement {

	public struct Scene {
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager {
		// The build's scene list, from the project's EditorBuildSettings.asset.
		private static string[] scenes = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "EditorBuildSettings.asset"))
			.Select(line => line.Trim()).Where(line => line.StartsWith("path:"))
			.Select(line => Path.GetFileNameWithoutExtension(line.Substring(5).Trim())).ToArray();
		private static Scene active;

		public static event Action<Scene, Scene> activeSceneChanged;
		public static int sceneCountInBuildSettings { get { return scenes.Length; } }
		public static Scene GetActiveScene() { return active; }
		public static void LoadScene(string sceneName) { LoadScene(Array.IndexOf(scenes, sceneName)); }

		// Everything that DontDestroyOnLoad doesn't keep goes with the old scene.
		public static void LoadScene(int sceneBuildIndex) {
			// The swap happens inside this call, and the event is raised before the call returns;
			// Unity's LoadScene completes on the next frame.
			foreach (var o in Engine.objects.Where(o => !o.keep).ToArray()) Engine.Remove(o);
			Scene old = active;
			active = new Scene { name = scenes[sceneBuildIndex], buildIndex = sceneBuildIndex };
			activeSceneChanged?.Invoke(old, active);
		}

		internal static void Clear() {
			active = new Scene();
			activeSceneChanged = null;
		}
	}
}
