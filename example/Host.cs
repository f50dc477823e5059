// The start: plays the Unity engine's part on the stand-in in stubs/. It lays out each scene as the editor
// would, steps frames of 0.02 s and takes one command a line from standard input (see README.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Plays the engine's part for a console run. Start points the stub Engine at this class, Command
/// turns each input line into taps, touches, frames or trigger messages, and Build lays out each
/// scene that Engine.Load names.
/// </summary>
public static class Host
{
	public const float Frame = 0.02f;
	public static readonly List<string> Printed = new List<string>();
	/// <summary>
	/// Order matters in Level: the first two are left wheels, even indexes are front ones, and each
	/// tag with Collider turned into Wheel names its visible wheel.
	/// </summary>
	static readonly string[] WheelTags = { "ColliderLeftFront", "ColliderLeftRear", "ColliderRightFront", "ColliderRightRear" };

	public static void Main()
	{
		Start();
		string line;
		while ((line = Console.ReadLine()) != null)
			Command(line);
	}

	/// <summary>
	/// A new run, from the start menu.
	/// </summary>
	public static void Start()
	{
		Engine.Reset();
		Printed.Clear();
		Engine.Said = text => { Printed.Add(text); Console.WriteLine(text); };
		// Engine.Load calls Build after unloading the old scene and before waking the new scripts,
		// so what Build sets is in place when Awake runs.
		Engine.BuildScene = Build;
		Screen.width = 800;
		Screen.height = 480;
		Application.platform = RuntimePlatform.Android;
		Engine.Load("PreSelectLevel");
	}

