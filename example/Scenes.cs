using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>Marks a method that builds the named scene, as the scene file would.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class SceneAttribute : Attribute
{
	public readonly string Name;

	public SceneAttribute(string name) { Name = name; }
}

/// <summary>
/// The scenes and prefabs, made in code from the game's own components the way the levels held
/// them. Art, sounds and clips are blank placeholders: an animation clip has only a length and,
/// where the scripts wait for one, the event that ends it.
/// </summary>
public static partial class Scenes
{
	public const string ShipLayer = "Ship", PlanetLayer = "OrbitTarget", GuiLayer = "GUI";
	public const string PauseLayer = "PauseScreen", LoadingLayer = "LoadingScreen", PopupLayer = "Popup";

	/// <summary>Registers every [Scene] builder of this class with the engine.</summary>
	public static void Register()
	{
		foreach (MethodInfo m in typeof(Scenes).GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
		{
			SceneAttribute scene = m.GetCustomAttribute<SceneAttribute>();
			if (scene != null) Engine.RegisterScene(scene.Name, (Action)Delegate.CreateDelegate(typeof(Action), m));
		}
		// The project's layer settings: ships and the passengers they carry pass through each other.
		Physics.IgnoreLayerCollision(Layer(ShipLayer), Layer(ShipLayer), true);
	}

	public static int Layer(string name) { return LayerMask.NameToLayer(name); }

	public static int Mask(params string[] layers)
	{
		int mask = 0;
		foreach (string layer in layers) mask |= 1 << Layer(layer);
		return mask;
	}

	// ---- building blocks -------------------------------------------------------------------

	public static GameObject Obj(string name, Transform parent, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		if (parent)
		{
			go.transform.parent = parent;
			go.layer = parent.gameObject.layer;
		}
		go.transform.localPosition = localPosition;
		return go;
	}

	public static GameObject Obj(string name) { return Obj(name, null, Vector3.zero); }

	public static T Prefab<T>(Func<T> make) { return Engine.Prefab(make); }

	public static GameObject Blank(string name) { return Prefab(() => Obj(name)); }

	public static SpriteText Text(string name, Transform parent, Vector3 localPosition, string text)
	{
		SpriteText sprite = Obj(name, parent, localPosition).AddComponent<SpriteText>();
		sprite.Text = text;
		return sprite;
	}

	public static MultiText Lines(string name, Transform parent, Vector3 localPosition)
	{
		GameObject go = Obj(name, parent, localPosition);
		MultiText multi = go.AddComponent<MultiText>();
		multi.textMeshes = new[] { go.AddComponent<TextMesh>() };
		return multi;
	}

	/// <summary>A blank clip; endEvent names the method its last frame calls.</summary>
	public static AnimationClip Clip(string name, float length, string endEvent)
	{
		AnimationClip clip = new AnimationClip { name = name, length = length };
		if (endEvent != null) clip.AddEvent(new AnimationEvent { functionName = endEvent, time = length });
		return clip;
	}

	/// <summary>A blank clip that scales the child at path from one size to another, as the
	/// popups' show and hide clips do.</summary>
	public static AnimationClip ScaleClip(string name, float length, string path, float from, float to, string endEvent)
	{
		AnimationClip clip = Clip(name, length, endEvent);
		foreach (string axis in new[] { "x", "y", "z" })
			clip.SetCurve(path, typeof(Transform), "localScale." + axis, AnimationCurve.Linear(0, from, length, to));
		return clip;
	}

	public static Animation Anim(GameObject go, params AnimationClip[] clips)
	{
		Animation animation = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
		foreach (AnimationClip clip in clips) animation.AddClip(clip, clip.name);
		return animation;
	}

	public static BoxCollider Box(GameObject go, Vector3 size)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		return box;
	}

	public static SphereCollider Sphere(GameObject go, float radius, bool trigger)
	{
		SphereCollider sphere = go.AddComponent<SphereCollider>();
		sphere.radius = radius;
		sphere.isTrigger = trigger;
		return sphere;
	}

	public static MeshRenderer Renderer(GameObject go)
	{
		MeshRenderer renderer = go.AddComponent<MeshRenderer>();
		renderer.material = new Material { name = go.name };
		return renderer;
	}

	public static void SetLayer(GameObject go, string layer)
	{
		go.layer = Layer(layer);
		foreach (Transform child in go.transform) SetLayer(child.gameObject, layer);
	}

