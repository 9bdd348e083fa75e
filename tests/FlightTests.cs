/*
 * Each test starts a named level with Play.Start, drives it through the returned Host with taps,
 * keys, waits and frames, and checks the result through Ship.Instance, texts read with
 * Host.TextOf, objects found with Host.Find, PlayerPrefs, Time.timeScale and MusicTrack. Each
 * check on a change in play is a condition passed to Play.Until and asserted true. Its last
 * argument is a number that differs from check to check. The two helpers at the top are the only
 * state shared between tests.
 */
using UnityEngine;
using Xunit;

/// <summary>Flight played from the start: orbits, worm holes, hazards and pickups.</summary>
public class FlightTests
{
	/// <summary>
	/// The &amp;&amp; makes sure CurrentOrbitTarget's name is read only while InOrbit is true.
	/// </summary>
	static bool Orbiting(string planet)
	{
		return Ship.Instance.InOrbit && Ship.Instance.CurrentOrbitTarget.name == planet;
	}

	/// <summary>
	/// The y axis is ignored. For example, (0,5,0) and (3,0,4) give 5.
	/// </summary>
	static float FlatDistance(Vector3 a, Vector3 b)
	{
		return new Vector2(a.x - b.x, a.z - b.z).magnitude;
	}

	[Fact]
	public void TheShipOrbitsFliesReversesAndQueuesWhileTheTimerCountsAndTheCameraFollows()
	{
		Host host = Play.Start("level1");
		Ship ship = Ship.Instance;
		Assert.True(Play.Until(host, () => Orbiting("Planet1"), 3));
		host.Wait(1.7f);
		// Planet1's camera volume frames it with Planet2; Planet3's booster quickens the orbit.
		Assert.True(FlatDistance(Camera.main.transform.position, Host.Find("CameraVolume").transform.position) < 1);
		float cruise = Mathf.Abs(ship.CurrentOrbitAngleSpeed);
		host.Tap("Planet2");
		string started = Host.TextOf("Timer");
		Assert.True(Play.Until(host, () => !ship.InOrbit && FlatDistance(ship.transform.position, Host.Find("Planet2").transform.position) < 7, 6));
		// A tap made in flight leaves Planet2 as the current target and sets Planet3 as the next
		// one.
		host.Tap("Planet3");
		Assert.Equal("Planet2", ship.CurrentOrbitTarget.name);
		Assert.Equal("Planet3", ship.NextOrbitTarget.name);
		Assert.True(Play.Until(host, () => Orbiting("Planet2"), 3));
		Assert.NotEqual(started, Host.TextOf("Timer"));

		Assert.True(Play.Until(host, () => Orbiting("Planet3"), 8));
		OrbitDirection direction = ship.CurrentOrbitDirection;
		// Tapping the planet being orbited flips the direction. The Reverse key then flips it back
		// to the value saved at 723.
		host.Tap("Planet3");
		Assert.NotEqual(direction, ship.CurrentOrbitDirection);
		host.Wait(0.6f);
		host.Key("Reverse");
		Assert.Equal(direction, ship.CurrentOrbitDirection);
		host.Wait(2);
		Assert.True(FlatDistance(Camera.main.transform.position, ship.CurrentOrbitTarget.transform.position) < 5);
		Assert.True(Mathf.Abs(Mathf.Abs(ship.CurrentOrbitAngleSpeed) - cruise) > 1);
	}

	[Fact]
	public void ABunnyStruckWhileCarriedFailsTheRescueThoughTheShipLives()
	{
		Host host = Play.Start("bubbles1");
		host.Wait(3);
		host.Tap("Planet2");
		Assert.True(Play.Until(host, () => Host.TextOf("Message") == "mine", 6));
		Assert.True(Ship.Instance);
		// After the mine, the ship still exists but the BunnyCount text is gone.
		Assert.Null(Host.TextOf("BunnyCount"));
	}

	[Fact]
	public void LinkedWormHolesCarryTheShipIntoOrbitBothWaysAndAOneWayPairVanishes()
	{
		Host host = Play.Start("wormholes1");
		Assert.True(Play.Until(host, () => Orbiting("Far"), 4));
		Assert.True(Play.Until(host, () => Orbiting("Home"), 4));
		host.Tap("Gate");
		Assert.True(Play.Until(host, () => Orbiting("Island"), 8));
		// The two holes near Island are gone while Hole1 remains.
		Assert.Null(Host.Find("Hole3"));
		Assert.Null(Host.Find("Hole4"));
		Assert.NotNull(Host.Find("Hole1"));
	}

