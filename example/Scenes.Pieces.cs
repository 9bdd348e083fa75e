using UnityEngine;

/// <summary>The tutorial, intro and outro pieces as the levels held them (tutorial1, outro1),
/// the small scene pieces (pieces) and the level editor (editor).</summary>
public static partial class Scenes
{
	// ---- tutorial and intro ------------------------------------------------------------------

	/// <summary>A highlight on the orbit at boostAngle that fades in while the ship passes it.</summary>
	static IntroBoostZoneIndicator BoostZone(string name, OrbitTarget planet, OrbitDirection direction, float boostAngle)
	{
		GameObject go = Obj(name, null, planet.transform.position);
		IntroBoostZoneIndicator zone = go.AddComponent<IntroBoostZoneIndicator>();
		zone.orbitTarget = planet;
		zone.orbitDir = direction;
		zone.boostAngle = boostAngle;
		float a = boostAngle * Mathf.Deg2Rad;
		GameObject arc = Obj(name + "Arc", go.transform, new Vector3(Mathf.Cos(a), 0, Mathf.Sin(a)) * planet.distance);
		Text(name + "Text", arc.transform, Vector3.zero, "Tap now to boost!");
		arc.transform.localScale = Vector3.zero;
		zone.children = new[] { arc };
		Anim(go, ScaleClip("Intro_BoostZoneFadeIn", 0.25f, name + "Arc", 0, 1, null), ScaleClip("Intro_BoostZoneFadeOut", 0.25f, name + "Arc", 1, 0, null));
		return zone;
	}

	/// <summary>The words that pop up where the ship boosted, and clear themselves.</summary>
	static GameObject BoostFeedback(string name, string words)
	{
		return Once(name, () =>
		{
			GameObject go = Text(name, null, Vector3.zero, words).gameObject;
			go.AddComponent<TimedDestroy>().duration = 1.5f;
			return go;
		});
	}

	/// <summary>A sprite-sheet bunny with its idle and worried clips.</summary>
	static GameObject SpriteBunny(string name, Transform parent)
	{
		GameObject go = Obj(name, parent, Vector3.zero);
		Renderer(go).material.mainTexture = new Texture { width = 128, height = 64 };
		go.AddComponent<AnimatedSprite>().animations = new[]
		{
			new SpriteAnimation { name = "idle", frameSounds = new AudioClip[0] },
			new SpriteAnimation { name = "worried", rect = new Rect(0, 32, 32, 32), frameSounds = new AudioClip[0] },
		};
		return go;
	}

	static GameObject Inactive(GameObject go)
	{
		go.active = false;
		return go;
	}

