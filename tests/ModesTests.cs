/*
 * Plays one scene per game mode (gobble, puzzle, time trial, taxi and spiders) and checks what
 * finishes each one and what it does to the ship. The helpers look objects up afresh on each call.
 * Completed looks for the complete text, Planet fetches an OrbitTarget by name, and Waiting
 * gathers every Passenger in the scene. The taxi fare test reads the private m_cash field by
 * reflection.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ModesTests
{
	static bool Completed() { return Host.Texts().Contains("Level Complete!"); }

	static OrbitTarget Planet(string name) { return Host.Find(name).GetComponent<OrbitTarget>(); }

	static List<Passenger> Waiting() { return new List<Passenger>(Object.FindObjectsOfType(typeof(Passenger)) as Passenger[]); }

	// ---- gobble ------------------------------------------------------------------------------

	[Fact]
	public void CollectingEveryCollectableCompletesTheGobbleLevel()
	{
		Host host = Play.Start("gobble1");
		// One frame lets the count text appear before it is read.
		host.Frame();
		// The spawner's collectable counts, the cash does not.
		Assert.Equal("4", Host.TextOf("BunnyCount"));
		host.Wait(3);
		// Two collectables are gathered in the first 3 seconds without any tap.
		Assert.Equal("2", Host.TextOf("BunnyCount"));
		Assert.False(GameManager.Instance.Finished);
		host.Tap("Planet2");
		Assert.True(Play.Until(host, Completed, 10));
		// The count text is removed once the level completes.
		Assert.Null(Host.TextOf("BunnyCount"));
	}

	// ---- puzzle ------------------------------------------------------------------------------

	[Fact]
	public void PuzzleIntroGlidesFromGoalToShipThenOrbitingTheGoalCompletes()
	{
		Host host = Play.Start("puzzle1");
		host.Wait(0.5f);
		Transform intro = Host.Find("IntroCamera").transform;
		Assert.Equal(new Vector3(0, 50, 20), intro.position);
		host.Tap("GoalPlanet");
		Vector3 last = intro.position;
		// While the intro camera exists its position is recorded each frame, so after it is
		// destroyed last holds where it ended.
		Assert.True(Play.Until(host, () => { if (intro) last = intro.position; return !intro; }, 10));
		// The intro ends within 0.01 of (0, 50, 0).
		Assert.True((last - new Vector3(0, 50, 0)).magnitude < 0.01f);
		// The tap during the intro was not taken.
		Assert.Equal("Planet1", Ship.Instance.CurrentOrbitTarget.name);
		host.Tap("GoalPlanet");
		Assert.True(Play.Until(host, Completed, 8));
	}

	[Fact]
	public void OnlyOrbitingTheGoalCompletesThePuzzle()
	{
		Host host = Play.Start("puzzle1");
		host.Wait(8);
		host.Tap("Planet2");
		Assert.True(Play.Until(host, () => Ship.Instance.InOrbit && Ship.Instance.CurrentOrbitTarget.name == "Planet2", 8));
		host.Wait(1);
		Assert.False(GameManager.Instance.Finished);
		host.Tap("GoalPlanet");
		// Each frame until the ship settles into the goal's orbit, the level must still be
		// unfinished.
		while (!Ship.Instance.InOrbit)
		{
			Assert.False(GameManager.Instance.Finished);
			host.Frame();
		}
		// Completion is seen one frame after the ship enters orbit.
		host.Frame();
		Assert.True(GameManager.Instance.Finished);
	}

	// ---- time trial --------------------------------------------------------------------------

	[Fact]
	public void CollectingAllCashCompletesTheTimeTrial()
	{
		Host host = Play.Start("timetrial1");
		host.Wait(3);
		// Cash1 is collected in the first 3 seconds, yet the level is not finished until the rest
		// is gone.
		Assert.Null(Host.Find("Cash1"));
		Assert.False(GameManager.Instance.Finished);
		host.Tap("Planet2");
		Assert.True(Play.Until(host, Completed, 10));
		Assert.Null(Host.Find("Cash2"));
		Assert.Null(Host.Find("Cash3"));
	}

	// ---- taxi --------------------------------------------------------------------------------

	[Fact]
	public void TaxiFareWaitsNearbyGoesFarAndPaysOnDropOff()
	{
		Host host = Play.Start("taxi1");
		host.Wait(2);
		// From Planet0 only Planet1 is 10 to 20 away, and from there only Planet3 is 25 to 35 away.
		Passenger fare = Waiting()[0];
		Assert.Equal("Planet1", fare.Location.name);
		Assert.Equal("Planet3", fare.Destination.name);
		host.Tap("Planet1");
		Assert.True(Play.Until(host, () => Ship.Instance.PassengerCount == 1, 6));
		// The destination marker appears once the fare is aboard, at (45, 0, 0).
		Assert.Equal(new Vector3(45, 0, 0), Host.Find("DestinationIndicator(Clone)").transform.position);
		host.Tap("Planet3");
		Assert.True(Play.Until(host, () => Ship.Instance.PassengerCount == 0, 10));
		Assert.Equal("Planet3", Ship.Instance.CurrentOrbitTarget.name);
		Assert.Null(Host.Find("DestinationIndicator(Clone)"));
		// Play.Output collects the host's log lines, and none of them may report an exception.
		Assert.DoesNotContain(Play.Output, line => line.StartsWith("exception:"));
		// m_cash is private, so it is read by reflection; one delivered fare leaves 10.
		Assert.Equal(10f, typeof(GameManager).GetField("m_cash", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameManager.Instance));
	}

	[Fact]
	public void AFareAboardIsNotSpawnedAgainAndAFullTaxiGetsNoMoreFares()
	{
		Host host = Play.Start("taxi1");
		host.Wait(2);
		foreach (string planet in new[] { "Planet1", "Planet0", "Planet1" })
		{
			host.Tap(planet);
			host.Wait(5);
		}
		Ship ship = Ship.Instance;
		Assert.Equal(3, ship.PassengerCount);
		// Three distinct objects in the set means no fare was boarded twice.
		Assert.Equal(3, new HashSet<ShipPassenger>(new[] { ship.Passengers[0], ship.Passengers[1], ship.Passengers[2] }).Count);
		host.Wait(3);
		// With three aboard, the taxi is full and no fare waits in the scene.
		Assert.Empty(Waiting());
	}

	[Fact]
	public void AFareLeftFarBehindIsSpawnedAgainNearTheShip()
	{
		Host host = Play.Start("taxi1");
		host.Wait(2);
		host.Tap("Planet2");
		host.Wait(5);
		// List.Find returns null when no fare waits at Planet1, and left.Location would then
		// throw.
		Passenger left = Waiting().Find(p => p.Location.name == "Planet1");
		host.Tap("Planet4");
		host.Wait(6);
		// 45 from the ship is beyond the despawn distance of 40.
		Assert.True(Play.Until(host, () => left.Location.name != "Planet1", 3));
		// The fare reappears at Planet3 and stays active.
		Assert.Equal("Planet3", left.Location.name);
		Assert.True(left.gameObject.active);
	}

	// ---- spiders -----------------------------------------------------------------------------

	static OrbSpider Spider() { return Host.Find("OrbSpider").GetComponent<OrbSpider>(); }

	/// <summary>
	/// Counts every SpiderWeb object in the scene.
	/// </summary>
	static int Webs() { return Object.FindObjectsOfType(typeof(SpiderWeb)).Length; }

	[Fact]
	public void SpiderWebCatchesTheShipTapsBreakItAndTheSpiderFalls()
	{
		Host host = Play.Start("spiders1");
		OrbSpider spider = Spider();
		host.Wait(3);
		host.Tap("Planet2");
		Assert.True(Play.Until(host, () => Ship.Instance.SpiderWebCount == 1, 4));
		Vector3 caught = Ship.Instance.transform.position;
		host.Wait(0.5f);
		// While the web holds it, the ship moves less than 2 units in half a second.
		Assert.True((Ship.Instance.transform.position - caught).magnitude < 2);
		// Taps are at most 12, 0.05 seconds apart, and stop as soon as the ship is free.
		for (int i = 0; i < 12 && Ship.Instance.SpiderWebCount > 0; i++)
		{
			host.Tap("Planet2");
			host.Wait(0.05f);
		}
		Assert.Equal(0, Ship.Instance.SpiderWebCount);
		host.Frame();
		// One frame after the last web breaks, the spider is falling and no web is left.
		Assert.True(spider.Falling);
		Assert.Equal(0, Webs());
		Assert.True(Play.Until(host, () => Ship.Instance.InOrbit && Ship.Instance.CurrentOrbitTarget.name == "Planet2", 5));
		Assert.True(Play.Until(host, () => spider.OnOrbitTarget, 6));
		// The fallen spider lands on North, and that alone does not finish the level.
		Assert.Equal("North", spider.CurrentOrbitTarget.name);
		Assert.False(GameManager.Instance.Finished);
	}

	[Theory]
	[InlineData(0, false)]
	[InlineData(1, true)]
	public void ShipIsHeldByAsManyWebsAsItAllows(int maxSpiderWebs, bool caught)
	{
		Host host = Play.Start("spiders1");
		// With 0 allowed webs Play.Until times out and returns false; with 1 the ship is caught.
		Ship.Instance.maxSpiderWebs = maxSpiderWebs;
		host.Wait(3);
		host.Tap("Planet2");
		Assert.Equal(caught, Play.Until(host, () => Ship.Instance.SpiderWebCount > 0, 4));
	}

	[Fact]
	public void SpiderWalksItsWebBackAndEatsAHeldShip()
	{
		Host host = Play.Start("spiders1");
		OrbSpider spider = Spider();
		host.Wait(3);
		host.Tap("Planet2");
		// The spider walks back to South and then the ship is destroyed with the "enemy" message,
		// while one web remains.
		Assert.True(Play.Until(host, () => spider.OnOrbitTarget && spider.CurrentOrbitTarget.name == "South", 6));
		Assert.True(Play.Until(host, () => !Ship.Instance, 6));
		Assert.Contains("enemy", Host.Texts());
		Assert.Equal(1, Webs());
	}
}