	[Fact]
	public void EachHazardEndsTheLevelWithItsReasonAndTheFifthFailureInARowOffersASkip()
	{
		Host host = Play.Start("hazards1");
		string[,] hazards =
		{
			{ "MinePlanet", "mine" }, { "RockPlanet", "hazard" }, { "Sun", "heat" }, { "FencePlanet", "electricity" },
			{ "LaserPlanet", "heat" }, { "MissilePlanet", "missile" }, { "EnemyPlanet", "enemy" }, { "TailPlanet", "enemy" },
		};
		for (int i = 0; i < hazards.GetLength(0); i++)
		{
			host.Wait(1);
			host.Tap(hazards[i, 0]);
			// The hazard's name is the failure message, so a failing run names the hazard that
			// broke.
			Assert.True(Play.Until(host, () => Host.TextOf("Message") == hazards[i, 1], 8), hazards[i, 0]);
			Assert.False(Ship.Instance);
			host.Wait(1);
			// Index 4 is the fifth failure. So runs 0 to 3 expect no skip prompt and runs 4 to 7
			// expect it, for the eight failures counted at 777.
			Assert.Equal(i >= 4, Host.TextOf("SkipSignpostText") == "Skip this level?");
			host.Key("Restart");
		}
		Assert.Equal(8, PlayerPrefs.GetInt("levelFailedCount"));
		// A ship with no target indicator of its own goes down alone.
		host.Wait(1);
		Host.Find("EnemyShip").GetComponent<AIShip>().Explode("mine", null);
		// One frame is enough for the enemy to be gone, and the level is still not finished.
		host.Frame();
		Assert.Null(Host.Find("EnemyShip"));
		Assert.False(GameManager.Instance.Finished);
	}

	[Fact]
	public void AStarThatVanishesUnderTheShipSwallowsItWithTheLevelsOwnText()
	{
		Host host = Play.Start("blackhole1");
		Assert.True(Play.Until(host, () => Host.TextOf("Swallowed") == "Swallowed by a black hole!", 6));
		Assert.Null(Host.TextOf("Message"));
		Assert.False(Ship.Instance);
	}

	[Fact]
	public void AShieldCarriesTheShipThroughALiveFenceUntilItWearsOff()
	{
		Host host = Play.Start("pickups1");
		string avoided = null;
		Ship.Instance.OnAvoidDamage += (reason, source) => avoided = reason + " at " + source.name;
		host.Wait(1);
		host.Tap("ShieldPlanet");
		Assert.True(Play.Until(host, () => Ship.Instance.Invulnerable, 6));
		Assert.True(Play.Until(host, () => avoided != null, 2));
		Assert.Equal("electricity at ElectricFence", avoided);
		Assert.True(Ship.Instance);
		Assert.True(Play.Until(host, () => Host.TextOf("Message") == "electricity", 6));
	}

	[Fact]
	public void BulletTimeSlowsTheGameAndItsMusicThenEnds()
	{
		Host host = Play.Start("pickups1");
		host.Wait(1);
		host.Tap("SlowPlanet");
		// Exact float equality is used. Layer 0's pitch must match the time scale at both 0.25 and
		// 1.
		Assert.True(Play.Until(host, () => Time.timeScale == 0.25f, 6));
		Assert.Equal(0.25f, MusicTrack.Instance.layers[0].pitch);
		Assert.True(Play.Until(host, () => Time.timeScale == 1, 4));
		Assert.Equal(1, MusicTrack.Instance.layers[0].pitch);
	}

	[Fact]
	public void AHatAndAShipModelPickedUpAreSavedAndWornAfterARestart()
	{
		Host host = Play.Start("pickups1");
		host.Wait(1);
		host.Tap("ShipPlanet");
		Assert.True(Play.Until(host, () => Host.Find("Saucer(Clone)"), 6));
		host.Tap("HatPlanet");
		Assert.True(Play.Until(host, () => Host.Find("TopHat(Clone)"), 6));
		// The models are picked up, then the game is paused and restarted. Each model must then
		// hang under its node, with no Rocket and no pickups left in the level.
		host.Key("Pause");
		host.Wait(1);
		host.Key("Restart");
		host.Wait(1);
		Assert.Equal("ShipModelNode", Host.Find("Saucer(Clone)").transform.parent.name);
		Assert.Equal("HatNode", Host.Find("TopHat(Clone)").transform.parent.name);
		Assert.Null(Host.Find("Rocket(Clone)"));
		Assert.Null(Host.Find("TopHatPickup(Clone)"));
		Assert.Null(Host.Find("SaucerPickup(Clone)"));
	}
}
