/*
 * Checks the rules flight rests on, mostly by calling Ship, RescueManager and GameManager directly
 * in level1, hazards1 or taxi1 instead of flying whole runs. The rating test starts no scene and
 * points PlayerPrefs at its own file. The rest start through Play.Start and read the ship's state,
 * the message text and the stored failure count.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The rules flight rests on: ratings, orbit exits and queues, passenger
/// capacity, rescue failure and completion, and failure counting.</summary>
public class RulesTests
{
	[Theory]
	[InlineData(0f, 0)]
	[InlineData(30f, 3)]
	[InlineData(45f, 2)]
	[InlineData(60f, 1)]
	public void ARatingIsGoldUpToTheGoldTimeAndSilverBelowTheSilverTime(float time, int stars)
	{
		// No scene is started, so prefs are pointed at a file of their own and cleared by hand.
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "game-tests", "rating.txt");
		PlayerPrefs.DeleteAll();
		LevelData level = Scenes.Level("Rated", "rated", 0, 30, 60);
		PlayerPrefs.SetFloat("Rated", time);
		// 30 still rates gold with 3 stars, 45 rates 2, 60 rates 1, and a stored 0 rates none.
		Assert.Equal(stars, level.GetRating());
	}

	[Theory]
	[InlineData(0.3f, false)]
	[InlineData(1.0f, true)]
	public void InOrbitATapLeavesAtOnceUnlessTheWayOutTurnsInwardThenWaitsForTheHeading(float delay, bool queued)
	{
		Host host = Play.Start("level1");
		Ship ship = Ship.Instance;
		Assert.True(Play.Until(host, () => ship.InOrbit, 3));
		host.Wait(delay);
		host.Tap("Planet2");
		Assert.Equal(queued, ship.NextOrbitTarget != null);
		// A queued tap keeps the ship in orbit with the next target set; otherwise it leaves at
		// once.
		Assert.Equal(queued, ship.InOrbit);
		Assert.True(Play.Until(host, () => !ship.InOrbit, 3));
		OrbitTarget planet2 = Host.Find("Planet2").GetComponent<OrbitTarget>();
		Vector3 from = Host.Find("Planet1").transform.position, to = planet2.transform.position, at = ship.transform.position;
		// How far the way to the near side of Planet2's orbit turns inward from the orbit's tangent.
		float inward = Vector3.Angle(at - from, to - at) - 90 - Mathf.Asin(planet2.distance / (to - at).magnitude) * Mathf.Rad2Deg;
		// The measured angle is given as the message, so a failure shows it.
		Assert.True(inward <= (queued ? ship.minAutoOrbitExitAngle : ship.minSafeOrbitExitAngle), inward.ToString());
	}

	[Theory]
	[InlineData(0.1f, "Planet1", "Planet2")]
	[InlineData(0.6f, "Planet3", null)]
	[InlineData(1.6f, "Planet2", "Planet3")]
	public void ASecondTapIsIgnoredInTheCooldownTakenFarFromTheTargetAndQueuedNearIt(float delay, string target, string next)
	{
		Host host = Play.Start("level1");
		host.Wait(3);
		host.Tap("Planet2");
		host.Wait(delay);
		host.Tap("Planet3");
		Assert.Equal(target, Ship.Instance.CurrentOrbitTarget.name);
		// Unity's bool conversion turns a missing next target into null for the comparison.
		Assert.Equal(next, Ship.Instance.NextOrbitTarget ? Ship.Instance.NextOrbitTarget.name : null);
	}

	[Theory]
	[InlineData("level1", 2)]
	[InlineData("hazards1", 0)]
	public void TheShipCarriesAsManyPassengersAsTheRescueHasBunnies(string scene, int capacity)
	{
		Play.Start(scene).Frame();
		int taken = 0;
		for (int i = 0; i < 3; i++)
			if (Ship.Instance.AddPassenger(Object.Instantiate(Scenes.ShipPassengerPrefab) as ShipPassenger)) taken++;
		Assert.Equal(capacity, taken);
		Assert.Equal(capacity, Ship.Instance.PassengerCount);
	}

	[Fact]
	public void APassengerLeftAgainDriftsItsWholeLifeBeforeItIsLost()
	{
		Host host = Play.Start("taxi1");
		host.Frame();
		ShipPassenger passenger = Object.Instantiate(Scenes.ShipPassengerPrefab) as ShipPassenger;
		for (int i = 0; i < 2; i++)
		{
			Ship.Instance.AddPassenger(passenger);
			passenger.Abandon();
			host.Wait(3);
		}
		// Six seconds after the first abandon the passenger is still active; 2.5 seconds later it
		// is lost.
		Assert.True(passenger.gameObject.active);
		host.Wait(2.5f);
		Assert.False(passenger.gameObject.active);
	}

	[Theory]
	[InlineData(false, "lost")]
	[InlineData(true, "Level Complete!")]
	public void EveryBunnyIsRequiredSoOneLostFailsTheRescueAndAllDeliveredCompleteIt(bool deliver, string message)
	{
		Host host = Play.Start("level1");
		host.Frame();
		// Both bunnies are picked up and rescued only when deliver is set; otherwise one is
		// killed.
		for (int i = 0; i < 2 && deliver; i++)
		{
			RescueManager.Instance.PickupBunny();
			RescueManager.Instance.RescueBunny();
		}
		if (!deliver) RescueManager.Instance.KillBunny("lost");
		host.Wait(0.5f);
		Assert.True(GameManager.Instance.Finished);
		Assert.Equal(message, Host.TextOf("Message"));
		// The count text is removed whether the rescue fails or completes.
		Assert.Null(Host.TextOf("BunnyCount"));
	}

	[Theory]
	[InlineData(5, 3, false)]
	[InlineData(5, 4, true)]
	[InlineData(0, 9, false)]
	public void AFailureCountsOnceAndOffersTheSkipAfterRetriesBeforeSkipInARow(int retriesBeforeSkip, int failedBefore, bool skip)
	{
		Host host = Play.Start("hazards1");
		PlayerPrefs.SetInt("levelFailedCount", failedBefore);
		GameManager.Instance.retriesBeforeSkip = retriesBeforeSkip;
		GameManager.Instance.SetFailed("mine", 0, 1);
		// The second failure is ignored: the count rises by one and the first message stays. The
		// cases trace as 3+1=4 below 5 gives no skip, 4+1=5 gives skip, and a limit of 0 with 10
		// failures still gives none.
		GameManager.Instance.SetFailed("heat", 0, 1);
		host.Wait(4);
		Assert.Equal(failedBefore + 1, PlayerPrefs.GetInt("levelFailedCount"));
		Assert.Equal("mine", Host.TextOf("Message"));
		Assert.Equal(skip, Host.TextOf("SkipSignpostText") == "Skip this level?");
		Assert.Equal(skip, Host.Find("NextButton") != null);
	}
}
