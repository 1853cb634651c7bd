// Stand-in for the Unity engine: objects, components, frames, rays, prefs; the host program (Engine) runs it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object {
		public string name;
		internal bool destroyed;

		public static implicit operator bool (Object o) { return o != null && !o.destroyed; }

		/// <summary>
		/// Destruction takes effect at once: the object turns false, leaves the lists and gets
		/// OnDestroy before this returns, whereas Unity delays destruction until after the current
		/// Update loop.
		/// </summary>
		public static void Destroy (Object o) {
			if (!o)
				return;
			o.destroyed = true;
			GameObject go = o as GameObject;
			if (go == null) {
				Component c = (Component)o;
				c.gameObject.components.Remove (c);
				Engine.Call (c, "OnDestroy");
				return;
			}
			Engine.objects.Remove (go);
			go.transform.parent = null;
			foreach (Component c in go.components) {
				c.destroyed = true;
				Engine.Call (c, "OnDestroy");
			}
			foreach (Transform child in go.transform.children.ToArray ())
				Destroy (child.gameObject);
		}

		public static void DestroyImmediate (Object o) { Destroy (o); }

		public static void DontDestroyOnLoad (Object o) {
			Component c = o as Component;
			(c != null ? c.gameObject : (GameObject)o).kept = true;
		}

		public static Object[] FindObjectsOfType (Type type) {
			return Engine.objects.Where (go => go.activeSelf).SelectMany (go => go.components).Where (type.IsInstanceOfType).ToArray<Object> ();
		}

		/// <summary>
		/// Unlike Unity, the clone is always active, even from an inactive original. Its components
		/// are shallow member copies, children are not copied and the rotation is ignored. A
		/// component already awoken or started on the original keeps those flags, so its copy gets
		/// no Awake or Start.
		/// </summary>
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			GameObject from = (GameObject)original, go = new GameObject (from.name + "(Clone)");
			foreach (Component c in from.components.Skip (1)) { // all but the Transform, which comes first
				Component copy = (Component)c.MemberwiseClone ();
				copy.gameObject = go;
				go.components.Add (copy);
			}
			go.transform.position = position;
			go.transform.localScale = from.transform.localScale;
			if (!Engine.loading)
				Engine.Wake (go);
			return go;
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component> ();
		internal bool kept;
		public bool activeSelf = true;
		public Transform transform;

		public GameObject (string name = "GameObject") {
			this.name = name;
			Engine.objects.Add (this);
			transform = AddComponent<Transform> ();
		}

		public GameObject gameObject { get { return this; } }

		public T AddComponent<T> () where T : Component, new() {
			T c = new T ();
			c.gameObject = this;
			components.Add (c);
			if (!Engine.loading)
				Engine.Wake (this);
			return c;
		}

		public T GetComponent<T> () { return components.OfType<T> ().FirstOrDefault (); }

		/// <summary>
		/// This only sets the flag. Unlike Unity, no OnEnable or OnDisable is sent, and a component
		/// that missed Awake while inactive is not woken when its object turns active, so it never
		/// gets Start or Update.
		/// </summary>
		public void SetActive (bool value) { activeSelf = value; }

		/// <summary>
		/// A method that no component has is skipped silently, where Unity by default logs an error
		/// for a message with no receiver.
		/// </summary>
		public void SendMessage (string method, params object[] args) {
			foreach (Component c in components.ToArray ())
				Engine.Call (c, method, args);
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public NetworkView networkView { get { return GetComponent<NetworkView> (); } }
		public Renderer renderer { get { return GetComponent<Renderer> (); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody> (); } }
		public T GetComponent<T> () { return gameObject.GetComponent<T> (); }
	}

	public class MonoBehaviour : Component {
		internal bool awoken, started;

		public static void print (object message) { Debug.Log (message); }

		public void Invoke (string method, float time) {
			Engine.invokes.Add (new Engine.Invoke { who = this, method = method, at = Time.time + time });
		}
	}

	public class Transform : Component {
		public Vector3 position, localScale = Vector3.one, eulerAngles;
		internal List<Transform> children = new List<Transform> ();
		Transform up;

		public Transform parent {
			get { return up; }
			set {
				if (up != null)
					up.children.Remove (this);
				up = value;
				if (value != null)
					value.children.Add (this);
			}
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild (int index) { return children [index]; }
		public Transform FindChild (string name) { return children.Find (t => t.gameObject.name == name); }
		public void Rotate (Vector3 eulers) { eulerAngles = eulerAngles + eulers; }
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3 (0, 0, 0); } }
		public static Vector3 one { get { return new Vector3 (1, 1, 1); } }
		public static Vector3 up { get { return new Vector3 (0, 1, 0); } }
		public static Vector3 down { get { return new Vector3 (0, -1, 0); } }
		public static Vector3 right { get { return new Vector3 (1, 0, 0); } }
		public static Vector3 left { get { return new Vector3 (-1, 0, 0); } }
		public static Vector3 forward { get { return new Vector3 (0, 0, 1); } }
		public static Vector3 back { get { return new Vector3 (0, 0, -1); } }
		public float magnitude { get { return (float)Math.Sqrt (Dot (this, this)); } }
		public Vector3 normalized { get { return this * (1 / magnitude); } }

		public static float Dot (Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
		public static bool operator == (Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
		public static bool operator != (Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals (object o) { return o is Vector3 && this == (Vector3)o; }
		public override int GetHashCode () { return 0; }
	}

	public struct Vector2 {
		public float x, y;

		public Vector2 (float x, float y) { this.x = x; this.y = y; }
	}

	public struct Quaternion {
		public static Quaternion identity { get { return new Quaternion (); } }
	}

	public static class Mathf {
		public static float Abs (float f) { return Math.Abs (f); }
	}

	public static class Random {
		static System.Random random = new System.Random ();

		public static float value { get { return (float)random.NextDouble (); } }
		/// <summary>
		/// NextDouble stays below 1, so max is never returned, unlike Unity's float Range, whose
		/// max is inclusive.
		/// </summary>
		public static float Range (float min, float max) { return min + value * (max - min); }
	}

	public static class Time {
		public static float time { get; internal set; }
	}

	public static class Debug {
		public static void Log (object message) { Console.WriteLine (message); }
		public static void LogError (object message) { Console.WriteLine (message); }
	}

	public static class Application {
		public static string loadedLevelName { get; internal set; }
		public static void LoadLevel (int index) { Engine.next = index; }
		/// <summary>
		/// An unknown name gives index -1, which Frame treats as no load pending, so nothing
		/// happens; Unity logs an error instead.
		/// </summary>
		public static void LoadLevel (string name) { Engine.next = Engine.scenes.FindIndex (s => s.name == name); }
	}

	public class Collider : Component { }

	public class SphereCollider : Collider {
		public float radius = 0.5f;
	}

	public struct RaycastHit {
		public Collider collider;
		public float distance;
	}

	public static class Physics {
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) {
			hitInfo = new RaycastHit { distance = distance };
			direction = direction.normalized;
			foreach (SphereCollider sphere in Object.FindObjectsOfType (typeof(SphereCollider))) {
				Vector3 toCenter = sphere.transform.position - origin;
				float along = Vector3.Dot (toCenter, direction), r2 = sphere.radius * sphere.radius;
				float aside = Vector3.Dot (toCenter, toCenter) - along * along;
				if (toCenter.magnitude <= sphere.radius || along < 0 || aside > r2)
					continue;
				float t = along - (float)Math.Sqrt (r2 - aside);
				if (t < hitInfo.distance) {
					hitInfo.collider = sphere;
					hitInfo.distance = t;
				}
			}
			return hitInfo.collider != null;
		}
	}

	public class Material {
		public Vector2 mainTextureOffset;
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material material = new Material ();
	}

	public class MeshRenderer : Renderer { }

	public class TextMesh : Component {
		public string text;
	}

	public enum ForceMode { Impulse }

	public class Rigidbody : Component {
		public Vector3 velocity;

		public void AddForce (Vector3 force, ForceMode mode) { velocity = velocity + force; }
	}

	public class AudioSource : Component {
		public void Play () { Debug.Log ("Sound: " + gameObject.name); }
	}

	public static class PlayerPrefs {
		static Dictionary<string, object> values = new Dictionary<string, object> ();

		public static void SetInt (string key, int value) { values [key] = value; }
		public static void SetString (string key, string value) { values [key] = value; }
		/// <summary>
		/// Prefs live only in this process's memory. Save writes them as key=value lines to a file
		/// in the working directory, and no getter here reads them back, whereas Unity's saved
		/// prefs persist across runs.
		/// </summary>
		public static void Save () { File.WriteAllLines ("PlayerPrefs.txt", values.Select (v => v.Key + "=" + v.Value)); }
	}

	/// <summary>
	/// The host's side, which Unity's player is: the scene list, scene loads and frames.
	/// </summary>
	public static class Engine {
		public class Invoke {
			public MonoBehaviour who;
			public string method;
			public float at;
		}

		public static List<(string name, Action build)> scenes = new List<(string name, Action build)> ();
		public static List<GameObject> objects = new List<GameObject> ();
		internal static List<Invoke> invokes = new List<Invoke> ();
		internal static bool loading;
		internal static int sceneViews, next = -1;
		static float fixedTime;

		/// <summary>Builds a scene: Awake runs once all its objects exist, in the order they were made.</summary>
		public static void Load (int index) {
			foreach (GameObject go in objects.ToArray ())
				if (!go.kept)
					Object.Destroy (go);
			loading = true;
			sceneViews = 0;
			Application.loadedLevelName = scenes [index].name;
			scenes [index].build ();
			loading = false;
			foreach (GameObject go in objects.ToArray ())
				Wake (go);
		}

		public static void Frame (float deltaTime) {
			Time.time += deltaTime;
			Action message;
			while (Network.isMessageQueueRunning && Network.inbox.TryDequeue (out message))
				message ();
			foreach (MonoBehaviour m in Live ())
				if (!m.started) {
					m.started = true;
					Call (m, "Start");
				}
			for (fixedTime += deltaTime; fixedTime >= 0.02f; fixedTime -= 0.02f)
				foreach (MonoBehaviour m in Live ())
					if (m.started)
						Call (m, "FixedUpdate");
			foreach (MonoBehaviour m in Live ())
				if (m.started)
					Call (m, "Update");
			foreach (Invoke i in invokes.ToArray ()) {
				if (!i.who.gameObject) {
					invokes.Remove (i);
				} else if (Time.time >= i.at) {
					invokes.Remove (i);
					Call (i.who, i.method);
				}
			}
			if (next >= 0) {
				int index = next;
				next = -1;
				Load (index);
			}
		}

		/// <summary>Sends a message to every behaviour of every active object, as the network's events go.</summary>
		public static void Broadcast (string method, params object[] args) {
			foreach (MonoBehaviour m in Live ())
				Call (m, method, args);
		}

		static IEnumerable<MonoBehaviour> Live () {
			foreach (GameObject go in objects.ToArray ())
				foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour> ().ToArray ())
					if (go.activeSelf && go && m.awoken && !m.destroyed)
						yield return m;
		}

		internal static void Wake (GameObject go) {
			foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour> ().ToArray ())
				if (go.activeSelf && go && !m.awoken) {
					m.awoken = true;
					Call (m, "Awake");
				}
		}

		/// <summary>Calls a method by name, private ones too; a script's exception is logged, as Unity does.</summary>
		internal static void Call (Component c, string method, params object[] args) {
			MethodInfo info = c is MonoBehaviour ? c.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
			try {
				if (info != null)
					info.Invoke (c, info.GetParameters ().Length == 0 ? null : args);
			} catch (TargetInvocationException e) {
				Debug.LogError (e.InnerException);
			}
		}
	}
}
