using System.Collections.Generic;
using UnityEngine;

/// <summary>The services: achievements and leaderboards, telemetry, ads and the purchase popup,
/// and sound. "services1" is a gobble level holding every event the achievements count, a music
/// track and sound effects; "telemetry" is a loader holding the telemetry manager; "purchase"
/// shows the purchase popup over an ad.</summary>
public static partial class Scenes
{
	/// <summary>An achievement under the social manager, with its game-center id.</summary>
	static void Achievement<T>(SocialManager social, string name, string id, int goal) where T : Achievement_Count
	{
		T achievement = Obj(name, social.transform, Vector3.zero).AddComponent<T>();
		achievement.achievementName = name;
		achievement.goal = goal;
		List<SocialBindings.AchievementNameId> ids = new List<SocialBindings.AchievementNameId>(social.bindings.achievementNameIds);
		ids.Add(new SocialBindings.AchievementNameId { name = name, id = id });
		social.bindings.achievementNameIds = ids.ToArray();
	}

	static AudioSource SoundSource(GameObject go, string clip, bool loop)
	{
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = new AudioClip { name = clip, length = loop ? 60 : 2 };
		source.loop = loop;
		return source;
	}

	/// <summary>The popup an earned achievement shows; its fanfare is a preloaded source that the
	/// show clip starts.</summary>
	public static UIAchievementPopup AchievementPopupPrefab
	{
		get
		{
			return Once("achievementPopup", () =>
			{
				GameObject go = Obj("AchievementPopup");
				go.layer = Layer(PopupLayer);
				UICamera(go, PopupLayer, 40);
				UIAchievementPopup popup = go.AddComponent<UIAchievementPopup>();
				popup.content = Obj("AchievementContent", go.transform, new Vector3(0, 3, 5)).transform;
				popup.text = Text("AchievementText", popup.content, Vector3.zero, "");
				GameObject close = Obj("AchievementCloseSound", go.transform, Vector3.zero);
				SoundSource(close, "PopupClose", false);
				popup.closeSound = close.AddComponent<SoundEffect>();
				popup.closeSound.playOnAwake = false;
				SoundSource(go, "AchievementFanfare", false);
				go.AddComponent<PreloadedAudioSource>();
				popup.showAnimation = ScaleClip("AchievementShow", 0.5f, "AchievementContent", 0, 1, null);
				popup.showAnimation.AddEvent(new AnimationEvent { functionName = "Play", time = 0.25f });
				popup.hideAnimation = ScaleClip("AchievementHide", 0.5f, "AchievementContent", 1, 0, "OnFinishedHide");
				Anim(go, popup.showAnimation, popup.hideAnimation);
				return popup;
			});
		}
	}

	/// <summary>The game data of the service levels: the shared hints, ship models and hats, and
	/// one chapter of its own, so that finishing a service level rates it and posts its time.</summary>
	static GameData ServicesData
	{
		get
		{
			return Once("servicesData", () =>
			{
				GameObject go = Obj("ServicesData");
				GameData data = go.AddComponent<GameData>();
				GameModeData mode = Obj("Services", go.transform, Vector3.zero).AddComponent<GameModeData>();
				mode.gameModeName = "services";
				mode.displayName = "Services";
				mode.chapters = new[] { new ChapterData { chapterName = "Services", levels = new[] { Level("Services", "services1", 0, 30, 60) } } };
				data.gameModes = new[] { mode };
				data.hints = Data.hints;
				data.shipModels = Data.shipModels;
				data.hats = Data.hats;
				data.keys = Data.keys;
				return data;
			});
		}
	}

	static Pickup ServicePickup(string name, Vector3 position, Pickup.Type type, float amount, string description)
	{
		GameObject go = Obj(name, null, position);
		Sphere(go, 0.75f, true);
		Pickup pickup = go.AddComponent<Pickup>();
		pickup.type = type;
		pickup.amount = amount;
		pickup.description = description;
		return pickup;
	}

	/// <summary>What a bullet-time pickup leaves: a chime and one of three whooshes.</summary>
	static GameObject PickupEffectPrefab
	{
		get
		{
			return Once("pickupEffect", () =>
			{
				GameObject go = Obj("PickupEffect");
				GameObject chime = Obj("Chime", go.transform, Vector3.zero);
				SoundSource(chime, "Chime", false);
				chime.AddComponent<SoundEffect>();
				GameObject whoosh = Obj("Whoosh", go.transform, Vector3.zero);
				whoosh.AddComponent<AudioSource>();
				whoosh.AddComponent<RandomSoundEffect>().clips = new[] { new AudioClip { name = "Whoosh1" }, new AudioClip { name = "Whoosh2" }, new AudioClip { name = "Whoosh3" } };
				return go;
			});
		}
	}

