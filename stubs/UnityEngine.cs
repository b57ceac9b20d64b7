// Stand-in for the Unity engine (UnityEngine): a plain replacement with only what the game's scripts
// use, not the engine itself. Nothing is drawn, played or simulated; values are kept so a test can
// read them. Engine, at the end, is the stand-in's own frame loop and test reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum KeyCode { None, Escape }
	public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }
	public enum iPhoneGeneration { Unknown, iPhone, iPhone3G, iPhone3GS, iPodTouch1Gen, iPodTouch2Gen, iPodTouch3Gen, iPad1Gen, iPhone4 }
	public enum AudioRolloffMode { Logarithmic, Linear }
	[Flags] public enum RigidbodyConstraints { None = 0, FreezePositionZ = 8 }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type type;

		public RequireComponent(Type type)
		{
			this.type = type;
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
		public static Vector3 operator *(float f, Vector3 a) { return a * f; }

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			return a + (b - a) * Mathf.Clamp01(t);
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct Bounds
	{
		public Vector3 center, size;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.size = size;
		}

		public Vector3 min { get { return center - size * 0.5f; } }
		public Vector3 max { get { return center + size * 0.5f; } }

		public bool Intersects(Bounds o)
		{
			return min.x <= o.max.x && o.min.x <= max.x && min.y <= o.max.y && o.min.y <= max.y && min.z <= o.max.z && o.min.z <= max.z;
		}
	}

	public static class Mathf
	{
		public static float Clamp01(float f) { return f < 0 ? 0 : (f > 1 ? 1 : f); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
	}

	public static class Random
	{
		static System.Random random = new System.Random();

		public static int Range(int min, int max) { return random.Next(min, max); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Time
	{
		internal static double time;
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// LoadLevel here only records the request, so this never restarts from zero on a level
		/// load, unlike Unity's.
		/// </summary>
		public static float timeSinceLevelLoad { get { return (float)time; } }
	}

	// In memory only: nothing is written to disk.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs = new Dictionary<string, object>();

		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return (prefs.TryGetValue(key, out v) && v is int) ? (int)v : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			object v;
			return (prefs.TryGetValue(key, out v) && v is string) ? (string)v : defaultValue;
		}

		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static void SetString(string key, string value) { prefs[key] = value; }
		public static bool HasKey(string key) { return prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { prefs.Remove(key); }
		public static void DeleteAll() { prefs.Clear(); }
	}

	// Keeps what was asked for; nothing quits, opens or loads.
	public static class Application
	{
		public static bool quitRequested;
		public static string openedURL;
		public static object levelAsked;

		public static void Quit()
		{
			quitRequested = true;
			Debug.Log("Application.Quit");
		}

		public static void OpenURL(string url) { openedURL = url; }
		public static void LoadLevel(string name) { levelAsked = name; }
		public static void LoadLevel(int index) { levelAsked = index; }
	}

	public static class Input
	{
		public static HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed, writable size, where Unity's reports the device's screen.
		/// </summary>
		public static int width = 480;
		public static int height = 320;
		public static float sleepTimeout;
	}

	public static class QualitySettings
	{
		public static QualityLevel currentLevel;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// The machine name, unlike Unity, which returns a unique identifier for the device.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
	}

	public static class iPhoneSettings
	{
		/// <summary>
		/// Fixed to iPhone4 rather than read from the device as in Unity.
		/// </summary>
		public static iPhoneGeneration generation = iPhoneGeneration.iPhone4;
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public class Object
	{
		public string name;
		internal bool destroyed;

		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			return (!a || !b) ? (!a && !b) : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		// Destroyed at the end of the first frame that reaches the delay.
		public static void Destroy(Object obj, float t = 0f)
		{
			Engine.destroys.Add(new KeyValuePair<Object, double>(obj, Time.time + t));
		}
	}

	public sealed class GameObject : Object
	{
		public int layer;
		public Transform transform;
		internal List<Component> components = new List<Component>();

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => type.IsInstanceOfType(c) && c);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)AddComponent(typeof(T));
		}

		Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (!GetComponent(r.type))
				{
					AddComponent(r.type);
				}
			}
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			c.name = name;
			components.Add(c);
			// Unlike Unity, which runs Awake and OnEnable inside AddComponent, the new behaviour
			// waits for the next Engine.Frame to get them.
			Engine.added.Add(c);
			return c;
		}

		// Reaches disabled behaviours too, as Unity's messages do.
		internal bool Deliver(string method, object value)
		{
			bool received = false;
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
			{
				received |= b && b.Call(method, value);
			}
			return received;
		}

		public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Require(Deliver(method, value), method, options);
		}

		public void BroadcastMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (Transform t in transform.Tree().ToArray())
			{
				received |= t.gameObject.Deliver(method, value);
			}
			Require(received, method, options);
		}

		static void Require(bool received, string method, SendMessageOptions options)
		{
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.Log("SendMessage " + method + " has no receiver!");
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }

		public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			gameObject.SendMessage(method, value, options);
		}

		public void SendMessage(string method, SendMessageOptions options) { gameObject.SendMessage(method, null, options); }

		public void BroadcastMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			gameObject.BroadcastMessage(method, value, options);
		}

		public void BroadcastMessage(string method, SendMessageOptions options) { gameObject.BroadcastMessage(method, null, options); }
	}

	// position = the parent's position + localPosition; there is no rotation or scale.
	public class Transform : Component
	{
		public Vector3 localPosition;
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		public Vector3 position
		{
			get { return parentTransform ? parentTransform.position + localPosition : localPosition; }
			set { localPosition = parentTransform ? value - parentTransform.position : value; }
		}

		// Keeps the world position, as Unity does.
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 p = position;
				if (parentTransform)
				{
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if (value)
				{
					value.children.Add(this);
				}
				position = p;
			}
		}

		internal IEnumerable<Transform> Tree()
		{
			return new[] { this }.Concat(children.SelectMany(c => c.Tree()));
		}

		// A leading "/" starts from the scene's root objects.
		public Transform Find(string path)
		{
			IEnumerable<Transform> level = children;
			if (path.StartsWith("/"))
			{
				level = Engine.objects.Where(o => o && !o.transform.parent).Select(o => o.transform);
				path = path.Substring(1);
			}
			Transform found = null;
			foreach (string part in path.Split('/'))
			{
				found = level.FirstOrDefault(t => t.gameObject.name == part);
				if (!found)
				{
					return null;
				}
				level = found.children;
			}
			return found;
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		internal bool awoken;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (value != isEnabled)
				{
					isEnabled = value;
					if (awoken)
					{
						((MonoBehaviour)this).Call(value ? "OnEnable" : "OnDisable");
					}
				}
			}
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	// Resumes after a frame (null), after the time of a WaitForSeconds, or when a nested coroutine ends.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		int frame;
		double until;
		Coroutine inner;

		internal bool Ready()
		{
			return (inner != null) ? inner.done : (Engine.frameCount > frame && Time.time >= until);
		}

		internal void Step()
		{
			frame = Engine.frameCount;
			done = !routine.MoveNext();
			WaitForSeconds wait = done ? null : routine.Current as WaitForSeconds;
			until = (wait != null) ? Time.time + wait.seconds : 0;
			inner = done ? null : routine.Current as Coroutine;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		// Runs at once up to its first yield, as in Unity.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = this, routine = routine };
			c.Step();
			if (!c.done)
			{
				Engine.coroutines.Add(c);
			}
			return c;
		}

		internal bool Call(string method, object value = null)
		{
			MethodInfo m = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(i => i.Name == method && i.GetParameters().Length <= 1);
			if (m == null)
			{
				return false;
			}
			try
			{
				m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			return true;
		}
	}

	/// <summary>
	/// Camera.main below takes the first live camera, where Unity takes the first enabled camera
	/// tagged MainCamera.
	/// </summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		// The first camera of the scene.
		public static Camera main { get { return Engine.Live<Camera>().FirstOrDefault(); } }
	}

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Color GetColor(string property)
		{
			Color c;
			return colors.TryGetValue(property, out c) ? c : new Color(1, 1, 1, 1);
		}

		public void SetColor(string property, Color c) { colors[property] = c; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material shared;

		public Material material
		{
			// Never clones: unlike Unity, reading material makes no copy for this renderer, so a
			// Material assigned to several renderers stays shared and keeps its own name.
			get { return shared ?? (shared = new Material()); }
			set { shared = value; }
		}

		// Inside the main camera's view, as the frame loop last saw it.
		public bool isVisible { get; internal set; }
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[0];
		public float startWidth, endWidth;

		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 p) { positions[index] = p; }

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}
	}

	public class TextMesh : Component
	{
		public string text;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public RigidbodyConstraints constraints;
	}

	// A box of the given size around its object's position.
	public class Collider : Component
	{
		public bool isTrigger;
		public Vector3 size = Vector3.one;
		public Bounds bounds { get { return new Bounds(transform.position, size); } }
	}

	public class AudioClip : Object
	{
		public float length;

		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		/// <summary>
		/// Nothing here acts on playOnAwake, which in Unity starts the clip when the source wakes.
		/// </summary>
		public bool playOnAwake = true;
		public AudioRolloffMode rolloffMode;
		public bool isPlaying { get; private set; }

		/// <summary>
		/// Only sets the flag: unlike Unity, a clip that does not loop never ends on its own, so
		/// isPlaying stays true until Stop.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	// The stand-in's own: a frame of the given length in Unity's order, and a reset for tests.
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> added = new List<Component>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		internal static List<Action> nextFrame = new List<Action>();
		static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
		public static int frameCount { get; private set; }

		internal static T[] Live<T>() where T : Component
		{
			return objects.SelectMany(o => o.components).OfType<T>().Where(c => (bool)c).ToArray();
		}

		public static void Frame(float deltaTime)
		{
			frameCount++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			foreach (Action answer in Take(nextFrame))
			{
				answer();
			}
			while (added.Count > 0)
			{
				foreach (MonoBehaviour b in Take(added).OfType<MonoBehaviour>().Where(b => (bool)b))
				{
					b.awoken = true;
					b.Call("Awake");
					if (b.enabled)
					{
						b.Call("OnEnable");
					}
				}
			}
			foreach (MonoBehaviour b in Behaviours().Where(b => b.enabled && !b.started))
			{
				b.started = true;
				b.Call("Start");
			}
			CheckTriggers();
			Call("Update");
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!c.owner)
				{
					c.done = true;
				}
				else if (!c.done && c.Ready())
				{
					c.Step();
				}
			}
			coroutines.RemoveAll(c => c.done);
			Call("LateUpdate");
			CheckVisibility();
			foreach (KeyValuePair<Object, double> d in destroys.Where(d => Time.time >= d.Value).ToArray())
			{
				destroys.Remove(d);
				DestroyNow(d.Key);
			}
		}

		// Ends every object as unloading a scene does, and puts the stand-ins back as they start.
		public static void Reset()
		{
			foreach (GameObject o in objects.ToArray())
			{
				DestroyNow(o);
			}
			objects.Clear();
			added.Clear();
			coroutines.Clear();
			destroys.Clear();
			nextFrame.Clear();
			touching.Clear();
			frameCount = 0;
			Time.time = 0;
			PlayerPrefs.DeleteAll();
			Application.quitRequested = false;
			Application.openedURL = null;
			Application.levelAsked = null;
			Input.keysHeld.Clear();
			Screen.width = 480;
			Screen.height = 320;
			iPhoneSettings.generation = iPhoneGeneration.iPhone4;
			GameCenterBinding.Reset();
			StoreKitBinding.Reset();
			EtceteraBinding.reviewPrompt = null;
		}

		static T[] Take<T>(List<T> list)
		{
			T[] items = list.ToArray();
			list.Clear();
			return items;
		}

		static MonoBehaviour[] Behaviours()
		{
			return Live<MonoBehaviour>().Where(b => b.awoken).ToArray();
		}

		static void Call(string method)
		{
			foreach (MonoBehaviour b in Behaviours().Where(b => b.enabled && b.started))
			{
				if (b)
				{
					b.Call(method);
				}
			}
		}

		// A rigidbody's collider that comes to touch a trigger sends the trigger OnTriggerEnter.
		static void CheckTriggers()
		{
			Collider[] colliders = Live<Collider>();
			foreach (Collider trigger in colliders.Where(c => c.isTrigger))
			{
				foreach (Collider body in colliders.Where(c => !c.isTrigger && c.rigidbody))
				{
					KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(trigger, body);
					if (!trigger.bounds.Intersects(body.bounds))
					{
						touching.Remove(pair);
					}
					else if (touching.Add(pair))
					{
						// Unlike Unity, the body's object gets no OnTriggerEnter, and
						// OnTriggerStay and OnTriggerExit are never sent.
						trigger.SendMessage("OnTriggerEnter", body, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}

		// An enabled renderer whose position lies in the main camera's orthographic view is visible.
		static void CheckVisibility()
		{
			Camera cam = Camera.main;
			foreach (Renderer r in Live<Renderer>())
			{
				bool seen = false;
				if (cam && r.enabled)
				{
					Vector3 d = r.transform.position - cam.transform.position;
					float h = cam.orthographicSize;
					// Only the renderer's position and the main camera count, where Unity tests
					// the renderer's bounds against every camera.
					seen = Math.Abs(d.x) <= h * Screen.width / Screen.height && Math.Abs(d.y) <= h;
				}
				if (seen != r.isVisible)
				{
					r.isVisible = seen;
					r.SendMessage(seen ? "OnBecameVisible" : "OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (!o)
			{
				return;
			}
			GameObject go = o as GameObject;
			if (!ReferenceEquals(go, null))
			{
				foreach (Transform child in go.transform.children.ToArray())
				{
					DestroyNow(child.gameObject);
				}
				go.transform.parent = null;
				foreach (Component c in go.components.ToArray())
				{
					DestroyNow(c);
				}
				objects.Remove(go);
			}
			else
			{
				Component c = (Component)o;
				MonoBehaviour b = c as MonoBehaviour;
				if (!ReferenceEquals(b, null) && b.awoken)
				{
					if (b.enabled)
					{
						b.Call("OnDisable");
					}
					b.Call("OnDestroy");
				}
				c.gameObject.components.Remove(c);
			}
			o.destroyed = true;
		}
	}
}
