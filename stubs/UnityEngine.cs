// Stand-in for the Unity engine (namespace UnityEngine, Unity 4 API), which can't be had here. It holds
// only the members that the game's scripts call and does their work plainly: objects found by name,
// coroutines resumed frame by frame, an immediate-mode GUI that records what it draws and answers taps,
// a flat ground at height 0. Engine, at the end, is the host's way in: scenes, frames, taps and touches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>
		/// Casts its argument to GameObject, so passing a component throws InvalidCastException
		/// here; Unity accepts a component too and keeps its whole game object.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { ((GameObject)target).kept = true; }
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public GUITexture guiTexture { get { return gameObject.guiTexture; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
	}

	public class Behaviour : Component { }

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;

		public void StartCoroutine(IEnumerator routine) { Engine.Resume(new Engine.Routine { Owner = this, Body = routine }); }
	}

	public sealed class GameObject : Object
	{
		public string tag = "Untagged";
		internal bool kept;
		internal readonly List<Component> components = new List<Component>();
		public Transform transform { get; private set; }

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			// A script added here gets Awake only at the next Engine.Load, which wakes every
			// script not yet awoken; Unity runs Awake inside AddComponent when the object is
			// active.
			var component = new T { name = name, gameObject = this };
			components.Add(component);
			return component;
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public Rigidbody rigidbody { get { return (Rigidbody)GetComponent(typeof(Rigidbody)); } }
		public GUITexture guiTexture { get { return (GUITexture)GetComponent(typeof(GUITexture)); } }

		/// <summary>
		/// Matches any object by exact name; Unity's Find also skips inactive objects and accepts
		/// paths with slashes.
		/// </summary>
		public static GameObject Find(string name) { return Engine.objects.FirstOrDefault(o => o.name == name); }
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation = Quaternion.Euler(0, 0, 0);
		public Vector3 up { get { return rotation * new Vector3(0, 1, 0); } }

		public Vector3 TransformPoint(Vector3 point) { return position + rotation * point; }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
	}

	public class Collider : Component { }

	public class WheelCollider : Collider
	{
		public Vector3 center;
		public float radius;
		public float suspensionDistance;
		public float rpm;
		public float steerAngle;
	}

	public struct RaycastHit
	{
		public Vector3 point;
	}

	public static class Physics
	{
		// The only thing to hit is the ground, the plane y = 0.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			float length = (float)Math.Sqrt(direction.sqrMagnitude);
			float down = -direction.y / length;
			if (origin.y < 0 || down <= 0 || origin.y / down > distance)
				return false;
			hitInfo.point = origin + direction * (origin.y / down / length);
			return true;
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }

		public static float Angle(Vector3 from, Vector3 to)
		{
			double lengths = Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
			if (lengths < 1e-15)
				return 0;
			double cosine = (from.x * to.x + from.y * to.y + from.z * to.z) / lengths;
			return (float)(Math.Acos(Math.Max(-1, Math.Min(1, cosine))) * 180 / Math.PI);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }

		public override string ToString() { return string.Format("({0:0.###}, {1:0.###}, {2:0.###})", x, y, z); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		// Degrees about z first, then x, then y, as Unity turns.
		public static Quaternion Euler(float x, float y, float z)
		{
			return About(0, 1, 0, y) * About(1, 0, 0, x) * About(0, 0, 1, z);
		}

		static Quaternion About(float ax, float ay, float az, float degrees)
		{
			double half = degrees * Math.PI / 360;
			float sine = (float)Math.Sin(half);
			return new Quaternion(ax * sine, ay * sine, az * sine, (float)Math.Cos(half));
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			var p = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
			return new Vector3(p.x, p.y, p.z);
		}

		public override string ToString() { return string.Format("({0:0.###}, {1:0.###}, {2:0.###}, {3:0.###})", x, y, z, w); }
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public bool Contains(Vector2 point) { return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height; }

		public override string ToString() { return string.Format("({0:0.#}, {1:0.#}, {2:0.#}, {3:0.#})", x, y, width, height); }
	}

	public static class Mathf
	{
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Math.Max(0, Math.Min(1, t)); }
	}

	public static class Random
	{
		static readonly System.Random generator = new System.Random();

		public static int Range(int min, int max) { return max > min ? generator.Next(min, max) : min; }
	}

	public static class Time
	{
		public static float timeScale = 1;
		public static float deltaTime { get; internal set; }
		internal static float time;
		internal static int frameCount;
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Screen
	{
		public static int width = 800;
		public static int height = 480;
	}

	public enum TextAnchor { UpperCenter }

	public enum ScaleMode { ScaleToFit }

	public class RectOffset
	{
		public int top, left, right;
	}

	public class GUIStyle
	{
		public string name;
		public TextAnchor alignment;
		public RectOffset padding = new RectOffset();
		public int fontSize;
	}

	public class GUISkin : Object
	{
		public GUIStyle window = new GUIStyle();
		public GUIStyle label = new GUIStyle();
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		public static int depth;
		internal static float angle;
		internal static Vector2 origin;

		public static void DrawTexture(Rect position, Texture image) { Engine.Draw("Texture", position, image == null ? null : image.name); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image); }
		public static void Box(Rect position, Texture image) { Engine.Draw("Box", position, image.name); }
		public static void Label(Rect position, string text, GUIStyle style) { Engine.Draw("Label", position, text); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Engine.Draw("Button", position, style.name); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return Engine.Draw("Button", position, style.name); }

		// The window's contents are placed relative to its corner.
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
		{
			Engine.Draw("Window", clientRect, text);
			origin = new Vector2(clientRect.x, clientRect.y);
			func(id);
			origin = new Vector2(0, 0);
			return clientRect;
		}
	}

	/// <summary>
	/// RotateAroundPivot ignores pivotPoint and only adds the angle to the records of later
	/// drawings; Unity turns GUI.matrix about that point and so moves what is drawn.
	/// </summary>
	public static class GUIUtility
	{
		// Turns what is drawn after it in the same OnGUI call.
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { GUI.angle += angle; }
	}

	public class GUITexture : Behaviour
	{
		public Rect pixelInset;

		// Screen pixels, y up; the texture stands at its position in screen fractions, plus the inset.
		public bool HitTest(Vector3 screenPosition)
		{
			var place = new Rect(transform.position.x * Screen.width + pixelInset.x, transform.position.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
			return place.Contains(new Vector2(screenPosition.x, screenPosition.y));
		}
	}

	public class GUIText : Behaviour { }

	public class AudioSource : Behaviour
	{
		public bool loop;
		public float volume = 1;
		int playedFrame = -1;

		// A looping source plays on; a one-shot sound lasts the frame it was played in.
		public bool isPlaying { get { return playedFrame >= 0 && (loop || playedFrame == Time.frameCount); } }

		public void Play()
		{
			playedFrame = Time.frameCount;
			Engine.Say("sound: " + name);
		}
	}

	public static class AudioListener
	{
		public static bool pause;
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in memory, Engine.Reset clears them, and SetInt also prints a prefs
		/// line; Unity's PlayerPrefs keep values on disk between runs.
		/// </summary>
		static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

		public static int GetInt(string key, int defaultValue)
		{
			int value;
			return ints.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			ints[key] = value;
			Engine.Say("prefs: " + key + " = " + value);
		}

		public static void DeleteAll() { ints.Clear(); }
	}

	public enum RuntimePlatform { Android }

	public static class Application
	{
		public static RuntimePlatform platform;
		public static string loadedLevelName { get; internal set; }
		public static bool isLoadingLevel { get { return Engine.levelToLoad != null; } }

		// The scene is loaded at the end of the frame.
		public static void LoadLevel(string name) { Engine.levelToLoad = name; }
		public static void OpenURL(string url) { Engine.Say("open: " + url); }
	}

	public struct Touch
	{
		public Vector2 position;
	}

	public static class Input
	{
		public static Touch[] touches { get { return Engine.Touches; } }
		public static int touchCount { get { return Engine.Touches.Length; } }
	}

	public static class Resources
	{
		// Images are PNG files in the Resources folder beside the program; the size is read from the header.
		public static Object Load(string path, Type systemTypeInstance)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
			// Only PNG files requested as Texture2D are served, and any other type or a missing
			// file gives null; Unity's Resources.Load loads any asset type.
			if (!systemTypeInstance.IsAssignableFrom(typeof(Texture2D)) || !File.Exists(file))
				return null;
			byte[] png = File.ReadAllBytes(file);
			return new Texture2D(png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19], png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23]) { name = path };
		}
	}

	public struct Drawing
	{
		public string Kind, What;
		public Rect Place;
		public float Angle;

		public override string ToString() { return Kind + " " + What + " " + Place + (Angle != 0 ? " turned " + Angle : ""); }
	}

	/// <summary>
	/// The host's way in: what plays the engine's part lays out scenes, steps frames, taps and touches here,
	/// and hears what the game does through Said.
	/// </summary>
	public static class Engine
	{
		public static Action<string> BuildScene = name => { };
		public static Action<string> Said = text => { };
		public static readonly List<Drawing> Drawn = new List<Drawing>();
		public static Touch[] Touches = new Touch[0];
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static string levelToLoad;
		static readonly List<Routine> routines = new List<Routine>();
		static Vector2? tap;

		internal class Routine
		{
			public MonoBehaviour Owner;
			public IEnumerator Body;
			public float ResumeAt;
			public int Frame;
		}

		public static IEnumerable<GameObject> Objects { get { return objects; } }

		public static void Reset()
		{
			objects.Clear();
			routines.Clear();
			Drawn.Clear();
			Touches = new Touch[0];
			levelToLoad = null;
			PlayerPrefs.DeleteAll();
			Time.timeScale = 1;
			Time.deltaTime = 0;
			Time.time = 0;
			AudioListener.pause = false;
		}

		/// <summary>
		/// Unloads the scene (objects kept by DontDestroyOnLoad stay), lays out the new one and wakes it.
		/// </summary>
		public static void Load(string name)
		{
			levelToLoad = null;
			objects.RemoveAll(o => !o.kept);
			routines.RemoveAll(r => !objects.Contains(r.Owner.gameObject));
			Application.loadedLevelName = name;
			Say("scene: " + name);
			BuildScene(name);
			foreach (var script in Scripts().Where(s => !s.awoken).ToList())
			{
				script.awoken = true;
				Send(script, "Awake");
			}
		}

		/// <summary>
		/// One frame: FixedUpdate, Update, the coroutines, OnGUI (which sees the tap, GUI space, y down),
		/// then the scene asked for, if any.
		/// </summary>
		public static void Step(float seconds, Vector2? tapAt = null)
		{
			Time.frameCount++;
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			SendAll("FixedUpdate");
			SendAll("Update");
			foreach (var routine in routines.ToList())
				if (routine.Frame < Time.frameCount && Time.time >= routine.ResumeAt && routines.Remove(routine))
					Resume(routine);
			Drawn.Clear();
			tap = tapAt;
			foreach (var script in Scripts().ToList())
			{
				GUI.angle = 0;
				Send(script, "OnGUI");
			}
			tap = null;
			if (levelToLoad != null)
				Load(levelToLoad);
		}

		public static void Send(GameObject target, string message, params object[] args)
		{
			foreach (var script in target.components.OfType<MonoBehaviour>())
				Send(script, message, args);
		}

		static void Send(MonoBehaviour script, string message, params object[] args)
		{
			var method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null)
				method.Invoke(script, args);
		}

		static void SendAll(string message)
		{
			foreach (var script in Scripts().ToList())
				Send(script, message);
		}

		static IEnumerable<MonoBehaviour> Scripts() { return objects.SelectMany(o => o.components.OfType<MonoBehaviour>()); }

		internal static void Resume(Routine routine)
		{
			if (!routine.Body.MoveNext())
				return;
			var wait = routine.Body.Current as WaitForSeconds;
			routine.ResumeAt = Time.time + (wait == null ? 0 : wait.seconds);
			routine.Frame = Time.frameCount;
			routines.Add(routine);
		}

		internal static bool Draw(string kind, Rect place, string what)
		{
			place.x += GUI.origin.x;
			place.y += GUI.origin.y;
			Drawn.Add(new Drawing { Kind = kind, What = what, Place = place, Angle = GUI.angle });
			return tap.HasValue && place.Contains(tap.Value);
		}

		internal static void Say(string text) { Said(text); }
	}
}
