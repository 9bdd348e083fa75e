/*
 * Runs a taxi mode. At Start it sets the timer and cash, collects every OrbitTarget, and creates
 * maxPassengers inactive passengers. Each time the spawn timer runs out, Update tries to spawn one
 * passenger on a shuffled orbit target that is within range of the ship, with a destination a set
 * distance away. It then releases inactive or distant passengers. In the pool array, indices below
 * m_passengerCount are live and the rest are free, and every swap keeps that split.
 */
using UnityEngine;
using System.Collections.Generic;

public class TaxiManager : MonoBehaviour
{
	public static TaxiManager Instance;
	public Passenger[] passengerPrefabs;
	public float initialTime = 60.0f;
	public float timeBetweenSpawns = 1.0f;

	public int maxPassengers = 6;

	public float spawnDistanceMin = 10.0f;
	public float spawnDistanceMax = 20.0f;
	
	public float despawnDistance = 40.0f;

	public float destinationDistanceMin = 40.0f;
	public float destinationDistanceMax = 60.0f;

	List<OrbitTarget> m_orbitTargets = new List<OrbitTarget>();
	Passenger[] m_passengers;
	int m_passengerCount;
	
	float m_spawnTimer;

	public void SpawnPassenger()
	{
		RandomiseOrbitTargets();

		// If there is room for more passengers...
		int spaceForPassengers = maxPassengers - (Ship.Instance.PassengerCount + m_passengerCount);
		if (spaceForPassengers > 0)
		{
			// Find a place to spawn and destination
			OrbitTarget spawnLocation = FindSpawnableOrbitTarget();
			if (spawnLocation)
			{
				OrbitTarget dest = FindDestinationOrbitTarget(spawnLocation);
				if (dest)
				{
					// Live passengers occupy indices below m_passengerCount; the next unused pooled
					// one whose bunny is not aboard the ship is swapped in after them.
					int free = m_passengerCount;
					while (IsAboard(m_passengers[free]))
					{
						free ++;
					}
					Passenger passenger = m_passengers[free];
					// E.g. with 2 live and a free entry found at 4, entry 4 moves to index 2, the
					// old index 2 moves to 4, and the count becomes 3.
					m_passengers[free] = m_passengers[m_passengerCount];
					m_passengers[m_passengerCount ++] = passenger;
					
					passenger.Location = spawnLocation;
					passenger.Destination = dest;
					
					float angle = Random.value * Mathf.PI * 2.0f;
					// Places the passenger on a circle of radius spawnLocation.distance around the
					// target, and the yaw on the next line turns it to face away from the centre.
					passenger.transform.position = spawnLocation.transform.position + new Vector3(Mathf.Sin(angle) * spawnLocation.distance, 0.0f, Mathf.Cos(angle) * spawnLocation.distance);
					passenger.transform.eulerAngles = new Vector3(0.0f, angle * Mathf.Rad2Deg, 0.0f);
					
					passenger.Spawn();
				}
			}
		}
	}

	void DespawnFarPassengers()
	{
		int i = 0;
		// i does not advance after a swap, because the entry swapped in from the end still needs
		// checking.
		while (i < m_passengerCount)
		{
			Passenger passenger = m_passengers[i];
			if (passenger.gameObject.active == false || Vector3.Distance(passenger.transform.position, Ship.Instance.transform.position) > despawnDistance)
			{
				// Reposition passenger at end of list and reduce count
				Passenger tmp = m_passengers[m_passengerCount - 1];
				m_passengers[m_passengerCount - 1] = passenger;
				m_passengers[i] = tmp;
				m_passengerCount --;
			}
			else
			{
				i ++;
			}
		}
	}

	OrbitTarget FindSpawnableOrbitTarget()
	{
		// Returns the first match in the shuffled order, so the choice among candidates is random;
		// returns null if no target qualifies.
		foreach (OrbitTarget orbitTarget in m_orbitTargets)
		{
			float distance = Vector3.Distance(orbitTarget.transform.position, Ship.Instance.transform.position);
			if (distance > spawnDistanceMin && distance < spawnDistanceMax && IsOrbitTargetOccupied(orbitTarget) == false)
			{
				return orbitTarget;
			}
		}
		return null;
	}

	OrbitTarget FindDestinationOrbitTarget(OrbitTarget location)
	{
		foreach (OrbitTarget orbitTarget in m_orbitTargets)
		{
			// The destination distance is measured from the spawn location, not from the ship.
			if (orbitTarget != location)
			{
				float distance = Vector3.Distance(orbitTarget.transform.position, location.transform.position);
				if (distance > destinationDistanceMin && distance < destinationDistanceMax && IsOrbitTargetOccupied(orbitTarget) == false)
				{
					return orbitTarget;
				}
			}
		}
		return null;
	}

	bool IsAboard(Passenger passenger)
	{
		for (int i = 0; i < Ship.Instance.PassengerCount; i ++)
		{
			if (Ship.Instance.Passengers[i].Passenger == passenger)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A target counts as occupied if any live passenger uses it as its location or its
	/// destination.
	/// </summary>
	bool IsOrbitTargetOccupied(OrbitTarget orbitTarget)
	{
		for (int i = 0; i < m_passengerCount; i ++)
		{
			Passenger passenger = m_passengers[i];
			if (passenger.Location == orbitTarget || passenger.Destination == orbitTarget)
			{
				return true;
			}
		}
		return false;
	}

	void RandomiseOrbitTargets()
	{
		// Randomise the order for fairness
		int count = m_orbitTargets.Count;
		// Fisher–Yates shuffle: the integer Random.Range excludes its maximum, so j is drawn from
		// i to count - 1.
		for (int i = 0; i < count; i ++)
		{
			OrbitTarget o = m_orbitTargets[i];
			int j = Random.Range(i, count);
			m_orbitTargets[i] = m_orbitTargets[j];
			m_orbitTargets[j] = o;
		}
	}

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		GameManager.Instance.SetTimer(initialTime);
		GameManager.Instance.SetCash(0.0f);

		m_orbitTargets.AddRange(FindObjectsOfType(typeof(OrbitTarget)) as OrbitTarget[]);
		
		m_passengers = new Passenger[maxPassengers];
		int prefabIndex = 0;
		for (int i = 0; i < maxPassengers; i ++)
		{
			m_passengers[i] = Instantiate(passengerPrefabs[prefabIndex]) as Passenger;
			m_passengers[i].gameObject.SetActiveRecursively(false);
			m_passengers[i].transform.parent = transform;
			// Prefabs are used in turn; with 2 prefabs and 6 slots the order is 0,1,0,1,0,1.
			prefabIndex = (prefabIndex + 1) % passengerPrefabs.Length;
		}
	}

	void Update()
	{
		if (!Ship.Instance)
			return;

		// The timer starts at zero, so the first Update with a ship spawns at once.
		m_spawnTimer -= Time.deltaTime;
		if (m_spawnTimer < 0.0f)
		{
			SpawnPassenger();
			DespawnFarPassengers();

			m_spawnTimer = timeBetweenSpawns;
		}
	}
}
