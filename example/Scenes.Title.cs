/*
 * Builds the title scene in code: a camera, the FrontEnd controller, a chapter-list screen with
 * one level screen per chapter of the "rescue" game mode, the level-selection UI and the menu
 * ship. The level button, lock and unlock-effect prefabs are each built once through Once and then
 * shared by every level screen. Obj copies a parent's layer onto each new child, so every menu
 * object is given MenuLayer before its children are created. Chapter and level counts are read
 * from Data, so adding levels there lengthens the rows built here.
 */
using UnityEngine;

/// <summary>The title scene: the chapter list of the game mode, a level screen per chapter, the
/// menu ship and the level-selection interface. The menu lies in the x/y plane in front of the
/// main camera, which looks along +Z.</summary>
public static partial class Scenes
{
	public const string MenuLayer = "FrontEnd";
	public const string ChapterListScreen = "Chapters";

	static FrontEndButton_SelectLevel LevelButtonPrefab
	{
		get
		{
			return Once("levelButton", () =>
			{
				GameObject go = Obj("LevelButton");
				// Set before Content and the stars are created, so they inherit MenuLayer through
				// Obj.
				go.layer = Layer(MenuLayer);
				Box(go, new Vector3(2, 2, 0.2f));
				FrontEndButton_SelectLevel button = go.AddComponent<FrontEndButton_SelectLevel>();
				button.contentTransform = Obj("Content", go.transform, Vector3.zero).transform;
				// Unlocking turns the whole unlocked art on, so the rating stars sit beside it.
				button.unlockedObject = Obj("Unlocked", button.contentTransform, Vector3.zero);
				button.ratingStars = new UIRatingStar[3];
				// The three stars sit at x = -0.5, 0 and 0.5, at y = -0.8 under the button's
				// content.
				for (int i = 0; i < 3; i++)
				{
					// Only an earned star shows a text; the empty and just-won art are blank.
					GameObject star = Obj("Star" + (i + 1), button.contentTransform, new Vector3(i * 0.5f - 0.5f, -0.8f, 0));
					button.ratingStars[i] = star.AddComponent<UIRatingStar>();
					button.ratingStars[i].notCollectedObject = Obj("Empty", star.transform, Vector3.zero);
					button.ratingStars[i].previouslyCollectedObject = Text("Earned", star.transform, Vector3.zero, "*").gameObject;
					button.ratingStars[i].currentlyCollectedObject = Obj("Won", star.transform, Vector3.zero);
				}
				return button;
			});
		}
	}

	static FrontEndLevelLock LevelLockPrefab
	{
		get
		{
			return Once("levelLock", () =>
			{
				SpriteText text = Text("Lock", null, Vector3.zero, "Locked");
				text.gameObject.layer = Layer(MenuLayer);
				return text.gameObject.AddComponent<FrontEndLevelLock>();
			});
		}
	}

	static GameObject LevelUnlockEffectPrefab
	{
		get
		{
			return Once("levelUnlockEffect", () =>
			{
				GameObject go = Text("LevelUnlockEffect", null, Vector3.zero, "Unlocked!").gameObject;
				// The effect object is destroyed by TimedDestroy after a duration of 2.
				go.AddComponent<TimedDestroy>().duration = 2;
				return go;
			});
		}
	}

	/// <summary>A chapter's button and its level screen; the level locations, named "Level C-L",
	/// lie in a row below the chapter buttons and show only while the screen does.</summary>
	static FrontEndScreen_LevelSelection LevelScreen(int chapter, int levelCount, Vector3 buttonPosition)
	{
		GameObject go = Obj("LevelScreen" + chapter, null, Vector3.zero);
		// This must come before the chapter button and the effects object are created, because
		// they copy this layer at creation.
		go.layer = Layer(MenuLayer);
		FrontEndScreen_LevelSelection screen = go.AddComponent<FrontEndScreen_LevelSelection>();

		GameObject chapterButton = Text("Chapter " + chapter, go.transform, buttonPosition, "Chapter " + chapter).gameObject;
		Box(chapterButton, new Vector3(3, 2, 0.2f));
		screen.chapterButton = chapterButton.AddComponent<FrontEndButton_SelectChapter>();
		// Pressing the chapter button goes back to the screen named ChapterListScreen, which is
		// the name the chapter list is given in Title.
		screen.chapterButton.nextScreenName = ChapterListScreen;

		screen.effects = Obj("Effects" + chapter, go.transform, new Vector3(0, -3, 0));
		screen.buttonLocations = new Transform[levelCount];
		for (int i = 0; i < levelCount; i++)
		{
			string label = chapter + "-" + (i + 1);
			// Locations are 2.5 apart starting at x = -7.5 under the effects object at y = -3, so
			// the third level of chapter 2 is labelled "2-3" and sits at x = -2.5.
			screen.buttonLocations[i] = Text("Level " + label, screen.effects.transform, new Vector3(i * 2.5f - 7.5f, 0, 0), label).transform;
		}
		screen.selectLevelButtonPrefab = LevelButtonPrefab;
		screen.levelLockPrefab = LevelLockPrefab;
		screen.levelUnlockEffectPrefab = LevelUnlockEffectPrefab;
		screen.glowEffectPrefab = Blank("LevelGlow");
		return screen;
	}