	public static void Command(string line)
	{
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return;
		var numbers = new List<float>();
		float number;
		// Every later word that parses as a number counts, in invariant culture; other words are
		// skipped, so "touch 1 x 2" gives 1 and 2.
		foreach (string word in words.Skip(1))
			if (float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				numbers.Add(number);
		int needed = new Dictionary<string, int> { { "tap", 2 }, { "touch", 2 }, { "wait", 1 }, { "speed", 1 }, { "wheels", 2 } }.GetValueOrDefault(words[0]);
		// && binds tighter than ||, so the line is refused when there are too few numbers, or when
		// enter, exit or show has no name word.
		if (numbers.Count < needed || (words[0] == "enter" || words[0] == "exit" || words[0] == "show") && words.Length < 2)
		{
			Console.WriteLine("missing a number or a name: " + line);
			return;
		}
		switch (words[0])
		{
			case "tap":
				Engine.Step(Frame, new Vector2(numbers[0], numbers[1]));
				break;
			case "touch":
				// Numbers pair into touch positions and an odd last one is dropped; the touches
				// stay held through later frames until release or another touch command.
				Engine.Touches = Enumerable.Range(0, numbers.Count / 2).Select(i => new Touch { position = new Vector2(numbers[2 * i], numbers[2 * i + 1]) }).ToArray();
				Engine.Step(Frame);
				break;
			case "release":
				Engine.Touches = new Touch[0];
				Engine.Step(Frame);
				break;
			case "wait":
				// The frame count is the seconds over Frame, rounded, but at least one: "wait 1"
				// steps 50 frames and "wait 0" steps one.
				for (int frame = 0; frame < Math.Max(1, Math.Round(numbers[0] / Frame)); frame++)
					Engine.Step(Frame);
				break;
			case "enter":
			case "exit":
				// Takes the first object with that tag and the first with a TargetSlotScript.
				// Every script on the slot's object gets the message, with the wheel's collider as
				// argument, before the frame is stepped.
				var wheel = Engine.Objects.FirstOrDefault(o => o.tag == words[1]);
				var slot = Engine.Objects.FirstOrDefault(o => o.GetComponent(typeof(TargetSlotScript)) != null);
				if (wheel == null || slot == null)
				{
					Console.WriteLine("no wheel tagged " + words[1] + " and target slot in this scene");
					return;
				}
				Engine.Send(slot, words[0] == "enter" ? "OnTriggerEnter" : "OnTriggerExit", wheel.GetComponent(typeof(Collider)));
				Engine.Step(Frame);
				break;
			case "speed":
				GameObject.Find("Car0").rigidbody.velocity = new Vector3(0, 0, numbers[0]);
				break;
			case "wheels":
				foreach (var collider in Engine.Objects.Select(o => (WheelCollider)o.GetComponent(typeof(WheelCollider))).Where(c => c != null))
				{
					collider.rpm = numbers[0];
					collider.steerAngle = numbers[1];
				}
				break;
			case "show":
				Show(words[1]);
				break;
			case "drawn":
				foreach (var drawing in Engine.Drawn)
					Console.WriteLine(drawing);
				break;
			default:
				Console.WriteLine("unknown command: " + words[0]);
				break;
		}
	}

	// An object's place and its script's public values, as the Inspector shows them.
	static void Show(string name)
	{
		var target = GameObject.Find(name);
		if (target == null)
		{
			Console.WriteLine("no object named " + name);
			return;
		}
		Console.WriteLine(name + " at " + target.transform.position + " turned " + target.transform.rotation);
		// Only the first script on the object is shown, and only the fields its own class
		// declares; inherited public fields are not listed.
		var script = target.GetComponent(typeof(MonoBehaviour));
		if (script != null)
			foreach (var field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				Console.WriteLine("  " + field.Name + " = " + Value(field.GetValue(script)));
	}

	static string Value(object value)
	{
		if (value == null)
			return "None";
		if (value is UnityEngine.Object)
			return ((UnityEngine.Object)value).name;
		// Strings are enumerable but are printed whole. Other collections print item by item,
		// recursively, so a texture list shows as [Level0, Level1, ...].
		if (value is IEnumerable && !(value is string))
			return "[" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(Value)) + "]";
		return value.ToString();
	}

	static void Build(string scene)
	{
		int level;
		// The main menu's jukebox, made with the first scene and kept across loads.
		if (GameObject.Find("Jukebox") == null)
		{
			// JukeboxScript's Awake calls DontDestroyOnLoad, and Load removes only unkept objects
			// before calling Build. So the Find above succeeds on later loads, and one jukebox
			// lasts the whole run.
			var jukebox = Script<JukeboxScript>("Jukebox");
			jukebox.AudioSourceMenuBackgroundMusic.loop = true;
			jukebox.MaxBackgroundMusicVolume = 0.6f;
		}
		if (scene == "PreSelectLevel")
			Script<PreSelectLevelScript>(scene).ListOfMyAdImages = Blanks<Texture>("Ad", 3);
		else if (scene == "SelectLevel")
		{
			var select = Script<SelectLevelScript>(scene);
			select.ListOfLevelImages = Blanks<Texture>("Level", 17);
			select.ListOfRatingStarsTextures = Blanks<Texture>("Stars", 4);
		}
		else if (scene == "Results")
		{
			var results = Script<ResultsScript>(scene);
			results.ListOfNumberTextures = Blanks<Texture2D>("Number", 11);
			results.ListOfRankingStarsTextures = Blanks<Texture2D>("Stars", 4);
			results.ListOfResultTextures = Blanks<Texture2D>("Result", 2);
		}
		else if (int.TryParse(scene, out level) && level >= 0 && level <= 16)
			Level();
		else
			Console.WriteLine(scene + " is not in the files: the scene is empty");
	}

	static void Level()
	{
		// Objects are made in this order, and Engine calls scripts in object order, so each frame
		// the lap timer updates before the target slot and the touch input.
		Script<LapTimeManagerScript>("LapTimeManager");
		new GameObject("Car0").AddComponent<Rigidbody>();
		Script<TargetSlotScript>("TargetSlot");
		for (int i = 0; i < WheelTags.Length; i++)
		{
			var collider = new GameObject(WheelTags[i]) { tag = WheelTags[i] }.AddComponent<WheelCollider>();
			collider.transform.position = new Vector3(i < 2 ? -0.8f : 0.8f, 0.5f, i % 2 == 0 ? 1.3f : -1.3f);
			collider.radius = 0.35f;
			collider.suspensionDistance = 0.2f;
			Script<WheelAlignmentScript>(WheelTags[i].Replace("Collider", "Wheel")).CorrespondingCollider = collider;
		}
		// Positions in screen fractions, insets in 800-pixel units.
		GuiTexture("ButtonBrake", 0.72f, 100, 100);
		GuiTexture("ButtonGas", 0.86f, 100, 100);
		GuiTexture("GUITextureWheel", 0.03f, 200, 200);
		GuiTexture("GUITextureWheelHelper", 0.03f, 300, 300);
		Script<TouchInputScript>("TouchInput");
	}

	static void GuiTexture(string name, float x, float width, float height)
	{
		// On the 800 by 480 screen, ButtonBrake's hit area runs from x 576 to 676 and from y 4.8
		// to 104.8, with y up.
		var texture = new GameObject(name).AddComponent<GUITexture>();
		texture.transform.position = new Vector3(x, 0.01f, 0);
		texture.pixelInset = new Rect(0, 0, width, height);
	}

	// A script on an object of its own, its empty textures, styles, skin and sounds set as in the Inspector.
	static T Script<T>(string name) where T : MonoBehaviour, new()
	{
		var owner = new GameObject(name);
		var script = owner.AddComponent<T>();
		// Only public fields that are still null after AddComponent are filled. A style is named
		// after its field, and the stub's GUI.Button records that name, so tests find buttons by
		// field name.
		foreach (var field in typeof(T).GetFields().Where(f => f.GetValue(script) == null))
			if (field.FieldType == typeof(Texture) || field.FieldType == typeof(Texture2D))
				field.SetValue(script, Blank(field.Name));
			else if (field.FieldType == typeof(GUIStyle))
				field.SetValue(script, new GUIStyle { name = field.Name });
			else if (field.FieldType == typeof(GUISkin))
				field.SetValue(script, new GUISkin());
			else if (field.FieldType == typeof(AudioSource))
			{
				// Each sound is an extra AudioSource on the same object, named after its field, so
				// playing a field named X prints "sound: X".
				var sound = owner.AddComponent<AudioSource>();
				sound.name = field.Name;
				field.SetValue(script, sound);
			}
		return script;
	}

	static Texture2D Blank(string name) { return new Texture2D(128, 64) { name = name }; }

	static List<T> Blanks<T>(string name, int count) where T : Texture
	{
		// The cast through Texture lets a Texture2D become the generic T; Blanks("Stars", 4) gives
		// Stars0 to Stars3.
		return Enumerable.Range(0, count).Select(i => (T)(Texture)Blank(name + i)).ToList();
	}
}
