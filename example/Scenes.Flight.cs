using UnityEngine;

/// <summary>The flight levels: worm holes, hazards, pickups, and a rescue that can be lost.</summary>
public static partial class Scenes
{
	/// <summary>An object on a planet's orbit at an angle (degrees, clockwise from +Z seen from
	/// above), facing out from the planet; its right axis runs along the clockwise orbit.</summary>
	public static GameObject OnOrbit(string name, OrbitTarget planet, float angle)
	{
		Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.up);
		GameObject go = Obj(name, null, planet.transform.position + rotation * Vector3.forward * planet.distance);
		go.transform.rotation = rotation;
		return go;
	}

	/// <summary>A ball on a planet's orbit carrying a marker component (Mine, DeathHazard, Pickup, ...).</summary>
	public static T Ball<T>(string name, OrbitTarget planet, float angle, float radius, bool trigger) where T : Component
	{
		GameObject go = OnOrbit(name, planet, angle);
		Sphere(go, radius, trigger);
		return go.AddComponent<T>();
	}

	/// <summary>A fence across a planet's orbit: a thin trigger wall lying along the radius.</summary>
	public static T Fence<T>(string name, OrbitTarget planet, float angle) where T : Component
	{
		GameObject go = OnOrbit(name, planet, angle);
		Box(go, new Vector3(0.3f, 1, 3)).isTrigger = true;
		return go.AddComponent<T>();
	}

	/// <summary>A level with no manager of its own: the ship starts at (0,0,-8), next to Home.</summary>
	static LevelParts FlightLevel()
	{
		LevelParts level = BaseLevel(new Vector3(0, 0, -8));
		level.ship = PlayerShip(new Vector3(0, 0, -8));
		Planet(level, "Home", Vector3.zero, 4);
		return level;
	}

	/// <summary>Level 1 again, but the bunnies ride in bubbles wider than the ship, and a mine
	/// sits just outside Planet2's orbit: the ship slips past it, the bubble it tows does not.</summary>
	[Scene("bubbles1")]
	static void Bubbles1()
	{
		LevelParts level = RescueLevel(new Vector3(0, 0, 22), new Vector3(4, 0, 0), new Vector3(19, 0, 10));
		Planet(level, "Planet1", Vector3.zero, 4);
		OrbitTarget planet2 = Planet(level, "Planet2", new Vector3(15, 0, 10), 4);
		Planet(level, "Planet3", new Vector3(-15, 0, 15), 4);
		ShipPassenger bubble = Once("bubbleBunny", () =>
		{
			GameObject go = Obj("BubbleBunny");
			go.AddComponent<Rigidbody>();
			Sphere(go, 1, false);
			return go.AddComponent<ShipPassenger>();
		});
		foreach (Passenger bunny in Object.FindObjectsOfType(typeof(Passenger)) as Passenger[]) bunny.shipPassenger = bubble;
		GameObject mine = Obj("Mine", null, planet2.transform.position + Vector3.forward * 5.3f);
		Sphere(mine, 0.5f, false);
		mine.AddComponent<Mine>();
	}

	/// <summary>A hazard on each planet around Home; every one of them ends the level.</summary>
	[Scene("hazards1")]
	static void Hazards1()
	{
		LevelParts level = FlightLevel();
		Ball<Mine>("Mine", Planet(level, "MinePlanet", new Vector3(16, 0, 0), 3), 90, 0.5f, false);
		Ball<DeathHazard>("Asteroid", Planet(level, "RockPlanet", new Vector3(-16, 0, 0), 3), -90, 0.8f, false);
		Planet(level, "Sun", new Vector3(0, 0, 16), 3).gameObject.AddComponent<HeatVolume>().heat = 3;
		Fence<ElectricFence>("ElectricFence", Planet(level, "FencePlanet", new Vector3(12, 0, -12), 3), 135);
		Fence<LaserFence>("LaserFence", Planet(level, "LaserPlanet", new Vector3(-12, 0, -12), 3), -135);
		Ball<Missile>("Missile", Planet(level, "MissilePlanet", new Vector3(13, 0, 13), 3), 45, 0.5f, false);
		// A ship of another kind circling EnemyPlanet, on a layer the player's ship does not pass through.
		OrbitTarget enemyPlanet = Planet(level, "EnemyPlanet", new Vector3(-13, 0, 13), 3);
		GameObject enemy = OnOrbit("EnemyShip", enemyPlanet, -45);
		enemy.AddComponent<Rigidbody>();
		Sphere(enemy, 0.5f, false);
		AIShip ai = enemy.AddComponent<AIShip>();
		ai.initialOrbitTarget = enemyPlanet;
		ai.modelTransform = Obj("EnemyShipBody", enemy.transform, Vector3.zero).transform;
		// A creature at TailPlanet's centre whose tail lies across the planet's orbit.
		OrbitTarget tailPlanet = Planet(level, "TailPlanet", new Vector3(0, 0, -20), 3);
		ActorTail tail = Obj("Serpent", null, tailPlanet.transform.position).AddComponent<ActorTail>();
		tail.owner = tail.gameObject.AddComponent<Actor>();
		Ball<ActorTailSegment>("TailSegment", tailPlanet, 180, 0.5f, false).tail = tail;
	}

	/// <summary>The only planet collapses a few seconds in, with the ship on its orbit; the
	/// failure screen shows the level's own text for "blackhole".</summary>
	[Scene("blackhole1")]
	static void Blackhole1()
	{
		LevelParts level = BaseLevel(new Vector3(0, 0, -8));
		level.ship = PlayerShip(new Vector3(0, 0, -8));
		Planet(level, "DyingStar", Vector3.zero, 4).gameObject.AddComponent<TimedDeactivate>().duration = 4;
		UICenterText swallowed = Once("blackholeText", () =>
		{
			GameObject go = Obj("BlackholeText");
			go.layer = Layer(PauseLayer);
			UICenterText center = go.AddComponent<UICenterText>();
			center.text = Text("Swallowed", go.transform, new Vector3(0, 2, 5), "Swallowed by a black hole!");
			return center;
		});
		level.gameManager.customCenterTextPrefabs = new[] { new GameManager.CustomCenterTextPrefab { name = "blackhole", prefab = swallowed } };
	}

	static WormHole Hole(string name, OrbitTarget planet, float angle, bool oneWay)
	{
		WormHole hole = Ball<WormHole>(name, planet, angle, 0.8f, true);
		hole.orbitTarget = planet;
		hole.oneWay = oneWay;
		return hole;
	}

	static void Link(WormHole a, WormHole b)
	{
		a.linkedWormHole = b;
		b.linkedWormHole = a;
	}

	/// <summary>Home and Far are joined both ways; Gate's hole leads one way to Island.</summary>
	[Scene("wormholes1")]
	static void WormHoles1()
	{
		LevelParts level = FlightLevel();
		Link(Hole("Hole1", level.planets["Home"], -90, false), Hole("Hole2", Planet(level, "Far", new Vector3(24, 0, 8), 4), 0, false));
		Link(Hole("Hole3", Planet(level, "Gate", new Vector3(-16, 0, 8), 3), -90, true), Hole("Hole4", Planet(level, "Island", new Vector3(-16, 0, 30), 3), 0, true));
	}

	static Pickup PickupPrefab(string name, Pickup.Type type, string description)
	{
		return Once(name, () =>
		{
			GameObject go = Obj(name);
			Sphere(go, 0.75f, true);
			Pickup pickup = go.AddComponent<Pickup>();
			pickup.type = type;
			pickup.description = description;
			return pickup;
		});
	}

	static PickupSpawner Spawner(string name, OrbitTarget planet, float angle, Pickup prefab)
	{
		PickupSpawner spawner = OnOrbit(name, planet, angle).AddComponent<PickupSpawner>();
		spawner.orbitTarget = planet;
		spawner.prefab = prefab.gameObject;
		return spawner;
	}

	/// <summary>A shield before an electric fence, slow motion, a hat and a ship model, each on
	/// its own planet around Home; the level's music slows with the game.</summary>
	[Scene("pickups1")]
	static void Pickups1()
	{
		LevelParts level = FlightLevel();
		OrbitTarget shieldPlanet = Planet(level, "ShieldPlanet", new Vector3(16, 0, 0), 3);
		Pickup shield = Ball<Pickup>("Shield", shieldPlanet, 90, 0.75f, true);
		shield.type = Pickup.Type.Invulnerability;
		shield.amount = 3;
		Fence<ElectricFence>("ElectricFence", shieldPlanet, -90);
		Pickup slow = Ball<Pickup>("SlowMotion", Planet(level, "SlowPlanet", new Vector3(-16, 0, 0), 3), -90, 0.75f, true);
		slow.type = Pickup.Type.BulletTime;
		slow.amount = 0.5f;
		Spawner("HatSpawner", Planet(level, "HatPlanet", new Vector3(0, 0, 16), 3), 0, PickupPrefab("TopHatPickup", Pickup.Type.Hat, "tophat"));
		Spawner("ShipSpawner", Planet(level, "ShipPlanet", new Vector3(13, 0, 13), 3), 45, PickupPrefab("SaucerPickup", Pickup.Type.ShipModel, "saucer"));
		MusicTrack music = Obj("Music").AddComponent<MusicTrack>();
		music.layers = new[] { music.gameObject.AddComponent<AudioSource>() };
	}
}
