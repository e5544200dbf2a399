// Stand-in for the Unity engine, which is not rebuilt: only the members the game's scripts call, with a frame
// loop (Engine.Frame, called by the host once a frame), plain box physics and a timer animator, so the scripts run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool _destroyed;

		public string name;

		public static implicit operator bool(Object o)
		{
			return (object)o != null && !o._destroyed;
		}

		public static Object Instantiate(Object original)
		{
			// The copy keeps the original's name, unlike Unity's (Clone) suffix, and its
			// components are shallow copies whose references are not remapped.
			return ((GameObject)original).Clone(null);
		}

		/// <summary>
		/// Accepts only GameObjects: a component passed in throws InvalidCastException, whereas
		/// Unity removes just that component.
		/// </summary>
		public static void Destroy(Object obj)
		{
			Engine._toDestroy.Add((GameObject)obj);
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> _all = new List<GameObject>();

		internal List<Component> _components = new List<Component>();

		public string tag = "Untagged";

		public int layer;

		public bool activeSelf = true;

		public Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			_all.Add(this);
		}

		public bool activeInHierarchy => activeSelf && !_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public Collider2D collider2D => GetComponent<Collider2D>();

		public Rigidbody2D rigidbody2D => GetComponent<Rigidbody2D>();

		public Renderer renderer => GetComponent<Renderer>();

		public void SetActive(bool value)
		{
			activeSelf = value;
		}

		/// <summary>
		/// Awake waits for the next Engine.Frame here; Unity calls it within AddComponent on an
		/// active object.
		/// </summary>
		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			component.name = name;
			_components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : class
		{
			return _components.OfType<T>().FirstOrDefault();
		}

		public T GetComponentInParent<T>() where T : class
		{
			return GetComponent<T>() ?? transform.parent?.gameObject.GetComponentInParent<T>();
		}

		internal void Send(string message, object arg = null)
		{
			foreach (MonoBehaviour script in _components.OfType<MonoBehaviour>().ToList())
			{
				script.Call(message, arg);
			}
		}

		internal GameObject Clone(Transform parent)
		{
			GameObject copy = new GameObject(name) { tag = tag, layer = layer, activeSelf = activeSelf };
			copy._components = _components.Select(c => c.Copy(copy)).ToList();
			copy.transform = copy.GetComponent<Transform>();
			copy.transform._children = new List<Transform>();
			copy.transform.parent = parent;
			foreach (Transform child in transform._children)
			{
				child.gameObject.Clone(copy.transform);
			}
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform => gameObject.transform;

		public string tag => gameObject.tag;

		public Rigidbody2D rigidbody2D => gameObject.rigidbody2D;

		public Renderer renderer => gameObject.renderer;

		public T GetComponent<T>() where T : class
		{
			return gameObject.GetComponent<T>();
		}

		internal Component Copy(GameObject owner)
		{
			Component copy = (Component)MemberwiseClone();
			copy.gameObject = owner;
			copy.name = owner.name;
			return copy;
		}
	}

	public class Transform : Component
	{
		private Transform _parent;

		internal List<Transform> _children = new List<Transform>();

		public Vector3 localPosition;

		public Vector3 localScale = new Vector3(1f, 1f, 1f);

		public Transform parent
		{
			get
			{
				return _parent;
			}
			set
			{
				_parent?._children.Remove(this);
				_parent = value;
				_parent?._children.Add(this);
			}
		}

		public Vector3 position
		{
			get
			{
				// Parent positions are just added; Unity also applies parent rotation and scale.
				return (_parent == null) ? localPosition : (_parent.position + localPosition);
			}
			set
			{
				localPosition = (_parent == null) ? value : (value - _parent.position);
			}
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool _started;

		internal void Call(string message, object arg)
		{
			MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, (method.GetParameters().Length == 0) ? null : new object[] { arg }, null);
		}
	}

	public static class Engine
	{
		internal static List<GameObject> _toDestroy = new List<GameObject>();

		internal static List<T> Active<T>()
		{
			return GameObject._all.Where(g => g.activeInHierarchy).SelectMany(g => g._components.OfType<T>()).ToList();
		}

		public static void Clear()
		{
			GameObject._all.ForEach(g => g._destroyed = true);
			GameObject._all.Clear();
			_toDestroy.Clear();
			Time.timeScale = 1f;
			Input.touches = new Touch[0];
			Input.keyDown = KeyCode.None;
		}

		public static void Frame()
		{
			List<MonoBehaviour> added = Active<MonoBehaviour>().Where(b => !b._started).ToList();
			added.ForEach(b => b._started = true);
			added.ForEach(b => b.Call("Awake", null));
			added.ForEach(b => b.Call("Start", null));
			// Physics runs once per frame with the frame's delta time, whereas Unity steps it at
			// its fixed timestep.
			Physics2D.Step(Time.deltaTime);
			List<MonoBehaviour> started = Active<MonoBehaviour>().Where(b => b._started).ToList();
			// Behaviours whose enabled is false still get Update here, which Unity skips.
			started.ForEach(b => b.Call("Update", null));
			Active<Animator>().ForEach(a => a.Step());
			started.ForEach(b => b.Call("LateUpdate", null));
			foreach (GameObject gameObject in _toDestroy)
			{
				gameObject.transform.parent = null;
				Remove(gameObject);
			}
			_toDestroy.Clear();
		}

		private static void Remove(GameObject gameObject)
		{
			gameObject._destroyed = true;
			GameObject._all.Remove(gameObject);
			gameObject.transform._children.ForEach(c => Remove(c.gameObject));
		}
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;

		public float gravityScale = 1f;

		internal HashSet<Collider2D> _contacts = new HashSet<Collider2D>();
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;

		public Vector2 size = new Vector2(1f, 1f);

		internal float Gap(Collider2D other, int axis)
		{
			Vector3 distance = transform.position - other.transform.position;
			return Math.Abs((axis == 0) ? distance.x : distance.y) - ((axis == 0) ? (size.x + other.size.x) : (size.y + other.size.y)) / 2f;
		}
	}

	public class Collision2D
	{
		public GameObject gameObject;
	}

	public static class Physics2D
	{
		public static float gravity = -9.81f;

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
		{
			return Engine.Active<Collider2D>().FirstOrDefault(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && new Vector2(Math.Max(Math.Abs(point.x - c.transform.position.x) - c.size.x / 2f, 0f), Math.Max(Math.Abs(point.y - c.transform.position.y) - c.size.y / 2f, 0f)).magnitude <= radius);
		}

		internal static void Step(float deltaTime)
		{
			foreach (Rigidbody2D body in Engine.Active<Rigidbody2D>())
			{
				body.velocity.y += gravity * body.gravityScale * deltaTime;
				Collider2D own = body.gameObject.collider2D;
				List<Collider2D> others = Engine.Active<Collider2D>().Where(c => c.enabled && c != own).ToList();
				bool solid = own && !own.isTrigger;
				for (int axis = 0; axis < 2; axis++)
				{
					float step = ((axis == 0) ? body.velocity.x : body.velocity.y) * deltaTime;
					body.transform.position += (axis == 0) ? new Vector3(step, 0f, 0f) : new Vector3(0f, step, 0f);
					foreach (Collider2D other in others.Where(c => solid && !c.isTrigger && own.Gap(c, 0) < -0.0001f && own.Gap(c, 1) < -0.0001f))
					{
						float edge = ((axis == 0) ? (other.size.x + own.size.x) : (other.size.y + own.size.y)) / 2f * ((step > 0f) ? -1f : 1f);
						Vector3 position = body.transform.position;
						if (axis == 0)
						{
							position.x = other.transform.position.x + edge;
							body.velocity.x = 0f;
						}
						else
						{
							position.y = other.transform.position.y + edge;
							body.velocity.y = 0f;
						}
						body.transform.position = position;
					}
				}
				if (!own)
				{
					continue;
				}
				// Stay messages for triggers and all exit messages are never sent, unlike in
				// Unity.
				HashSet<Collider2D> contacts = new HashSet<Collider2D>(others.Where(c => own.Gap(c, 0) <= 0.001f && own.Gap(c, 1) <= 0.001f));
				foreach (Collider2D other in contacts)
				{
					bool trigger = own.isTrigger || other.isTrigger;
					string message = body._contacts.Contains(other) ? (trigger ? null : "OnCollisionStay2D") : (trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D");
					if (message != null)
					{
						body.gameObject.Send(message, trigger ? ((object)other) : new Collision2D { gameObject = other.gameObject });
						other.gameObject.Send(message, trigger ? ((object)own) : new Collision2D { gameObject = body.gameObject });
					}
				}
				body._contacts = contacts;
			}
		}
	}

	public struct LayerMask
	{
		public int value;

		public static implicit operator int(LayerMask mask)
		{
			return mask.value;
		}
	}

	public class Animator : Behaviour
	{
		public static float ClipLength = 0.4f;

		public string clip;

		private float _clipLeft;

		/// <summary>
		/// After a fixed ClipLength the stub sends OnAnimEnded to the object, which Unity does only
		/// through an animation event in the clip.
		/// </summary>
		public void SetTrigger(string name)
		{
			clip = name;
			_clipLeft = ClipLength;
		}

		public void SetBool(string name, bool value)
		{
		}

		internal void Step()
		{
			if (_clipLeft > 0f && (_clipLeft -= Time.deltaTime) <= 0f)
			{
				gameObject.Send("OnAnimEnded");
			}
		}
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public float aspect = 1.6f;

		public static Camera main => Engine.Active<Camera>().FirstOrDefault();
	}

	public class Renderer : Component
	{
		/// <summary>
		/// Made from position and localScale, not from the drawn sprite or mesh as in Unity.
		/// </summary>
		public Bounds bounds => new Bounds { center = transform.position, size = transform.localScale };
	}

	public class AudioSource : Behaviour
	{
		/// <summary>
		/// Logs the object's name instead of playing a clip.
		/// </summary>
		public void Play()
		{
			Debug.Log(name);
		}
	}

	public struct Bounds
	{
		public Vector3 center;

		public Vector3 size;

		public Vector3 max => center + size * 0.5f;
	}

	public struct Vector2
	{
		public float x;

		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public float magnitude => (float)Math.Sqrt(x * x + y * y);

		public Vector2 normalized => new Vector2(x / magnitude, y / magnitude);

		public static implicit operator Vector2(Vector3 v)
		{
			return new Vector2(v.x, v.y);
		}

		public static implicit operator Vector3(Vector2 v)
		{
			return new Vector3(v.x, v.y, 0f);
		}
	}

	public struct Vector3
	{
		public float x;

		public float y;

		public float z;

		public static Vector3 zero => default(Vector3);

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator *(Vector3 a, float d)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Ended
	}

	public struct Touch
	{
		public TouchPhase phase;

		public Vector2 deltaPosition;
	}

	public enum KeyCode
	{
		None,
		LeftShift
	}

	public static class Input
	{
		public static Touch[] touches = new Touch[0];

		public static KeyCode keyDown;

		public static int touchCount => touches.Length;

		public static bool GetKeyDown(KeyCode key)
		{
			return key != KeyCode.None && key == keyDown;
		}
	}

	public static class Time
	{
		public static float timeScale = 1f;

		/// <summary>
		/// A fixed sixtieth of a second times timeScale, not the measured frame time as in Unity; a
		/// timeScale of 0 gives 0.
		/// </summary>
		public static float deltaTime => timeScale / 60f;
	}

	public static class Application
	{
		public static string persistentDataPath => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "unity-stand-in", "files")).FullName;

		/// <summary>
		/// Writes fixed bytes at once rather than capturing the screen at the end of the frame.
		/// </summary>
		public static void CaptureScreenshot(string filename)
		{
			File.WriteAllBytes(filename, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGNgAAAAAgABSK+kcQAAAABJRU5ErkJggg=="));
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class Random
	{
		private static System.Random _random = new System.Random();

		public static float Range(float min, float max)
		{
			return min + (float)_random.NextDouble() * (max - min);
		}

		public static int Range(int min, int max)
		{
			return _random.Next(min, max);
		}
	}
}

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
	}

	public class Text : Behaviour
	{
		public string text;
	}
}