	/// <summary>The tutorial: the ship docks at Planet1, where the tap indicator shows the paw on
	/// Planet2 and the boost zones; arriving at Planet2 trips the player trigger, which worries
	/// the clockwork bunny and sends the AI ship out to Planet3, where it takes the bunny. Near
	/// Planet4 the spider queen walks into the web bunny and wraps it.</summary>
	[Scene("tutorial1")]
	static void Tutorial1()
	{
		LevelParts level = RescueLevel(new Vector3(-30, 0, 0), new Vector3(15, 0, 14));
		OrbitTarget planet1 = Planet(level, "Planet1", Vector3.zero, 4);
		OrbitTarget planet2 = Planet(level, "Planet2", new Vector3(15, 0, 10), 4);
		OrbitTarget planet3 = Planet(level, "Planet3", new Vector3(30, 0, 25), 4);
		OrbitTarget planet4 = Planet(level, "Planet4", new Vector3(-25, 0, 20), 4);

		IntroTapIndicator tap = Obj("TapIndicator", null, planet2.transform.position).AddComponent<IntroTapIndicator>();
		tap.previousOrbitTarget = planet1;
		tap.orbitTarget = planet2;
		tap.glowingPaw = GlowingPaw(tap.transform, Vector3.zero);
		Inactive(tap.glowingPaw.gameObject);
		tap.boostIndicatorCW = BoostZone("BoostZoneCW", planet1, OrbitDirection.Clockwise, 117);
		tap.boostIndicatorCCW = BoostZone("BoostZoneCCW", planet1, OrbitDirection.CounterClockwise, -50);
		tap.boostLevelFeedback = new[] { BoostFeedback("GreatBoost", "Great boost!"), BoostFeedback("GoodBoost", "Good boost!") };
		tap.hintSignposts = new[] { Signpost("TapSignpost", level.guiCamera.transform, new Vector3(0, -3, 5), "Tap the glowing planet", "") };

		GameObject aiObject = Obj("AIShip", null, new Vector3(15, 0, 4));
		aiObject.layer = Layer(ShipLayer);
		aiObject.AddComponent<Rigidbody>();
		Sphere(aiObject, 0.5f, false);
		AIShip ai = aiObject.AddComponent<AIShip>();
		ai.initialOrbitTarget = planet2;
		ai.modelTransform = Obj("AIShipBody", aiObject.transform, Vector3.zero).transform;

		IntroClockworkBunny clockwork = Obj("ClockworkBunny", null, new Vector3(26, 0, 25)).AddComponent<IntroClockworkBunny>();
		Sphere(clockwork.gameObject, 1, true);
		clockwork.normalBunny = SpriteBunny("ClockworkBunnySprite", clockwork.transform);
		clockwork.wahBunny = Obj("ClockworkBunnyCrying", clockwork.transform, Vector3.zero);
		clockwork.wahObject = Inactive(Text("ClockworkBunnyWah", clockwork.transform, new Vector3(0, 0, 1.5f), "Wah!").gameObject);
		clockwork.wrappedBunnyPrefab = Once("wrappedClockworkBunny", () => Text("WrappedClockworkBunny", null, Vector3.zero, "Help!").gameObject);

		IntroPlayerTrigger trigger = Obj("PlayerTrigger", null, planet2.transform.position).AddComponent<IntroPlayerTrigger>();
		Sphere(trigger.gameObject, 7, true);

		IntroTutorial tutorial = Obj("Tutorial").AddComponent<IntroTutorial>();
		tutorial.playerTrigger = trigger;
		tutorial.clockworkBunny = clockwork;
		tutorial.aiShip = ai;
		tutorial.aiShipDestination = planet3;

		IntroSpiderWebBunny web = Obj("WebBunny", null, new Vector3(-25, 0, 26)).AddComponent<IntroSpiderWebBunny>();
		Sphere(web.gameObject, 1, true);
		web.wahObject = Inactive(Text("WebBunnyWah", web.transform, new Vector3(0, 0, 1.5f), "Wah!").gameObject);
		web.wrappedBunnyPrefab = Once("wrappedWebBunny", () =>
		{
			GameObject go = Obj("WrappedWebBunny");
			IntroSpiderWebBunnyWrapped wrapped = go.AddComponent<IntroSpiderWebBunnyWrapped>();
			wrapped.normalSprite = Obj("WrappedWebBunnySprite", go.transform, Vector3.zero);
			wrapped.wahSprite = Obj("WrappedWebBunnyCrying", go.transform, Vector3.zero);
			wrapped.screamSprite = Text("WrappedWebBunnyScream", go.transform, new Vector3(0, 0, 1.5f), "Aaaah!").gameObject;
			return go;
		});

		GameObject queen = Obj("SpiderQueen", null, new Vector3(-31, 0, 20));
		queen.AddComponent<Rigidbody>().isKinematic = true;
		Sphere(queen, 1, false);
		queen.AddComponent<IntroOrbSpiderQueen>();
		Satellite walk = queen.AddComponent<Satellite>();
		walk.orbitTarget = planet4;
		walk.offset = 2;
		walk.speed = 2;
	}

	/// <summary>The outro: crossing the trigger on Planet1's orbit throws the asteroid at it.</summary>
	[Scene("outro1")]
	static void Outro1()
	{
		LevelParts level = RescueLevel(new Vector3(-25, 0, 10));
		OrbitTarget planet1 = Planet(level, "Planet1", Vector3.zero, 4);
		Planet(level, "Planet2", new Vector3(15, 0, 10), 4);

		OutroAsteroid asteroid = Obj("Asteroid", null, new Vector3(60, 0, 0)).AddComponent<OutroAsteroid>();
		asteroid.gameObject.AddComponent<Rigidbody>();
		asteroid.target = planet1;
		asteroid.speed = 20;
		asteroid.soundEffect = asteroid.gameObject.AddComponent<SoundEffect>();
		asteroid.soundEffect.playOnAwake = false;
		asteroid.explodeEffect = Once("asteroidExplosion", () =>
		{
			GameObject go = Obj("AsteroidExplosion");
			go.AddComponent<TimedDestroy>().duration = 2;
			return go;
		});

		OutroAsteroidTrigger trigger = Obj("AsteroidTrigger", null, new Vector3(4, 0, 0)).AddComponent<OutroAsteroidTrigger>();
		Sphere(trigger.gameObject, 1.5f, true);
		trigger.asteroid = asteroid;
	}

	// ---- scene pieces ------------------------------------------------------------------------

	/// <summary>An object whose default clip plays by itself and calls endEvent at its end.</summary>
	static GameObject Clipped(string name, Vector3 position, float length, string endEvent)
	{
		GameObject go = Obj(name, null, position);
		AnimationClip clip = Clip(name + "Clip", length, endEvent);
		Anim(go, clip).clip = clip;
		return go;
	}

	static UIEdgeBlip EdgeBlip(string name, Vector3 position)
	{
		UIEdgeBlip blip = Obj(name, null, position).AddComponent<UIEdgeBlip>();
		blip.offScreenIndicator = Once("edgeBlipArrow", () => Obj("EdgeBlipArrow"));
		return blip;
	}

