using UnityEngine;

/// <summary>The scenes around the levels: the first loader, the debug level menu with its
/// load-level button, a second level to move on to, and a level with an intro cutscene.</summary>
public static partial class Scenes
{
	/// <summary>The popup a key shows when it is found; its lines are set in the prefab.</summary>
	public static GameObject KeyPopupPrefab
	{
		get
		{
			return Once("keyPopup", () => Popup("KeyPopup", "Key", "Golden Key", "Found!").gameObject);
		}
	}

	/// <summary>The app's first scene: loading text and a ship that creeps along while the scene
	/// it names (or the "sceneToLoad" setting) loads; the telemetry manager starts here.</summary>
	[Scene("loader")]
	static void LoaderScene()
	{
		GameObject cam = Obj("Loader Camera");
		cam.layer = Layer(GuiLayer);
		UICamera(cam, GuiLayer, 0);
		Transform t = cam.transform;
		GameObject go = Obj("Loader", t, Vector3.zero);
		Loader loader = go.AddComponent<Loader>();
		loader.gameData = Data;
		loader.sceneName = "title";
		loader.loadingText = Text("LoaderText", t, new Vector3(0, -3, 5), "Loading...").gameObject;
		loader.hintBubble = Obj("LoaderHint", t, new Vector3(0, 1, 5));
		loader.hintImage = Renderer(Obj("LoaderHintImage", loader.hintBubble.transform, Vector3.zero));
		loader.hintLine1 = Lines("LoaderHintLine1", loader.hintBubble.transform, new Vector3(0, -1, 0));
		loader.hintLine2 = Lines("LoaderHintLine2", loader.hintBubble.transform, new Vector3(0, -2, 0));
		loader.okText = Text("LoaderOk", t, new Vector3(0, -4, 5), "OK").gameObject;
		loader.hintBubble.SetActiveRecursively(false);
		loader.okText.active = false;
		loader.hintHideAnimation = Clip("LoaderHintHide", 0.5f, null);
		Anim(go, loader.hintHideAnimation);
		loader.ship = Obj("ProgressShip", t, new Vector3(-6, -2, 5));
		loader.shipEnd = Obj("ProgressShipEnd", t, new Vector3(6, -2, 5)).transform;
		Obj("TelemetryManager").AddComponent<TelemetryManager>();
	}

	/// <summary>The debug menu: a GUI button per level, and a load-level button on the GUI camera.</summary>
	[Scene("menu")]
	static void MenuScene()
	{
		Obj("Menu").AddComponent<UIMenu>().levels = new[] { "level1", "level2", "cutscene1", "loader" };
		GameObject cam = Obj("Menu Camera");
		cam.layer = Layer(GuiLayer);
		UICamera(cam, GuiLayer, 0);
		GameObject button = Text("LoadLevelButton", cam.transform, new Vector3(3, -3, 5), "Play the cutscene").gameObject;
		Box(button, new Vector3(3, 1, 0.2f));
		button.AddComponent<UILoadLevelButton>().level = "cutscene1";
	}

	/// <summary>A short rescue level: one bunny on the first planet's orbit.</summary>
	static void ShortLevel()
	{
		LevelParts level = RescueLevel(new Vector3(0, 0, 18), new Vector3(4, 0, 0));
		Planet(level, "Planet1", Vector3.zero, 4);
		Planet(level, "Planet2", new Vector3(12, 0, 10), 4);
	}

	[Scene("level2")]
	static void Level2() { ShortLevel(); }

	/// <summary>The last level of chapter 1, so its end offers the chapter list.</summary>
	[Scene("level3")]
	static void Level3() { ShortLevel(); }

	public static UIHintBubble HintBubblePrefab
	{
		get
		{
			return Once("hintBubble", () =>
			{
				GameObject go = Obj("HintBubble");
				UIHintBubble bubble = go.AddComponent<UIHintBubble>();
				bubble.hintTitle = Lines("HintTitle", go.transform, Vector3.zero);
				bubble.hintMeshRenderer = Renderer(Obj("HintPicture", go.transform, Vector3.zero));
				go.AddComponent<AudioSource>();
				bubble.showSound = new AudioClip { name = "HintShow" };
				bubble.hideSound = new AudioClip { name = "HintHide" };
				Anim(go, ScaleClip("UIHintBubble_Hide", 0.5f, "", 1, 0, null));
				return bubble;
			});
		}
	}

	static HintPopup Hint(string title, Vector3 position)
	{
		HintPopup hint = Obj("HintPopup", null, position).AddComponent<HintPopup>();
		hint.hintTitle = title;
		hint.hintBubble = HintBubblePrefab;
		return hint;
	}

	/// <summary>A rescue level whose cutscene camera starts over the goal and glides to the ship;
	/// hint bubbles mark the goal and the bunny while it plays.</summary>
	[Scene("cutscene1")]
	static void Cutscene1()
	{
		LevelParts level = RescueLevel(new Vector3(0, 0, 22), new Vector3(4, 0, 0));
		Planet(level, "Planet1", Vector3.zero, 4);
		Planet(level, "Planet2", new Vector3(15, 0, 10), 4);
		Obj("GameSettings").AddComponent<GameSettings>();
		GameObject go = Obj("CutsceneCamera", null, new Vector3(0, 50, 22));
		go.transform.rotation = Quaternion.Euler(90, 0, 0);
		Camera cam = go.AddComponent<Camera>();
		cam.orthographicSize = 25;
		cam.cullingMask = level.mainCamera.cullingMask;
		go.AddComponent<CutsceneCamera>();
		Hint("Fly into the worm hole", new Vector3(0, 0, 22));
		Hint("Pick up the bunny", new Vector3(4, 0, 0));
	}
}
