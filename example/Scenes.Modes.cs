using UnityEngine;

/// <summary>The other game modes: gobble, puzzle, time trial, taxi, and the orb spider's webs.</summary>
public static partial class Scenes
{
	/// <summary>A point on a planet's orbit, at an angle in degrees from +X towards +Z.</summary>
	static Vector3 OrbitPoint(OrbitTarget planet, float angle)
	{
		float a = angle * Mathf.Deg2Rad;
		return planet.transform.position + new Vector3(Mathf.Cos(a), 0, Mathf.Sin(a)) * planet.distance;
	}

	/// <summary>A pickup the ship collects by flying through it.</summary>
	static GameObject ModePickup(string name, Pickup.Type type, Vector3 position)
	{
		GameObject go = Obj(name, null, position);
		Sphere(go, 0.75f, true);
		go.AddComponent<Pickup>().type = type;
		return go;
	}

	static AudioClip[] LevelCompleteSounds { get { return new[] { new AudioClip { name = "LevelComplete" } }; } }

	/// <summary>Gobble: four collectables on the orbits of two planets, one of them placed by a
	/// pickup spawner, and cash, which is no collectable; the ship starts full of cargo.</summary>
	[Scene("gobble1")]
	static void Gobble1()
	{
		LevelParts level = BaseLevel(new Vector3(0, 0, -12));
		GobbleManager gobble = Obj("GobbleManager").AddComponent<GobbleManager>();
		gobble.counter = Counter(level);
		gobble.levelCompleteSounds = LevelCompleteSounds;
		OrbitTarget planet1 = Planet(level, "Planet1", Vector3.zero, 4);
		OrbitTarget planet2 = Planet(level, "Planet2", new Vector3(15, 0, 10), 4);
		ModePickup("Collectable1", Pickup.Type.Collectable, OrbitPoint(planet1, 0));
		ModePickup("Collectable2", Pickup.Type.Collectable, OrbitPoint(planet1, 180));
		ModePickup("Collectable3", Pickup.Type.Collectable, OrbitPoint(planet2, 0));
		ModePickup("Cash", Pickup.Type.Cash, OrbitPoint(planet1, 90));
		PickupSpawner spawner = Obj("CollectableSpawner", null, OrbitPoint(planet2, 180)).AddComponent<PickupSpawner>();
		spawner.prefab = Once("collectable", () => ModePickup("Collectable", Pickup.Type.Collectable, Vector3.zero));
		level.ship = PlayerShip(new Vector3(0, 0, -12));
		level.ship.cargoPrefab = ShipPassengerPrefab;
		level.ship.maxPassengers = 3;
	}

	/// <summary>Puzzle: the intro camera starts above the goal planet and glides to the ship's
	/// first planet; orbiting the goal completes the level.</summary>
	[Scene("puzzle1")]
	static void Puzzle1()
	{
		LevelParts level = BaseLevel(new Vector3(0, 0, -12));
		Obj("PuzzleManager").AddComponent<PuzzleManager>().levelCompleteSounds = LevelCompleteSounds;
		Planet(level, "Planet1", Vector3.zero, 4);
		Planet(level, "Planet2", new Vector3(15, 0, 10), 4);
		OrbitTarget goalPlanet = Planet(level, "GoalPlanet", new Vector3(0, 0, 20), 4);
		Obj("PuzzleGoal", null, goalPlanet.transform.position).AddComponent<PuzzleGoal>().orbitTarget = goalPlanet;

		GameObject intro = Obj("IntroCamera", null, new Vector3(0, 50, -12));
		intro.transform.rotation = Quaternion.Euler(90, 0, 0);
		Camera cam = intro.AddComponent<Camera>();
		cam.orthographicSize = 25;
		cam.cullingMask = level.mainCamera.cullingMask;
		intro.AddComponent<PuzzleIntroCamera>().height = 50;
		intro.AddComponent<CutsceneCamera>();
		level.ship = PlayerShip(new Vector3(0, 0, -12));
	}

