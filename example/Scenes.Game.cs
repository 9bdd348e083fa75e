/*
 * Builds the shared interface and manager prefabs and assembles levels from them. Each prefab
 * property hands Once a key and a builder, and BaseLevel wires those properties into a new
 * GameManager next to the main camera, GUI camera, input manager and nav graph. RescueLevel runs
 * BaseLevel, then adds the rescue manager, bunnies, ship and goal worm hole, and returns the
 * LevelParts for the scene method to add planets and its own pieces. Planet records each planet in
 * LevelParts.planets by name, so later code can look planets up by name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>The prefabs every level shares, and the parts a level is built from.</summary>
public static partial class Scenes
{
	/// <summary>What a level builder made, for the scene's own pieces to hook onto.</summary>
	public class LevelParts
	{
		public GameManager gameManager;
		public Camera mainCamera;
		public Camera guiCamera;
		public Ship ship;
		/// <summary>
		/// Planet fills this by assignment through the indexer, so a second planet with the same
		/// name replaces the first in the dictionary while both objects stay in the scene.
		/// </summary>
		public readonly Dictionary<string, OrbitTarget> planets = new Dictionary<string, OrbitTarget>();
	}

	// ---- managers ------------------------------------------------------------------------------

	public static SoundManager SoundManagerPrefab
	{
		get
		{
			return Once("sound", () =>
			{
				GameObject go = Obj("SoundManager");
				SoundManager sound = go.AddComponent<SoundManager>();
				// The sting source is an AudioSource on the manager's own object, not on a child.
				sound.stingSource = go.AddComponent<AudioSource>();
				return sound;
			});
		}
	}

	public static SocialManager SocialManagerPrefab
	{
		get
		{
			return Once("social", () =>
			{
				GameObject go = Obj("SocialManager");
				SocialManager social = go.AddComponent<SocialManager>();
				social.bindings = go.AddComponent<SocialBindings>();
				// Each entry pairs a display name with an id string; the two leaderboards here are
				// the only ones the bindings hold.
				social.bindings.leaderboardNameIds = new[]
				{
					new SocialBindings.LeaderboardNameId { name = "First Flight", id = "lb.first_flight" },
					new SocialBindings.LeaderboardNameId { name = "Services", id = "lb.services" },
				};
				// Set to an empty array rather than left null, before the four Achievement calls
				// run against the same social manager.
				social.bindings.achievementNameIds = new SocialBindings.AchievementNameId[0];
				Achievement<Achievement_Reverse>(social, "Turnabout", "ach.turnabout", 3);
				Achievement<Achievement_FeedCount>(social, "Gobbler", "ach.gobbler", 3);
				Achievement<Achievement_Hats>(social, "Hat Trick", "ach.hat_trick", 1);
				Achievement<Achievement_AvoidDamage>(social, "Shockproof", "ach.shockproof", 1);
				social.achievementPopupPrefab = AchievementPopupPrefab;
				return social;
			});
		}
	}

	public static AdMobManager AdManagerPrefab
	{
		get { return Once("ads", () => Obj("AdMobManager").AddComponent<AdMobManager>()); }
	}

	// ---- interface prefabs ---------------------------------------------------------------------

	public static UITimerText TimerTextPrefab
	{
		get
		{
			return Once("timer", () =>
			{
				GameObject go = Obj("TimerText");
				// The main camera's culling mask leaves out GuiLayer, so the timer is drawn only
				// by a camera that includes that layer, such as the GUI camera.
				go.layer = Layer(GuiLayer);
				UITimerText timer = go.AddComponent<UITimerText>();
				timer.textMesh = Text("Timer", go.transform, Vector3.zero, "");
				timer.showAnim = Clip("TimerShow", 0.25f, null);
				timer.hideAnim = Clip("TimerHide", 0.25f, "Deactivate");
				Anim(go, timer.showAnim, timer.hideAnim);
				return timer;
			});
		}
	}

	public static UICenterText CenterTextPrefab
	{
		get
		{
			return Once("center", () =>
			{
				GameObject go = Obj("CenterText");
				// PauseLayer is also left out of the main camera's mask, so centre messages appear
				// only through a camera that draws that layer.
				go.layer = Layer(PauseLayer);
				UICenterText center = go.AddComponent<UICenterText>();
				center.text = Text("Message", go.transform, new Vector3(0, 2, 5), "");
				return center;
			});
		}
	}

	static UIRatingStar Star(Transform parent, int index)
	{
		// With index 1, 2 and 3 the x position is -1, 0 and 1, which centres the three stars on
		// the rating.
		GameObject go = Obj("Star" + index, parent, new Vector3(index - 2, 2, 5));
		UIRatingStar star = go.AddComponent<UIRatingStar>();
		// The three state texts ("-", "+", "*") sit on the same spot, so the star's state can be
		// read from which of them is active; Host.Shown skips inactive objects.
		star.notCollectedObject = Text("Star" + index + "Empty", go.transform, Vector3.zero, "-").gameObject;
		star.previouslyCollectedObject = Text("Star" + index + "Before", go.transform, Vector3.zero, "+").gameObject;
		star.currentlyCollectedObject = Text("Star" + index + "Won", go.transform, Vector3.zero, "*").gameObject;
		return star;
	}

	public static UILevelRating LevelRatingPrefab
	{
		get
		{
			return Once("rating", () =>
			{
				GameObject go = Obj("LevelRating");
				go.layer = Layer(PauseLayer);
				UILevelRating rating = go.AddComponent<UILevelRating>();
				rating.levelTimeText = Lines("LevelTime", go.transform, new Vector3(0, 3, 5));
				rating.ratingStars = new[] { Star(go.transform, 1), Star(go.transform, 2), Star(go.transform, 3) };
				// One clip per star count, in the same order as ratingStars.
				rating.ratingSounds = new[] { new AudioClip { name = "OneStar" }, new AudioClip { name = "TwoStars" }, new AudioClip { name = "ThreeStars" } };
				GameObject leaderboard = Text("LeaderboardButton", go.transform, new Vector3(4, 3, 5), "Leaderboard").gameObject;
				Box(leaderboard, new Vector3(2, 1, 0.2f));
				rating.leaderboardButton = leaderboard;
				return rating;
			});
		}
	}

	static GameObject Button(string name, Transform parent, Vector3 position, string label)
	{
		GameObject go = Text(name, parent, position, label).gameObject;
		// A button is a text with a 1.5 by 1 by 0.2 box on the same object, the same text-plus-box
		// shape used for the leaderboard and load-level buttons.
		Box(go, new Vector3(1.5f, 1, 0.2f));
		return go;
	}

	static UIPauseScreenToggleButton Toggle(string name, Transform parent, Vector3 position, string label)
	{
		GameObject go = Button(name, parent, position, label);
		UIPauseScreenToggleButton toggle = go.AddComponent<UIPauseScreenToggleButton>();
		// The click object gets a renderer and a click effect, and the "(off)" text is a second
		// child; both are named after the button, so a second toggle needs a different name.
		toggle.clickObject = Obj(name + "Click", go.transform, Vector3.zero);
		Renderer(toggle.clickObject);
		toggle.clickObject.AddComponent<UIPauseScreenClickEffect>();
		toggle.toggleObject = Text(name + "Off", go.transform, Vector3.zero, "(off)").gameObject;
		return toggle;
	}

	public static UISignpostPopup Signpost(string name, Transform parent, Vector3 position, string text, string key)
	{
		GameObject go = Obj(name, parent, position);
		UISignpostPopup signpost = go.AddComponent<UISignpostPopup>();
		signpost.content = Obj(name + "Content", go.transform, Vector3.zero).transform;
		signpost.text = Text(name + "Text", signpost.content, Vector3.zero, text);
		// Both clips are given name + "Content", the name of the child created above; the show
		// clip scales it from 0 to 1 and the hide clip from 1 to 0, so renaming the content child
		// means changing these strings too.
		signpost.showAnimation = ScaleClip(name + "Show", 0.5f, name + "Content", 0, 1, null);
		signpost.hideAnimation = ScaleClip(name + "Hide", 0.5f, name + "Content", 1, 0, "OnFinishedHide");
		signpost.key = key;
		Anim(go, signpost.showAnimation, signpost.hideAnimation);
		return signpost;
	}

	public static UIPauseScreen PauseScreenPrefab
	{
		get
		{
			return Once("pause", () =>
			{
				GameObject go = Obj("PauseScreen");
				go.layer = Layer(PauseLayer);
				UICamera(go, PauseLayer, 10);
				UIPauseScreen pause = go.AddComponent<UIPauseScreen>();
				Transform t = go.transform;
				pause.pausedText = Text("PausedText", t, new Vector3(0, 3, 5), "Paused").gameObject;
				pause.resumeButton = Button("ResumeButton", t, new Vector3(0, 1, 5), "Resume");
				pause.menuButton = Button("MenuButton", t, new Vector3(-4, -1, 5), "Menu");
				pause.restartButton = Button("RestartButton", t, new Vector3(-2, -1, 5), "Restart");
				pause.nextButton = Button("NextButton", t, new Vector3(2, -1, 5), "Next");
				pause.chapterButton = Button("ChapterButton", t, new Vector3(4, -1, 5), "Chapter");
				pause.musicButton = Toggle("MusicButton", t, new Vector3(-2, -3, 5), "Music");
				pause.sfxButton = Toggle("SFXButton", t, new Vector3(2, -3, 5), "SFX");
				// Both signposts are given an empty key.
				pause.skipLevelSignpost = Signpost("SkipSignpost", t, new Vector3(3, 1, 5), "Skip this level?", "");
				pause.dragScreenSignpost = Signpost("DragSignpost", t, new Vector3(0, -4, 5), "Drag to look around", "");
				pause.showAnimation = Clip("PauseShow", 0.5f, null);
				pause.showDelayedButtonsAnimation = Clip("PauseShowDelayed", 0.5f, null);
				pause.showNoButtonsAnimation = Clip("PauseShowNoButtons", 0.5f, null);
				pause.revealButtonsAnimation = Clip("PauseRevealButtons", 0.5f, null);
				pause.minimiseAnimation = Clip("PauseMinimise", 0.5f, null);
				Anim(go, pause.showAnimation, pause.showDelayedButtonsAnimation, pause.showNoButtonsAnimation, pause.revealButtonsAnimation, pause.minimiseAnimation);
				// The pause screen's input mask covers only PauseLayer, the layer its own object
				// and camera are set to.
				pause.inputLayerMask = Mask(PauseLayer);
				return pause;
			});
		}
	}

	/// <summary>A popup on its own camera; prefix names its lines (prefix + "Line1").</summary>
	public static UIPopup Popup(string name, string prefix, string line1, string line2)
	{
		GameObject go = Obj(name);
		go.layer = Layer(PopupLayer);
		UICamera(go, PopupLayer, 30);
		UIPopup popup = go.AddComponent<UIPopup>();
		// The content child sits 5 units in front of the popup's camera object, and both lines are
		// placed relative to it, line1 one unit above line2.
		popup.content = Obj(prefix + "Content", go.transform, new Vector3(0, 0, 5)).transform;
		popup.line1 = Text(prefix + "Line1", popup.content, new Vector3(0, 1, 0), line1);
		popup.line2 = Text(prefix + "Line2", popup.content, Vector3.zero, line2);
		popup.closeSound = Obj(prefix + "CloseSound", go.transform, Vector3.zero).AddComponent<SoundEffect>();
		popup.closeSound.playOnAwake = false;
		// As in Signpost, the scale clips are given prefix + "Content", so the prefix must match
		// the content child's name built from it.
		popup.showAnimation = ScaleClip(prefix + "Show", 0.5f, prefix + "Content", 0, 1, null);
		popup.hideAnimation = ScaleClip(prefix + "Hide", 0.5f, prefix + "Content", 1, 0, "OnFinishedHide");
		Anim(go, popup.showAnimation, popup.hideAnimation);
		return popup;
	}

	public static UIPopup UnlockPopupPrefab
	{
		get { return Once("unlockPopup", () => Popup("UnlockPopup", "Popup", "", "")); }
	}

	public static UIGlowingPaw GlowingPaw(Transform parent, Vector3 position)
	{
		GameObject go = Obj("GlowingPaw", parent, position);
		Renderer(go);
		return go.AddComponent<UIGlowingPaw>();
	}

	public static LoadingScreen LoadingScreenPrefab
	{
		get
		{
			return Once("loading", () =>
			{
				GameObject go = Obj("LoadingScreen");
				go.layer = Layer(LoadingLayer);
				UICamera(go, LoadingLayer, 20);
				LoadingScreen loading = go.AddComponent<LoadingScreen>();
				Transform t = go.transform;
				loading.gameData = Data;
				loading.background = Renderer(Obj("Background", t, new Vector3(0, 0, 9)));
				// Tints the background opaque black (alpha 1).
				loading.background.material.SetColor("_TintColor", new Color(0, 0, 0, 1));
				loading.hintImage = Renderer(Obj("HintImage", t, new Vector3(0, 1, 5)));
				loading.hintLine1 = Lines("HintLine1", t, new Vector3(0, -1, 5));
				loading.hintLine2 = Lines("HintLine2", t, new Vector3(0, -2, 5));
				// The loading text and the continue text share position (0, -4, 5).
				loading.loadingText = Text("LoadingText", t, new Vector3(0, -4, 5), "Loading...").gameObject;
				loading.continueText = Text("ContinueText", t, new Vector3(0, -4, 5), "Tap to continue").gameObject;
				loading.glowingPaw = GlowingPaw(t, new Vector3(4, -4, 5));
				return loading;
			});
		}
	}

	// ---- the level -----------------------------------------------------------------------------

	public static OrbitTarget Planet(LevelParts level, string name, Vector3 position, float distance)
	{
		GameObject go = Obj(name, null, position);
		go.layer = Layer(PlanetLayer);
		// The sphere's radius equals the orbit distance, so the trigger spans the whole orbit; for
		// distance 4 it reaches 4 units out, where OnOrbit places objects.
		OrbitTarget planet = go.AddComponent<OrbitTarget>();
		planet.distance = distance;
		Sphere(go, distance, true);
		// Registered by name for lookups such as level.planets["Home"] in the worm-hole level.
		level.planets[name] = planet;
		return planet;
	}

	/// <summary>The player's ship, facing +Z; it flies to the nearest planet when the level begins.</summary>
	public static Ship PlayerShip(Vector3 position)
	{
		GameObject go = Obj("Ship", null, position);
		go.layer = Layer(ShipLayer);
		// Tagged "Ship" and given ShipLayer, which the main camera's mask does not exclude.
		go.tag = "Ship";
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.mass = 1;
		Sphere(go, 0.5f, false);
		Ship ship = go.AddComponent<Ship>();
		ship.isPlayer = true;
		ship.modelTransform = Obj("ShipBody", go.transform, Vector3.zero).transform;
		// The hat node sits 0.5 units above the model, and the ship-model node at its origin; both
		// are children of modelTransform, so they follow the model rather than the root.
		ship.hatAttachmentNode = Obj("HatNode", ship.modelTransform, new Vector3(0, 0.5f, 0)).transform;
		ship.shipModelAttachmentNode = Obj("ShipModelNode", ship.modelTransform, Vector3.zero).transform;
		ship.targetIndicator = TargetIndicatorPrefab;
		ship.orbitRing = Blank("OrbitRing");
		ship.invulnerableEffect = Once("invulnerable", () =>
		{
			GameObject fx = Obj("InvulnerableEffect");
			Anim(fx, Clip("FXShipInvulnerability_Show", 0.5f, null), Clip("FXShipInvulnerability_Warning", 0.5f, null));
			return fx;
		});
		ship.bulletTimeEffect = Blank("BulletTimeEffect");
		ship.trail = Obj("Trail", go.transform, Vector3.zero).AddComponent<Trail>();
		Obj("BoostTrail", ship.modelTransform, Vector3.zero).AddComponent<BoostTrail>();
		// Two boost levels with angleMax 30 and then 180; the first gives the larger speed boost
		// (5 against 2).
		ship.thrustBoostLevels = new[]
		{
			new Ship.ThrustBoostLevel { angleMax = 30, speedBoost = 5, spiderWebSpeedMin = -1000, spiderWebSpeedBoost = 5 },
			new Ship.ThrustBoostLevel { angleMax = 180, speedBoost = 2, spiderWebSpeedMin = -1000, spiderWebSpeedBoost = 3 },
		};
		return ship;
	}

	public static UITargetIndicator TargetIndicatorPrefab
	{
		get
		{
			return Once("target", () =>
			{
				GameObject go = Obj("TargetIndicator");
				UITargetIndicator indicator = go.AddComponent<UITargetIndicator>();
				indicator.rotationIndicator = Obj("Arrow", go.transform, Vector3.zero).transform;
				indicator.showAnim = Clip("TargetShow", 0.25f, null);
				indicator.hideAnim = Clip("TargetHide", 0.25f, null);
				Anim(go, indicator.showAnim, indicator.hideAnim);
				return indicator;
			});
		}
	}

	/// <summary>The cameras and managers every level has; the main camera looks straight down on
	/// the play plane from above shipPosition. The ship comes after the level's own manager
	/// (PlayerShip), since the ship's Start reads it, as the project's script order had it.</summary>
	public static LevelParts BaseLevel(Vector3 shipPosition)
	{
		LevelParts level = new LevelParts();

		// The camera stands 50 units above the ship's x and z and is pitched 90 degrees to look
		// straight down; with orthographic size 25 it shows a view 50 units tall. For RescueLevel
		// the ship is at (0, 0, -12), so the camera starts at (0, 50, -12).
		GameObject main = Obj("Main Camera", null, new Vector3(shipPosition.x, 50, shipPosition.z));
		main.tag = "MainCamera";
		main.transform.rotation = Quaternion.Euler(90, 0, 0);
		level.mainCamera = main.AddComponent<Camera>();
		level.mainCamera.orthographicSize = 25;
		// Leaves out all four interface layers, so interface objects are drawn only by their own
		// cameras and not over the play field a second time.
		level.mainCamera.cullingMask = ~Mask(GuiLayer, PauseLayer, LoadingLayer, PopupLayer);
		main.AddComponent<CameraViewport>();
		ShipFollowCamera follow = main.AddComponent<ShipFollowCamera>();
		// The pivot is a separate root object, not a child of the camera.
		follow.pivot = Obj("CameraPivot").transform;

		GameObject gui = Obj("GUI Camera");
		gui.layer = Layer(GuiLayer);
		level.guiCamera = UICamera(gui, GuiLayer, 1);

		GameObject managers = Obj("GameManager");
		GameManager gm = managers.AddComponent<GameManager>();
		// Each prefab property here is read while the level is built, so every level's manager
		// gets whatever Once returns for that key.
		gm.data = Data;
		gm.SoundManagerPrefab = SoundManagerPrefab;
		gm.socialManagerPrefab = SocialManagerPrefab;
		gm.adManagerPrefab = AdManagerPrefab;
		gm.guiCamera = level.guiCamera;
		gm.timerTextPrefab = TimerTextPrefab;
		gm.centerTextPrefab = CenterTextPrefab;
		gm.levelRatingPrefab = LevelRatingPrefab;
		gm.pauseScreenPrefab = PauseScreenPrefab;
		gm.loadingScreenPrefab = LoadingScreenPrefab;
		gm.unlockPopupPrefab = UnlockPopupPrefab;
		gm.bulletTimeStartSound = new AudioClip { name = "BulletTimeStart" };
		gm.bulletTimeEndSound = new AudioClip { name = "BulletTimeEnd" };
		managers.AddComponent<AudioSource>();
		level.gameManager = gm;

		GameInputManager input = Obj("GameInputManager").AddComponent<GameInputManager>();
		// Selects planets through PlanetLayer, the layer Planet puts every planet on.
		input.orbitTargetLayerMask = Mask(PlanetLayer);
		input.selectOrbitTargetEffect = Blank("SelectOrbitTargetEffect");

		Obj("AINavGraph").AddComponent<AINavGraph>();
		return level;
	}

	/// <summary>The bunny counter in the top left of the interface.</summary>
	public static UICounter Counter(LevelParts level)
	{
		// The counter is a child of the GUI camera at its origin, with the count and its shadow
		// text on the same spot.
		GameObject go = Obj("BunnyCounter", level.guiCamera.transform, Vector3.zero);
		UICounter counter = go.AddComponent<UICounter>();
		counter.textMesh = Text("BunnyCount", go.transform, Vector3.zero, "");
		counter.textShadowMesh = Text("BunnyCountShadow", go.transform, Vector3.zero, "");
		return counter;
	}

	public static ShipPassenger ShipPassengerPrefab
	{
		get
		{
			return Once("shipPassenger", () =>
			{
				GameObject go = Obj("CarriedBunny");
				go.AddComponent<Rigidbody>();
				Sphere(go, 0.3f, false);
				return go.AddComponent<ShipPassenger>();
			});
		}
	}

	/// <summary>A bunny waiting in space, picked up by flying through it.</summary>
	public static Passenger Bunny(string name, Vector3 position)
	{
		GameObject go = Obj(name, null, position);
		Sphere(go, 0.75f, true);
		Passenger bunny = go.AddComponent<Passenger>();
		// Every bunny shares ShipPassengerPrefab; a scene can reassign shipPassenger afterwards,
		// as the bubble level does.
		bunny.shipPassenger = ShipPassengerPrefab;
		return bunny;
	}

	/// <summary>A rescue level: bunnies to pick up, then the goal worm hole to fly into.</summary>
	public static LevelParts RescueLevel(Vector3 goalPosition, params Vector3[] bunnies)
	{
		// The same point is given to BaseLevel for the camera and to PlayerShip below, so the two
		// positions must be changed together.
		LevelParts level = BaseLevel(new Vector3(0, 0, -12));
		GameObject managerObject = Obj("RescueManager");
		RescueManager rescue = managerObject.AddComponent<RescueManager>();
		rescue.counter = Counter(level);
		rescue.levelCompleteSounds = LevelCompleteSounds;
		// Bunnies are named from 1 in argument order; Level1's two positions give Bunny1 at (4, 0,
		// 0) and Bunny2 at (19, 0, 10).
		for (int i = 0; i < bunnies.Length; i++) Bunny("Bunny" + (i + 1), bunnies[i]);
		// The ship is created after the rescue manager and bunnies, which keeps it after the
		// level's own manager, as BaseLevel's summary requires.
		level.ship = PlayerShip(new Vector3(0, 0, -12));

		// The goal is registered as the planet "Goal" with orbit distance 3 and marked invisible.
		OrbitTarget goalPlanet = Planet(level, "Goal", goalPosition, 3);
		goalPlanet.invisible = true;
		GameObject hole = Obj("GoalWormHole", goalPlanet.transform, Vector3.zero);
		// Puts the hole on layer 0, not on PlanetLayer like the goal planet it is parented to.
		hole.layer = 0;
		// The hole's trigger radius of 3.5 is larger than the goal planet's orbit distance of 3,
		// so it covers that orbit.
		Sphere(hole, 3.5f, true);
		// The goal component sits on its own root object at the goal position, while the worm hole
		// is a child of the goal planet.
		WormHoleGoal goal = Obj("WormHoleGoal", null, goalPosition).AddComponent<WormHoleGoal>();
		goal.orbitTarget = goalPlanet;
		goal.wormHole = hole.AddComponent<WormHole>();
		goal.wormHole.orbitTarget = goalPlanet;
		return level;
	}

	[Scene("level1")]
	static void Level1()
	{
		LevelParts level = RescueLevel(new Vector3(0, 0, 22), new Vector3(4, 0, 0), new Vector3(19, 0, 10));
		OrbitTarget planet1 = Planet(level, "Planet1", Vector3.zero, 4);
		OrbitTarget planet2 = Planet(level, "Planet2", new Vector3(15, 0, 10), 4);
		// Planet3 carries a Booster with speed 5.
		Planet(level, "Planet3", new Vector3(-15, 0, 15), 4).gameObject.AddComponent<Booster>().speed = 5;
		// While the ship orbits Planet1 the camera frames it with Planet2.
		CameraVolume volume = Obj("CameraVolume", null, new Vector3(7.5f, 0, 5)).AddComponent<CameraVolume>();
		// The volume belongs to Planet1, and its linked list includes Planet1 itself as well as
		// Planet2.
		volume.ownerOrbitTarget = planet1;
		volume.linkedOrbitTargets = new[] { planet1, planet2 };
	}
}
