/*
 * Plays tutorial1, outro1, pieces and editor from their start, then builds small scenes of its own
 * to test single components: edge blips, the destination arrow, the boost zone fade and
 * TimedDeactivate. Build resets the engine and puts a top-down orthographic camera first, so
 * screen positions in those scenes follow only from the objects each test adds. OrbitAngle
 * measures a position's angle on the x–z plane; the trail and boost zone checks compare angles
 * through it.
 */
using UnityEngine;
using Xunit;

/// <summary>The tutorial, intro and outro pieces (tutorial1, outro1) and the small scene pieces
/// (pieces, editor), played from the start; then the rules they rest on.</summary>
public class PiecesTests
{
	static GameObject Find(string name) { return Host.Find(name); }

	static bool Orbiting(string planet)
	{
		return Ship.Instance.InOrbit && Ship.Instance.CurrentOrbitTarget.name == planet;
	}

	static float OrbitAngle(Vector3 position)
	{
		// Degrees from +x towards +z: (0, 0, 5) gives 90, and (-5, 0, 0) gives 180.
		return Mathf.Atan2(position.z, position.x) * Mathf.Rad2Deg;
	}

	[Fact]
	public void TheTutorialShowsItsHintsUntilTheShipLeavesAndTheIntroBunniesAreTaken()
	{
		Host host = Play.Start("tutorial1");
		Assert.True(Play.Until(host, () => Orbiting("Planet1"), 2));
		host.Wait(0.5f);
		Assert.True(Find("GlowingPaw"));
		// The tap signpost and the clockwise arc are absent at first. The counter-clockwise boost
		// hint shows, hides, and only then the signpost text appears.
		Assert.Null(Host.TextOf("TapSignpostText"));
		Assert.Null(Find("BoostZoneCWArc"));
		Assert.True(Play.Until(host, () => Host.TextOf("BoostZoneCCWText") != null, 3));
		Assert.True(Play.Until(host, () => Host.TextOf("BoostZoneCCWText") == null, 2));
		Assert.True(Play.Until(host, () => Host.TextOf("TapSignpostText") == "Tap the glowing planet", 2));
		// The AI ship orbits inside the player trigger, which stays quiet for it.
		Ship ai = Find("AIShip").GetComponent<AIShip>();
		Assert.True(ai.InOrbit && ai.CurrentOrbitTarget.name == "Planet2");
		// The AI ship orbits within 7 units of the trigger, and no cry text appears.
		Assert.True(Vector3.Distance(ai.transform.position, Find("PlayerTrigger").transform.position) < 7);
		Assert.Null(Host.TextOf("ClockworkBunnyWah"));

		Assert.True(Play.Until(host, () => Host.TextOf("BoostZoneCCWText") != null, 3));
		host.Tap("Planet2");
		// A tap inside the boost zone spawns the "Great boost!" text at once, and a second later
		// the tutorial hints are destroyed.
		Assert.Equal("Great boost!", Host.TextOf("GreatBoost(Clone)"));
		host.Wait(1);
		Assert.Null(Find("GlowingPaw"));
		Assert.Null(Find("TapSignpost"));
		Assert.Null(Find("BoostZoneCCW"));

		// Arriving at Planet2 trips the trigger: the bunny cries and the AI ship takes it.
		Assert.True(Play.Until(host, () => Host.TextOf("ClockworkBunnyWah") == "Wah!", 4));
		Assert.True(GameManager.Instance.TutorialActive);
		Assert.True(Play.Until(host, () => Find("WrappedClockworkBunny(Clone)"), 6));
		// Each wrapped bunny is parented to whoever took it, and the original bunny object is
		// gone.
		Assert.Same(Find("AIShip").transform, Find("WrappedClockworkBunny(Clone)").transform.parent);
		Assert.Null(Find("ClockworkBunny"));
		Assert.Same(Find("SpiderQueen").transform, Find("WrappedWebBunny(Clone)").transform.parent);
		Assert.Null(Find("WebBunny"));

		host.Tap("Planet1");
		Assert.True(Play.Until(host, () => Orbiting("Planet1"), 8));
		host.Wait(4);
		// Returning to Planet1 brings back neither the paw nor the signpost.
		Assert.Null(Find("GlowingPaw"));
		Assert.Null(Host.TextOf("TapSignpostText"));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TheOutroAsteroidDestroysItsPlanetAndAShipStillOrbitingIt(bool flee)
	{
		Host host = Play.Start("outro1");
		host.Frame();
		Assert.Null(Find("Asteroid"));
		// The asteroid is absent on the first frame and appears within 3 seconds, with its trigger
		// removed.
		Assert.True(Play.Until(host, () => Find("Asteroid"), 3));
		Assert.Null(Find("AsteroidTrigger"));
		if (flee) host.Tap("Planet2");
		Assert.True(Play.Until(host, () => Find("AsteroidExplosion(Clone)"), 4));
		Assert.Null(Find("Planet1"));
		// Unity's bool conversion of Ship.Instance: the ship survives only when it fled to
		// Planet2.
		Assert.Equal(flee, (bool)Ship.Instance);
		host.Wait(2.5f);
		// Only a destroyed ship leaves the "hazard" message.
		Assert.Equal(flee ? null : "hazard", Host.TextOf("Message"));
	}

	[Fact]
	public void TheScenePiecesTurnTimeTrimPointAndShowAndTheEditorStopsTime()
	{
		Host host = Play.Start("pieces");
		host.Wait(1.5f);
		Assert.True(Vector3.Distance(new Vector3(-11.414f, 0, -1.414f), Find("WindmillSail").transform.position) < 0.05f);
		Assert.Equal("Welcome aboard", Host.TextOf("SignText"));
		Assert.Equal("Beacon", Host.TextOf("BeaconLight"));
		Assert.True(Find("Comet"));
		Assert.Null(Find("Spark"));
		Assert.Equal("Tap a planet", Host.TextOf("Hint"));
		Assert.Equal("Pieces\nby the crew\n", Host.TextOf("Credits"));
		Material themed = Find("ThemedPlanet").renderer.material;
		Assert.Equal("IceColor", themed.GetTexture("_MainTex").name);
		Assert.Equal("IceAlpha", themed.GetTexture("_AlphaTex").name);
		// The FPS text begins with the scene name.
		Assert.StartsWith("pieces - ", Host.TextOf("FPSText(Clone)"));
		Assert.Contains("Score: 1200", Host.Texts());
		Assert.True(Vector3.Distance(new Vector3(10, 0.5f, -9.134f), Find("BillboardTop").transform.position) < 0.01f);

		// The moon's trail is a ribbon along its orbit, starting at the moon and trailing behind.
		Transform trail = Find("MoonTrail").transform;
		Vector3[] vertices = trail.GetComponent<MeshFilter>().mesh.vertices;
		// 66 vertices make 33 pairs across the ribbon, and the midpoint of each pair must lie at
		// radius 6 from the origin.
		Assert.Equal(66, vertices.Length);
		for (int i = 0; i < vertices.Length; i += 2)
			Assert.Equal(6, trail.TransformPoint((vertices[i] + vertices[i + 1]) / 2).magnitude, 2);
		Vector3 behind = trail.TransformPoint((vertices[2] + vertices[3]) / 2);
		// A positive DeltaAngle puts the second pair at a larger orbit angle than the trail's own
		// position.
		Assert.True(Mathf.DeltaAngle(OrbitAngle(trail.position), OrbitAngle(behind)) > 0);

		// What is off screen is pointed at from the screen edge; what is on screen is not.
		Vector3 blip = Camera.main.WorldToScreenPoint(Find("EdgeBlipArrow(Clone)").transform.position);
		Vector3 arrow = Camera.main.WorldToScreenPoint(Find("DestinationArrow").transform.position);
		// The off-screen blip rests 17 to 23 pixels inside the right edge, and the destination
		// arrow rests as far inside the top edge.
		Assert.InRange(blip.x, Screen.width - 23, Screen.width - 17);
		Assert.InRange(arrow.y, Screen.height - 23, Screen.height - 17);
		// Exactly one active blip arrow exists, so on-screen objects show none.
		Assert.Single(Engine.SceneObjects(), go => go.active && go.name == "EdgeBlipArrow(Clone)");

		host.Wait(2);
		Assert.Null(Find("Beacon"));
		Assert.Null(Find("Comet"));
		Assert.Null(Find("Hint"));
		Assert.Equal("Pieces", Host.TextOf("Banner"));

		// A new Play.Start replaces the scene. In the editor scene time is stopped, so the moon
		// keeps its position.
		host = Play.Start("editor");
		host.Frame();
		Vector3 moon = Find("Moon").transform.position;
		host.Wait(2);
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(moon, Find("Moon").transform.position);
	}

	/// <summary>A scene made here: a camera looking down on the play plane from y=50, as in the levels.</summary>
	static void Build(System.Action build)
	{
		Engine.Reset();
		Engine.Build(() =>
		{
			GameObject main = Scenes.Obj("Main Camera", null, new Vector3(0, 50, 0));
			main.tag = "MainCamera";
			// Pitching 90 degrees about x points the camera straight down the y axis onto the x–z
			// plane.
			main.transform.rotation = Quaternion.Euler(90, 0, 0);
			// An orthographic size of 25 is half the view's height in world units, here along z.
			main.AddComponent<Camera>().orthographicSize = 25;
			build();
		});
	}

	/// <summary>
	/// Targets sit off the right, left, top, bottom and top-right corner. Each arrow must rest on
	/// that edge and face it: yaw 90 right, -90 left, 0 towards +z, 180 towards -z and 45 for the
	/// corner.
	/// </summary>
	[Theory]
	[InlineData(80, 0, 35.94f, 0, 90)]
	[InlineData(-80, 10, -35.94f, 10, -90)]
	[InlineData(5, 40, 5, 23.44f, 0)]
	[InlineData(0, -40, 0, -23.44f, 180)]
	[InlineData(80, 40, 35.94f, 23.44f, 45)]
	public void BlipsAndTheDestinationArrowRestOnTheScreenEdgeFacingTheirTarget(float x, float z, float edgeX, float edgeZ, float yaw)
	{
		// Assigned inside the build callback so the asserts can reach both components.
		UIEdgeBlip blip = null;
		UIDestinationIndicator destination = null;
		Build(() =>
		{
			blip = Scenes.Obj("Blip", null, new Vector3(x, 0, z)).AddComponent<UIEdgeBlip>();
			blip.offScreenIndicator = Scenes.Blank("BlipArrow");
			destination = Scenes.Obj("Destination").AddComponent<UIDestinationIndicator>();
			destination.offScreenIndicator = Scenes.Obj("Arrow", destination.transform, Vector3.zero);
			destination.Destination = Scenes.Obj("Planet", null, new Vector3(x, 0, z)).AddComponent<OrbitTarget>();
		});
		Engine.Frame(Host.FrameTime);
		// The blip spawns its arrow as a "(Clone)" child, while the destination arrow is the
		// object given to it.
		foreach (Transform arrow in new[] { blip.transform.Find("BlipArrow(Clone)"), destination.offScreenIndicator.transform })
		{
			Assert.True(arrow.gameObject.active);
			Assert.Equal(edgeX, arrow.position.x, 1);
			Assert.Equal(edgeZ, arrow.position.z, 1);
			// DeltaAngle makes -90 and 270 compare as equal.
			Assert.Equal(0, Mathf.DeltaAngle(yaw, arrow.eulerAngles.y), 1);
		}
		// At (5, 0, 5) both targets are on screen, so both arrows must hide after one frame.
		blip.transform.position = destination.Destination.transform.position = new Vector3(5, 0, 5);
		Engine.Frame(Host.FrameTime);
		Assert.False(blip.transform.Find("BlipArrow(Clone)").gameObject.active);
		Assert.False(destination.offScreenIndicator.active);
	}

	[Theory]
	[InlineData(-50)]
	[InlineData(170)]
	public void TheBoostZoneFadesInWhileTheShipIsWithinItsAngleOfTheZone(float boostAngle)
	{
		Host host = Play.Start("tutorial1");
		IntroBoostZoneIndicator zone = Find("BoostZoneCCW").GetComponent<IntroBoostZoneIndicator>();
		zone.boostAngle = boostAngle;
		Animation fade = Find("BoostZoneCCW").animation;
		Assert.True(Play.Until(host, () => Orbiting("Planet1"), 2));
		bool shown = false;
		int changes = 0;
		// Steps about 5 seconds of frames while the ship orbits Planet1.
		for (float t = 0; t < 5; t += Host.FrameTime)
		{
			host.Frame();
			bool fadingIn = fade.IsPlaying("Intro_BoostZoneFadeIn"), fadingOut = fade.IsPlaying("Intro_BoostZoneFadeOut");
			// The shown state changes only while a fade animation plays, and otherwise keeps its
			// last value.
			if ((fadingIn || fadingOut) && shown != fadingIn)
			{
				shown = fadingIn;
				changes++;
			}
			float angle = OrbitAngle(Ship.Instance.transform.position);
			// Each frame, shown must equal whether the ship's orbit angle is within the zone's
			// threshold of boostAngle.
			Assert.Equal(Mathf.Abs(Mathf.DeltaAngle(angle, boostAngle)) < zone.boostAngleThreshold, shown);
			Assert.Null(Find("BoostZoneCWArc"));
		}
		// At least three changes, such as in, out and in again, prove the fade follows the ship
		// around the orbit.
		Assert.True(changes >= 3);
	}

	[Theory]
	[InlineData(true, 0, 1)]
	[InlineData(false, 0, -1)]
	[InlineData(true, 0.5f, 1.5f)]
	public void TimedDeactivateSwitchesOffItsDurationAfterEachEnableUnlessStartedDisabled(bool startEnabled, float restartAt, float expectedOff)
	{
		GameObject go = null;
		Build(() =>
		{
			go = Scenes.Obj("Flash");
			TimedDeactivate timed = go.AddComponent<TimedDeactivate>();
			timed.startEnabled = startEnabled;
		});
		// -1 means the object never switched off within the 180 frames checked.
		float off = -1;
		for (int frame = 1; frame <= 180 && off < 0; frame++)
		{
			Engine.Frame(Host.FrameTime);
			// At restartAt the object is switched off and on again; the third case then expects it
			// off at 1.5, one second after that re-enable.
			if (Mathf.Approximately(frame * Host.FrameTime, restartAt))
			{
				go.SetActiveRecursively(false);
				go.SetActiveRecursively(true);
			}
			// The loop stops at the first frame the object is inactive, recording that frame's
			// time.
			if (!go.active) off = frame * Host.FrameTime;
		}
		Assert.Equal(expectedOff, off, 1);
	}
}
