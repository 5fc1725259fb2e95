// Stand-in for the UnityEngine 4.x API, which can't be had outside the engine: only the members that
// the game's scripts call, plus what the host (example/) and the other stand-ins need to drive them.
// It renders, plays and detects nothing: the host reports input and contacts, GUI controls are kept
// for the host to print, and a sound prints a line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>The frame loop, called by the host and the tests.</summary>
	public static class Engine
	{
		internal static List<GameObject> all = new List<GameObject> ();
		internal static List<Object> destroyed = new List<Object> ();

		/// <summary>The objects in the scene: prefab templates and their children are not.</summary>
		public static IEnumerable<GameObject> Scene => all.Where (o => o.InScene);

		static int Rate => Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;

		/// <summary>Begins a fresh, empty scene.</summary>
		public static void Reset ()
		{
			all.Clear ();
			destroyed.Clear ();
			Time.timeScale = 1;
			Time.time = Time.realtimeSinceStartup = 0;
			Screen.width = 1080;
			Screen.height = 1920;
			Application.quitRequested = false;
			GUI.color = new Color (1, 1, 1, 1);
		}

		/// <summary>Keeps a template out of the scene: it gets no messages, and its clones are in the scene.</summary>
		public static GameObject Prefab (GameObject template)
		{
			template.prefab = true;
			return template;
		}

		static List<MonoBehaviour> Scripts (bool started) => Scene.Where (o => o.activeSelf).SelectMany (o => o.components.OfType<MonoBehaviour> ()).Where (s => s.started == started).ToList ();

		/// <summary>Sends a message to every started script in the scene.</summary>
		public static void Broadcast (string message, params object[] args)
		{
			foreach (MonoBehaviour script in Scripts (true)) {
				script.Call (message, args);
			}
		}

		public static void Frame ()
		{
			Time.deltaTime = Time.timeScale / Rate;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += 1f / Rate;
			foreach (MonoBehaviour script in Scripts (false)) {
				script.started = true;
				script.Call ("Start");
			}
			foreach (Rigidbody2D body in Scene.Select (o => o.rigidbody2D).Where (b => b != null && !b.isKinematic)) {
				body.velocity.y -= 9.81f * Time.deltaTime;
				body.transform.position += body.velocity * Time.deltaTime;
			}
			Broadcast ("Update");
			foreach (MonoBehaviour script in Scripts (true)) {
				script.StepCoroutines ();
			}
			GUI.drawn.Clear ();
			Broadcast ("OnGUI");
			foreach (Object o in destroyed) {
				o.Remove ();
			}
			destroyed.Clear ();
			Input.touches.Clear ();
			(Input.lastKeys, Input.keys) = (Input.keys, Input.lastKeys);
			Input.keys.Clear ();
		}

		public static void Run (float seconds)
		{
			for (int i = (int)Math.Round (seconds * Rate); i > 0; i--) {
				Frame ();
			}
		}

		/// <summary>What the physics engine would find: the two objects' colliders touch.</summary>
		public static void Contact (GameObject a, GameObject b)
		{
			Collider2D first = (Collider2D)a.GetComponent (typeof(Collider2D)), second = (Collider2D)b.GetComponent (typeof(Collider2D));
			if (first.isTrigger || second.isTrigger) {
				a.SendMessage ("OnTriggerEnter2D", second);
				b.SendMessage ("OnTriggerEnter2D", first);
			} else {
				a.SendMessage ("OnCollisionEnter2D", new Collision2D { collider = second });
				b.SendMessage ("OnCollisionEnter2D", new Collision2D { collider = first });
			}
		}
	}

	public class Object
	{
		public string name;

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy (Object o) => Engine.destroyed.Add (o);

		public static Object Instantiate (Object original)
		{
			GameObject copy = ((GameObject)original).Copy (null);
			copy.name += "(Clone)";
			foreach (MonoBehaviour script in copy.Tree ().SelectMany (o => o.components.OfType<MonoBehaviour> ()).ToList ()) {
				script.Call ("Awake");
			}
			return copy;
		}

		internal virtual void Remove ()
		{
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public Transform transform;
		internal List<Component> components = new List<Component> ();
		internal bool prefab;

		public GameObject (string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			Engine.all.Add (this);
		}

		internal bool InScene => transform.parent != null ? transform.parent.gameObject.InScene : !prefab;
		public bool activeSelf { get; private set; } = true;
		public Rigidbody2D rigidbody2D => (Rigidbody2D)GetComponent (typeof(Rigidbody2D));

		public void SetActive (bool value) => activeSelf = value;

		public Component GetComponent (Type type) => components.FirstOrDefault (type.IsInstanceOfType);

		public T AddComponent<T> () where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add (component);
			if (InScene) {
				(component as MonoBehaviour)?.Call ("Awake");
			}
			return component;
		}

		/// <summary>Calls the public method of that name on each of this object's scripts.</summary>
		public void SendMessage (string methodName, params object[] value)
		{
			foreach (MonoBehaviour script in components.OfType<MonoBehaviour> ().ToList ()) {
				script.Call (methodName, value);
			}
		}

		public static GameObject[] FindGameObjectsWithTag (string tag) => Engine.Scene.Where (o => o.tag == tag).ToArray ();

		internal IEnumerable<GameObject> Tree () => transform.children.SelectMany (c => c.gameObject.Tree ()).Prepend (this);

		internal GameObject Copy (Transform parent)
		{
			GameObject copy = new GameObject (name) { tag = tag, activeSelf = activeSelf };
			copy.transform.position = transform.position;
			copy.transform.rotation = transform.rotation;
			copy.transform.parent = parent;
			copy.components.AddRange (components.Select (c => c.CopyTo (copy)));
			foreach (Transform child in transform.children) {
				child.gameObject.Copy (copy.transform);
			}
			return copy;
		}

		internal override void Remove ()
		{
			foreach (GameObject o in Tree ().ToList ()) {
				Engine.all.Remove (o);
			}
			transform.parent = null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public AudioSource audio => (AudioSource)gameObject.GetComponent (typeof(AudioSource));
		public Collider2D collider2D => (Collider2D)gameObject.GetComponent (typeof(Collider2D));

		internal virtual Component CopyTo (GameObject owner)
		{
			Component copy = (Component)MemberwiseClone ();
			copy.gameObject = owner;
			return copy;
		}

		internal override void Remove () => gameObject.components.Remove (this);
	}

	public class Behaviour : Component
	{
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		List<(IEnumerator routine, float until)> waiting = new List<(IEnumerator, float)> ();

		/// <summary>Runs to the first yield at once; a WaitForSeconds resumes it after that much scaled time.</summary>
		public void StartCoroutine (IEnumerator routine)
		{
			if (routine.MoveNext ()) {
				waiting.Add ((routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
			}
		}

		internal void StepCoroutines ()
		{
			var due = waiting.Where (w => w.until <= Time.time).ToList ();
			waiting.RemoveAll (due.Contains);
			foreach (var w in due) {
				StartCoroutine (w.routine);
			}
		}

		/// <summary>A message, found by name as the engine finds it.</summary>
		internal void Call (string message, object[] args)
		{
			var method = GetType ().GetMethod (message);
			if (method != null && method.GetParameters ().Length == args.Length) {
				method.Invoke (this, args);
			}
		}

		internal void Call (string message) => Call (message, new object[0]);

		internal override Component CopyTo (GameObject owner)
		{
			MonoBehaviour copy = (MonoBehaviour)base.CopyTo (owner);
			copy.started = false;
			copy.waiting = new List<(IEnumerator, float)> ();
			return copy;
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds (float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation = new Quaternion (0, 0, 0, 1);
		internal List<Transform> children = new List<Transform> ();
		Transform parentTransform;

		/// <summary>A child is listed on its parent.</summary>
		public Transform parent {
			get => parentTransform;
			set {
				parentTransform?.children.Remove (this);
				parentTransform = value;
				value?.children.Add (this);
			}
		}

		public int childCount => children.Count;

		public Transform GetChild (int index) => children[index];

		/// <summary>Only the turn about z is kept; z is in [0, 360).</summary>
		public Vector3 localEulerAngles => new Vector3 (0, 0, (float)((Math.Atan2 (rotation.z, rotation.w) * 360 / Math.PI + 360) % 360));

		public void Rotate (Vector3 eulerAngles)
		{
			double half = eulerAngles.z * Math.PI / 360, sin = Math.Sin (half), cos = Math.Cos (half);
			double z = rotation.z * cos + rotation.w * sin, w = rotation.w * cos - rotation.z * sin, length = Math.Sqrt (z * z + w * w);
			rotation = new Quaternion (0, 0, (float)(z / length), (float)(w / length));
		}

		public void Translate (Vector3 translation) => position += translation;
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public bool isKinematic;

		/// <summary>Mass 1: the velocity changes by force × step time.</summary>
		public void AddForce (Vector2 force) => velocity += force * Time.deltaTime;
	}

	public class Collider2D : Component
	{
		public bool isTrigger;
	}

	public class Collision2D
	{
		public Collider2D collider;
	}

	public class Camera : Component
	{
		public float orthographicSize;
		public static Camera main => Engine.Scene.Select (o => o.GetComponent (typeof(Camera))).OfType<Camera> ().FirstOrDefault ();
	}

	public class SpriteRenderer : Component
	{
		public Color color = new Color (1, 1, 1, 1);
		public Sprite sprite;
	}

	public class Sprite : Object
	{
	}

	public class AudioClip : Object
	{
		public float length;
	}

	/// <summary>No sound device here: a play prints a line naming the clip and its pitch.</summary>
	public class AudioSource : Component
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;

		public void Play () => PlayOneShot (clip);

		public void PlayOneShot (AudioClip clip) => Console.WriteLine (FormattableString.Invariant ($"sound: {clip.name} at pitch {pitch:0.##}"));
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2 (float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 up => new Vector2 (0, 1);
		public static Vector2 operator * (Vector2 v, float k) => new Vector2 (v.x * k, v.y * k);
		public static Vector2 operator + (Vector2 a, Vector2 b) => new Vector2 (a.x + b.x, a.y + b.y);
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 up => new Vector3 (0, 1, 0);
		public static Vector3 down => new Vector3 (0, -1, 0);
		public static Vector3 forward => new Vector3 (0, 0, 1);
		public static Vector3 operator * (Vector3 v, float k) => new Vector3 (v.x * k, v.y * k, v.z * k);
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static implicit operator Vector3 (Vector2 v) => new Vector3 (v.x, v.y, 0);
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color (float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect (float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public enum TouchPhase
	{
		Began
	}

	public enum KeyCode
	{
		Escape
	}

	/// <summary>Origin bottom-left, as the engine's.</summary>
	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	/// <summary>The host sets the touches and keys for one frame.</summary>
	public static class Input
	{
		public static List<Touch> touches = new List<Touch> ();
		public static HashSet<KeyCode> keys = new HashSet<KeyCode> ();
		internal static HashSet<KeyCode> lastKeys = new HashSet<KeyCode> ();
		public static int touchCount => touches.Count;

		public static Touch GetTouch (int index) => touches[index];

		/// <summary>Held in this frame and not in the last.</summary>
		public static bool GetKeyDown (KeyCode key) => keys.Contains (key) && !lastKeys.Contains (key);
	}

	public static class Time
	{
		public static float deltaTime, timeScale = 1, realtimeSinceStartup;
		internal static float time;
	}

	public static class Screen
	{
		public static int width = 1080, height = 1920;
	}

	public class GUIStyle
	{
		public string name;
		public int fontSize;
	}

	/// <summary>Keeps each control drawn this frame for the host to show; rects have their origin top-left.</summary>
	public static class GUI
	{
		public static Color color;
		public static List<(string kind, string text, Rect rect, string style)> drawn = new List<(string, string, Rect, string)> ();

		public static void Label (Rect position, string text, GUIStyle style) => drawn.Add (("Label", text, position, style.name));

		/// <summary>True when a touch began this frame inside the rect.</summary>
		public static bool Button (Rect position, string text, GUIStyle style)
		{
			drawn.Add (("Button", text, position, style.name));
			return Input.touches.Any (t => t.phase == TouchPhase.Began && t.position.x >= position.x && t.position.x < position.x + position.width
			&& Screen.height - t.position.y >= position.y && Screen.height - t.position.y < position.y + position.height);
		}
	}

	public static class Application
	{
		public static int targetFrameRate = -1;
		public static bool quitRequested;

		public static void Quit () => quitRequested = true;

		public static void OpenURL (string url) => Console.WriteLine ("open " + url);
	}

	public static class Debug
	{
		public static void Log (object message) => Console.WriteLine ("log: " + message);
	}

	public class WWW
	{
		public static string EscapeURL (string s) => System.Net.WebUtility.UrlEncode (s);
	}

	public static class Random
	{
		static System.Random generator = new System.Random ();

		/// <summary>max is excluded.</summary>
		public static int Range (int min, int max) => generator.Next (min, max);
	}

	/// <summary>Kept in a small file of key=value lines, by default PlayerPrefs.txt beside the running program.</summary>
	public static class PlayerPrefs
	{
		static string file = Path.Combine (AppContext.BaseDirectory, "PlayerPrefs.txt");
		static Dictionary<string, int> values;

		public static string path {
			get => file;
			set {
				file = value;
				values = null;
			}
		}

		static Dictionary<string, int> Values => values ??= File.Exists (file) ? File.ReadLines (file).Select (l => l.Split ('=')).ToDictionary (p => p[0], p => int.Parse (p[1])) : new Dictionary<string, int> ();

		public static bool HasKey (string key) => Values.ContainsKey (key);

		public static int GetInt (string key, int defaultValue = 0) => Values.TryGetValue (key, out int value) ? value : defaultValue;

		public static void SetInt (string key, int value)
		{
			Values[key] = value;
			File.WriteAllLines (file, Values.Select (p => p.Key + "=" + p.Value));
		}
	}

	public static class Resources
	{
		/// <summary>A Sprite named after Resources/&lt;path&gt;.png beside the running program, or null where it is missing.</summary>
		public static Object Load (string path, Type systemTypeInstance) =>
			File.Exists (Path.Combine (AppContext.BaseDirectory, "Resources", path + ".png")) ? new Sprite { name = Path.GetFileName (path) } : null;
	}
}