	static FrontEndLevelSelectionUI LevelSelectionUI()
	{
		GameObject go = Obj("LevelSelectionUI", null, new Vector3(0, 7, 0));
		FrontEndLevelSelectionUI ui = go.AddComponent<FrontEndLevelSelectionUI>();
		ui.chapterNameText = Text("ChapterName", go.transform, Vector3.zero, "");
		ui.starCount = Obj("StarCount", go.transform, new Vector3(0, -1, 0));
		ui.starCountText = Text("Stars", ui.starCount.transform, Vector3.zero, "");

		// A local y of -14 under the UI root at y = 7 puts the description at world y = -7.
		GameObject description = Obj("LevelDescription", go.transform, new Vector3(0, -14, 0));
		FrontEndLevelDescription levelDescription = description.AddComponent<FrontEndLevelDescription>();
		levelDescription.levelNumberText = Text("LevelNumber", description.transform, new Vector3(-6, 0, 0), "");
		levelDescription.levelNameText = Text("LevelName", description.transform, new Vector3(-3, 0, 0), "");
		levelDescription.bestTimeText = Text("BestTime", description.transform, new Vector3(1, 0, 0), "");
		levelDescription.goldTimeText = Text("GoldTime", description.transform, new Vector3(4, 0, 0), "");
		levelDescription.silverTimeText = Text("SilverTime", description.transform, new Vector3(7, 0, 0), "");
		ui.levelDescription = levelDescription;
		return ui;
	}

	static FrontEndShip MenuShip()
	{
		GameObject go = Obj("MenuShip", null, new Vector3(0, -9, 0));
		FrontEndShip ship = go.AddComponent<FrontEndShip>();
		// Anim with no clips only makes sure the ship has an Animation component.
		Anim(go);
		ship.buttons = new FrontEndButton[0];
		ship.thrustParticleEmitters = new[] { Obj("Thrust", go.transform, Vector3.zero).AddComponent<ParticleEmitter>() };
		ship.trail = Obj("Trail", go.transform, Vector3.zero).AddComponent<TrailRenderer>();
		ship.changeDirectionEffect = Obj("ChangeDirectionEffect", go.transform, Vector3.zero);
		ship.allowTransitionToLevels = true;
		return ship;
	}

	[Scene("title")]
	static void Title()
	{
		GameObject main = Obj("Main Camera", null, new Vector3(0, 0, -20));
		main.tag = "MainCamera";
		Camera camera = main.AddComponent<Camera>();
		camera.orthographicSize = 10;
		// The camera draws every layer except the GUI, pause, loading and popup layers.
		camera.cullingMask = ~Mask(GuiLayer, PauseLayer, LoadingLayer, PopupLayer);

		FrontEnd frontEnd = Obj("FrontEnd").AddComponent<FrontEnd>();
		frontEnd.gameData = Data;
		frontEnd.loadingScreenPrefab = LoadingScreenPrefab;
		frontEnd.SoundManagerPrefab = SoundManagerPrefab;
		// Only MenuLayer is in the button mask, which is the layer given to the level buttons,
		// locks and level screens above.
		frontEnd.buttonLayerMask = Mask(MenuLayer);

		GameObject list = Obj("ChapterList");
		FrontEndScreen_ChapterSelection chapters = list.AddComponent<FrontEndScreen_ChapterSelection>();
		chapters.screenName = ChapterListScreen;
		chapters.gameModeName = "rescue";
		ChapterData[] data = Data.GetGameMode("rescue").chapters;
		chapters.chapters = new FrontEndScreen_LevelSelection[data.Length];
		for (int i = 0; i < data.Length; i++)
			chapters.chapters[i] = LevelScreen(i + 1, data[i].levels.Length, new Vector3((i - 1) * 7, 3, 0));
		// This indexes chapter 0 directly, so the rescue mode must have at least one chapter. Its
		// x of -7.5 lines up with the first level location.
		chapters.chapters[0].tutorialLevelSignpost = Signpost("LevelSignpost", null, new Vector3(-7.5f, -5, 0), "Tap a level to play it", "levelSignpostShown");
		frontEnd.firstScreen = chapters;

		LevelSelectionUI();
		MenuShip();
	}
}