	/// <summary>An orthographic camera looking along +Z from the origin, drawing one layer.</summary>
	public static Camera UICamera(GameObject go, string layer, float depth)
	{
		Camera cam = go.AddComponent<Camera>();
		cam.orthographicSize = 5;
		cam.depth = depth;
		cam.cullingMask = Mask(layer);
		return cam;
	}

	static readonly Dictionary<string, object> s_prefabs = new Dictionary<string, object>();

	/// <summary>Builds a prefab once per run; prefabs outlive scene loads.</summary>
	public static T Once<T>(string key, Func<T> make)
	{
		object made;
		if (!s_prefabs.TryGetValue(key, out made))
		{
			made = Prefab(make);
			s_prefabs[key] = made;
		}
		return (T)made;
	}

	// ---- the game's data ---------------------------------------------------------------------

	public static LevelData Level(string name, string scene, int starsToUnlock, float gold, float silver, params string[] hints)
	{
		return new LevelData { levelName = name, sceneName = scene, starsToUnlock = starsToUnlock, goldTime = gold, silverTime = silver, hintNames = hints };
	}

	/// <summary>One game mode with three chapters, the hints, ship models, hats and keys; every
	/// level scene but services1 is a level of it.</summary>
	public static GameData Data
	{
		get
		{
			return Once("data", () =>
			{
				GameObject go = Obj("GameData");
				GameData data = go.AddComponent<GameData>();
				GameModeData mode = Obj("Rescue", go.transform, Vector3.zero).AddComponent<GameModeData>();
				mode.gameModeName = "rescue";
				mode.displayName = "Rescue";
				mode.chapters = new[]
				{
					new ChapterData { chapterName = "Chapter 1", starsToUnlock = 0, levels = new[]
					{
						Level("First Flight", "level1", 0, 40, 80, "hint_tap", "hint_reverse"),
						Level("Second Flight", "level2", 3, 40, 80, "hint_tap"),
						Level("Third Flight", "level3", 6, 40, 80),
					} },
					new ChapterData { chapterName = "Chapter 2", starsToUnlock = 6, levels = new[]
					{
						Level("Gobble", "gobble1", 0, 30, 60),
						Level("Puzzle", "puzzle1", 0, 30, 60),
						Level("Time Trial", "timetrial1", 0, 30, 60),
						Level("Taxi", "taxi1", 0, 60, 120),
					} },
					new ChapterData { chapterName = "Chapter 3", starsToUnlock = 12, levels = new[]
					{
						Level("Worm Holes", "wormholes1", 0, 30, 60),
						Level("Hazards", "hazards1", 0, 30, 60),
						Level("Black Hole", "blackhole1", 0, 30, 60),
						Level("Bubbles", "bubbles1", 0, 30, 60),
						Level("Pickups", "pickups1", 0, 30, 60),
						Level("Spiders", "spiders1", 0, 30, 60),
						Level("Cutscene", "cutscene1", 0, 30, 60),
						Level("Tutorial", "tutorial1", 0, 30, 60),
						Level("Outro", "outro1", 0, 30, 60),
					} },
				};
				data.gameModes = new[] { mode };
				data.hints = new[]
				{
					new HintData { hintName = "hint_tap", line1 = "Tap a planet", line2 = "to fly to it" },
					new HintData { hintName = "hint_reverse", line1 = "Tap your planet", line2 = "to turn around" },
					new HintData { hintName = "hint_bunnies", line1 = "Fly through bunnies", line2 = "to pick them up" },
				};
				ShipModel rocket = Obj("Rocket", go.transform, Vector3.zero).AddComponent<ShipModel>();
				rocket.shipModelName = "rocket";
				ShipModel saucer = Obj("Saucer", go.transform, Vector3.zero).AddComponent<ShipModel>();
				saucer.shipModelName = "saucer";
				data.shipModels = new[] { rocket, saucer };
				data.hats = new[]
				{
					new HatData { hatName = "nohat", hideInGame = true, prefab = Blank("NoHat") },
					new HatData { hatName = "tophat", prefab = Blank("TopHat") },
				};
				// Found once every level of chapter 1 has a time.
				data.keys = new[] { new KeyData { keyName = "goldenKey", subKeys = new[] { "First Flight", "Second Flight", "Third Flight" }, popupPrefab = KeyPopupPrefab } };
				return data;
			});
		}
	}
}