	/// <summary>A level dressed with the small pieces: a windmill turning, a beacon at half speed,
	/// a sign revealed, a comet and a spark that go, a hint that clears, a banner whose timer
	/// starts disabled, credits, a themed planet, a moon with its trail, blips and an arrow for
	/// what is off screen, the FPS and score texts and a billboard.</summary>
	[Scene("pieces")]
	static void Pieces()
	{
		LevelParts level = RescueLevel(new Vector3(-25, 0, 10));
		OrbitTarget planet1 = Planet(level, "Planet1", Vector3.zero, 4);
		OrbitTarget farPlanet = Planet(level, "FarPlanet", new Vector3(0, 0, 70), 4);
		level.gameManager.fpsTextPrefab = Once("fpsText", () =>
		{
			GameObject go = Obj("FPSText");
			go.layer = Layer(GuiLayer);
			go.AddComponent<SpriteText>();
			return go.AddComponent<UIFPSText>();
		});
		Obj("GameSettings").AddComponent<GameSettings>();

		GameObject windmill = Obj("Windmill", null, new Vector3(-10, 0, 0));
		windmill.AddComponent<Rotator>();
		Obj("WindmillSail", windmill.transform, new Vector3(2, 0, 0));

		GameObject beacon = Clipped("Beacon", new Vector3(10, 0, 0), 1, "Deactivate");
		Text("BeaconLight", beacon.transform, Vector3.zero, "Beacon");
		beacon.AddComponent<DeactivateFunc>();
		beacon.AddComponent<AnimationSpeed>().speed = 0.5f;

		GameObject sign = Clipped("Sign", new Vector3(0, 0, 8), 1, "Activate");
		sign.AddComponent<ActivateFunc>();
		Inactive(Text("SignText", sign.transform, Vector3.zero, "Welcome aboard").gameObject);

		Clipped("Comet", new Vector3(-15, 0, 10), 3, "Destroy").AddComponent<DestroyFunc>();
		Obj("Spark", null, new Vector3(5, 0, -5)).AddComponent<TimedDestroy>().duration = 1;
		Text("Hint", null, new Vector3(0, 0, -8), "Tap a planet").gameObject.AddComponent<TimedDeactivate>().duration = 2;
		Text("Banner", null, new Vector3(0, 0, -10), "Pieces").gameObject.AddComponent<TimedDeactivate>().startEnabled = false;
		Text("Credits", null, new Vector3(-10, 0, -8), "").gameObject.AddComponent<MultilineText>().lines = new[] { "Pieces", "by the crew" };

		GameObject themed = Obj("ThemedPlanet", null, new Vector3(-15, 0, -5));
		Theme_Material theme = themed.AddComponent<Theme_Material>();
		theme.material = Renderer(themed).material;
		theme.colorTexture = new Texture { name = "IceColor" };
		theme.alphaTexture = new Texture { name = "IceAlpha" };

		Satellite moon = Obj("Moon", null, new Vector3(0, 0, -6)).AddComponent<Satellite>();
		moon.orbitTarget = planet1;
		moon.offset = 2;
		moon.speed = 3;
		OrbitTrailSprite trail = Obj("MoonTrail", moon.transform, Vector3.zero).AddComponent<OrbitTrailSprite>();
		trail.satellite = moon;
		trail.radius = 0;

		EdgeBlip("FarBunny", new Vector3(80, 0, 0));
		EdgeBlip("NearBunny", new Vector3(5, 0, 5));
		UIDestinationIndicator destination = Obj("DestinationIndicator").AddComponent<UIDestinationIndicator>();
		destination.offScreenIndicator = Obj("DestinationArrow", destination.transform, Vector3.zero);
		destination.Destination = farPlanet;

		UIScoreText score = Obj("ScoreText").AddComponent<UIScoreText>();
		score.text = "Score: 1200";
		score.backgroundRect = new Rect(-120, 0, 120, 40);
		score.textRect = new Rect(-110, 5, 100, 30);

		GameObject billboard = Obj("Billboard", null, new Vector3(10, 0, -10));
		billboard.AddComponent<RotatingBillboard>();
		Obj("BillboardTop", billboard.transform, new Vector3(0, 0, 1));
	}

	/// <summary>The level editor over a planet and its moon; it stops time.</summary>
	[Scene("editor")]
	static void Editor()
	{
		GameObject main = Obj("Main Camera", null, new Vector3(0, 50, 0));
		main.tag = "MainCamera";
		main.transform.rotation = Quaternion.Euler(90, 0, 0);
		main.AddComponent<Camera>().orthographicSize = 25;
		LevelEditor editor = Obj("LevelEditor").AddComponent<LevelEditor>();
		editor.prefabs = new[] { new LevelEditorPrefab { displayName = "Planet", prefab = Blank("PlanetPrefab") } };
		editor.playerSpawnPointPrefab = Blank("PlayerSpawnPoint");
		OrbitTarget planet = Obj("Planet1").AddComponent<OrbitTarget>();
		Satellite moon = Obj("Moon", null, new Vector3(0, 0, 6)).AddComponent<Satellite>();
		moon.orbitTarget = planet;
		moon.offset = 2;
		moon.speed = 3;
	}
}