	/// <summary>A taxi fare: a bunny waiting on an orbit; aboard, an arrow points to its destination.</summary>
	static Passenger Fare
	{
		get
		{
			return Once("fare", () =>
			{
				GameObject indicator = Obj("DestinationIndicator");
				UIDestinationIndicator destination = indicator.AddComponent<UIDestinationIndicator>();
				destination.offScreenIndicator = Obj("OffScreenArrow", indicator.transform, Vector3.zero);

				GameObject aboard = Obj("FareAboard");
				aboard.AddComponent<Rigidbody>();
				Sphere(aboard, 0.3f, false);
				aboard.AddComponent<ShipPassenger>().destinationIndicator = destination;

				GameObject go = Obj("Fare");
				Sphere(go, 0.75f, true);
				Passenger fare = go.AddComponent<Passenger>();
				fare.shipPassenger = aboard.GetComponent<ShipPassenger>();
				fare.cashReward = 10;
				fare.timeReward = 5;
				// A fare leaves the taxi at its destination: shown there, the ship orbiting through
				// it would take it aboard again.
				fare.showAtDestination = false;
				return fare;
			});
		}
	}

	/// <summary>Taxi: a row of planets 15 apart; fares wait 10 to 20 from the ship and go 25 to 35
	/// from where they wait.</summary>
	[Scene("taxi1")]
	static void Taxi1()
	{
		LevelParts level = BaseLevel(new Vector3(0, 0, -12));
		TaxiManager taxi = Obj("TaxiManager").AddComponent<TaxiManager>();
		taxi.passengerPrefabs = new[] { Fare };
		taxi.maxPassengers = 3;
		taxi.destinationDistanceMin = 25;
		taxi.destinationDistanceMax = 35;
		for (int i = 0; i < 5; i++) Planet(level, "Planet" + i, new Vector3(15 * i, 0, 0), 4);
		level.ship = PlayerShip(new Vector3(0, 0, -12));
	}

	static SpiderWeb SpiderWebPrefab
	{
		get
		{
			return Once("spiderWeb", () =>
			{
				GameObject go = Obj("SpiderWeb");
				SpiderWeb web = go.AddComponent<SpiderWeb>();
				web.endPoint = Obj("WebEnd", go.transform, Vector3.zero).transform;
				web.lineModel = Obj("WebLine", go.transform, Vector3.zero).transform;
				return web;
			});
		}
	}

	/// <summary>Spiders: the orb spider on the North planet spins a web to the South planet and
	/// walks it back and forth, across the way from Planet1 to Planet2; the ship is held by one
	/// web at most.</summary>
	[Scene("spiders1")]
	static void Spiders1()
	{
		LevelParts level = BaseLevel(new Vector3(-6, 0, -12));
		Obj("AISpiderWebNavGraph").AddComponent<AISpiderWebNavGraph>();
		Planet(level, "Planet1", Vector3.zero, 4);
		Planet(level, "Planet2", new Vector3(20, 0, 0), 4);
		OrbitTarget north = Planet(level, "North", new Vector3(10, 0, 12), 3);
		OrbitTarget south = Planet(level, "South", new Vector3(10, 0, -12), 3);

		GameObject go = Obj("OrbSpider", null, north.transform.position);
		go.AddComponent<Rigidbody>();
		Sphere(go, 0.5f, false);
		OrbSpider spider = go.AddComponent<OrbSpider>();
		spider.modelTransform = Obj("SpiderBody", go.transform, Vector3.zero).transform;
		spider.spiderWebPrefab = SpiderWebPrefab;
		spider.route = new[] { south, north };
		spider.moveSpeedMax = 4;
		spider.spinSpeedMax = 3;
		level.ship = PlayerShip(new Vector3(-6, 0, -12));
		level.ship.maxSpiderWebs = 1;
	}

	/// <summary>Time trial: cash on the orbits of two planets.</summary>
	[Scene("timetrial1")]
	static void TimeTrial1()
	{
		LevelParts level = BaseLevel(new Vector3(0, 0, -12));
		Obj("TimeTrialManager").AddComponent<TimeTrialManager>();
		OrbitTarget planet1 = Planet(level, "Planet1", Vector3.zero, 4);
		OrbitTarget planet2 = Planet(level, "Planet2", new Vector3(15, 0, 10), 4);
		ModePickup("Cash1", Pickup.Type.Cash, OrbitPoint(planet1, 90)).GetComponent<Pickup>().amount = 10;
		ModePickup("Cash2", Pickup.Type.Cash, OrbitPoint(planet2, 0)).GetComponent<Pickup>().amount = 10;
		ModePickup("Cash3", Pickup.Type.Cash, OrbitPoint(planet2, 180)).GetComponent<Pickup>().amount = 10;
		level.ship = PlayerShip(new Vector3(0, 0, -12));
	}
}