	/// <summary>A gobble level. The ship starts orbiting Planet1, whose orbit holds three
	/// collectables, an invulnerability and a bullet-time pickup; an electric fence stands between
	/// it and Planet2, whose orbit holds the hat and the last collectable. Three music layers
	/// follow the collecting.</summary>
	[Scene("services1")]
	static void Services1()
	{
		LevelParts level = BaseLevel(new Vector3(0, 0, -12));
		level.gameManager.data = ServicesData;
		GobbleManager gobble = Obj("GobbleManager").AddComponent<GobbleManager>();
		gobble.counter = Counter(level);
		gobble.levelCompleteSounds = LevelCompleteSounds;
		Planet(level, "Planet1", Vector3.zero, 4);
		Planet(level, "Planet2", new Vector3(16, 0, 0), 4);
		ServicePickup("Collectable1", new Vector3(-4, 0, 0), Pickup.Type.Collectable, 1, "");
		ServicePickup("Collectable2", new Vector3(0, 0, 4), Pickup.Type.Collectable, 1, "");
		ServicePickup("Collectable3", new Vector3(4, 0, 0), Pickup.Type.Collectable, 1, "");
		ServicePickup("Collectable4", new Vector3(16, 0, -4), Pickup.Type.Collectable, 1, "");
		ServicePickup("Invulnerability", new Vector3(-2.83f, 0, 2.83f), Pickup.Type.Invulnerability, 8, "");
		ServicePickup("BulletTime", new Vector3(2.83f, 0, 2.83f), Pickup.Type.BulletTime, 1, "").collectEffect = PickupEffectPrefab;
		ServicePickup("TopHat", new Vector3(20, 0, 0), Pickup.Type.Hat, 1, "tophat");
		GameObject fence = Obj("ElectricFence", null, new Vector3(8, 0, 0));
		Box(fence, new Vector3(0.5f, 4, 40)).isTrigger = true;
		fence.AddComponent<ElectricFence>();

		GameObject music = Obj("Music");
		MusicTrack track = music.AddComponent<MusicTrack>();
		track.layers = new AudioSource[3];
		for (int i = 0; i < 3; i++) track.layers[i] = SoundSource(Obj("MusicLayer" + (i + 1), music.transform, Vector3.zero), "Music" + (i + 1), true);

		level.ship = PlayerShip(new Vector3(0, 0, -12));
	}

	/// <summary>A loader with the telemetry manager, which lives on from here; it loads services1.</summary>
	[Scene("telemetry")]
	static void Telemetry()
	{
		Obj("TelemetryManager").AddComponent<TelemetryManager>();
		GameObject cam = Obj("LoaderCamera");
		UICamera(cam, "Default", 0);
		Loader loader = Obj("Loader").AddComponent<Loader>();
		loader.gameData = Data;
		loader.sceneName = "services1";
		loader.loadingText = Text("LoaderText", loader.transform, new Vector3(0, 0, 5), "Loading...").gameObject;
		loader.hintBubble = Obj("HintBubble", loader.transform, Vector3.zero);
		loader.okText = Obj("OkText", loader.transform, Vector3.zero);
	}

	/// <summary>The purchase popup over a level's camera, with an ad showing.</summary>
	[Scene("purchase")]
	static void Purchase()
	{
		Object.Instantiate(SoundManagerPrefab);
		Object.Instantiate(AdManagerPrefab);
		GameObject main = Obj("Main Camera", null, new Vector3(0, 50, 0));
		main.tag = "MainCamera";
		main.transform.rotation = Quaternion.Euler(90, 0, 0);
		main.AddComponent<Camera>().cullingMask = ~Mask(PopupLayer);
		main.AddComponent<CameraViewport>();

		GameObject go = Obj("PurchasePopup");
		go.layer = Layer(PopupLayer);
		UICamera(go, PopupLayer, 30);
		UIPurchasePopup popup = go.AddComponent<UIPurchasePopup>();
		popup.content = Obj("PurchaseContent", go.transform, new Vector3(0, 0, 5)).transform;
		popup.multiline1 = Lines("PurchaseLine1", popup.content, new Vector3(0, 2, 0));
		popup.multiline2 = Lines("PurchaseLine2", popup.content, new Vector3(0, 1, 0));
		popup.image = Renderer(Obj("PurchaseImage", popup.content, new Vector3(0, 3, 0)));
		popup.lines = new[]
		{
			new UIPurchasePopup.Lines { line1 = "No more ads", line2 = "Upgrade to the full game", material = new Material { name = "NoAds" } },
			new UIPurchasePopup.Lines { line1 = "Support us", line2 = "Buy the full game", material = new Material { name = "Support" } },
		};
		popup.buyButton = Button("BuyButton", popup.content, new Vector3(-3, -2, 0), "Buy").collider;
		popup.restoreButton = Button("RestoreButton", popup.content, new Vector3(0, -2, 0), "Restore").collider;
		popup.cancelButton = Button("CancelButton", popup.content, new Vector3(3, -2, 0), "Cancel").collider;
		popup.layerMask = Mask(PopupLayer);
		GameObject close = Obj("PurchaseCloseSound", go.transform, Vector3.zero);
		SoundSource(close, "PopupClose", false);
		popup.closeSound = close.AddComponent<SoundEffect>();
		popup.closeSound.playOnAwake = false;
		popup.showAnimation = ScaleClip("PurchaseShow", 0.5f, "PurchaseContent", 0, 1, null);
		popup.hideAnimation = ScaleClip("PurchaseHide", 0.5f, "PurchaseContent", 1, 0, "OnFinishedHide");
		Anim(go, popup.showAnimation, popup.hideAnimation);
	}
}
