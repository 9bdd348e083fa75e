using UnityEngine;

/// <summary>
/// The class for passengers that are attached to spaceships. These can also
/// drift in space and can become standalone when dropped off or brought home.
/// </summary>
public class ShipPassenger : MonoBehaviour
{
	/// <summary>
	/// Instanced once in Awake and hidden until a destination is assigned.
	/// </summary>
	public UIDestinationIndicator	destinationIndicator;		// A prefab for the arrow that points from the ship to the destination
	public bool shielded;									// If true, then this passenger is immune to all damage
	public float driftLifeTime = 5.0f;						// How long before the passenger explodes when drifting
	public float cashReward;								// How much cash the passenger is worth
	public float timeReward;								// How much time reward is given
	public PooledEffect pickUpEffect;						// Effect when the bunny is picked up
	public PooledEffect dropOffEffect;						// Effect when the bunny is dropped off
	public PooledEffect zapEffect;							// Effect when the bunny is zapped (killed)
	public PooledEffect explodeEffect;						// Explode effect when the bunny shoots itself
	public PooledEffect implodeEffect;						// Implode effect when the bunny gets sucked up
	public PooledEffect driftEffect;						// Effect when the bunny is released and drifts in space
	
	public string layerWhenAttached = "Ship";				// What layer is the passenger when attached to a ship
	public string layerWhenDetached = "Default";			// What layer is the passenger when they drift in space
	public float layerSwitchDelayOnDetach = 1.0f;			// How long to wait before switching layers on detachment
		
	Ship m_owner;
	Passenger m_passenger;									// The attached passenger object
	
	OrbitTarget m_destination;								// The current destination
	UIDestinationIndicator	m_destinationIndicatorInstance;	// An instance of the destination indicator

	float m_detachedTimer = 0;								// Counter for how long since this passenger was detached (when drifting)	
	float m_driftExplodeTimer = 0;							// Counter for how long since we started drifting
	
	/// <summary>
	/// The data on this passenger
	/// </summary>
	public Passenger Passenger
	{
		get { return m_passenger; }
		set { m_passenger = value; }
	}
	
	/// <summary>
	/// Destination of this passenger
	/// </summary>
	public OrbitTarget Destination
	{
		get { return m_destination; }
		set
		{
			m_destination = value;
			// Assigning any destination re-shows the indicator, so set it only after the passenger
			// is picked up.
			if (m_destinationIndicatorInstance != null)
			{
				m_destinationIndicatorInstance.Destination = m_destination;
				m_destinationIndicatorInstance.gameObject.SetActiveRecursively(true);
			}
		}
	}
	
	/// <summary>
	/// Pick this passenger up. Moves the passenger to be a child of the given ship.
	/// </summary>
	/// <param name="owner">The ship to attch to</param>
	public void PickUp(Ship owner)
	{
		m_owner = owner;
		
		// Reactivates the object, which DropOff and Die deactivate.
		gameObject.SetActiveRecursively(true);
		
		if (RescueManager.Instance != null)
			RescueManager.Instance.PickupBunny();
		
		pickUpEffect.EnableEffect();
		
		// Clears drift momentum so the passenger does not keep moving while attached.
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		gameObject.layer = LayerMask.NameToLayer(layerWhenAttached);
	}
	
	/// <summary>
	/// Detach, this passenger from the ship.
	/// </summary>
	public void Abandon()
	{
		m_owner = null;
		
		// Hide the destination indicator
		if (m_destinationIndicatorInstance)
			m_destinationIndicatorInstance.gameObject.SetActiveRecursively(false);
		
		// A drift life of zero makes an abandoned passenger die as "lost" at once, with no drift
		// effect or drift velocity.
		if (driftLifeTime == 0)
		{
			Die("lost");
			return;
		}
		
		driftEffect.EnableEffect();
		
		// Random horizontal drift with Y held at zero; each of X and Z is in [-5, 5].
		rigidbody.velocity = new Vector3(Random.Range(-5f, 5f), 0, Random.Range(-5f, 5f));
		// Restarts the layer-switch delay and the drift life in FixedUpdate for this detachment.
		m_detachedTimer = 0;
		m_driftExplodeTimer = 0;
	}
	
	/// <summary>
	/// Drop off the passenger at a destination.
	/// </summary>
	public void DropOff()
	{
		// Rewards are granted before the object is deactivated.
		GameManager.Instance.AddCash(cashReward);
		GameManager.Instance.AddTime(timeReward);
		
		// Hide the destination indicator
		if (m_destinationIndicatorInstance)
			m_destinationIndicatorInstance.gameObject.SetActiveRecursively(false);
	
		if (RescueManager.Instance != null)
			RescueManager.Instance.RescueBunny();
		
		// Tell the passenger they have been dropped off
		m_passenger.DropOff(Ship.Instance.transform.position);
		
		gameObject.SetActiveRecursively(false);
		dropOffEffect.EnableEffect();
	}
	
	/// <summary>
	/// Kill this passenger for a certain reason
	/// </summary>
	/// <param name="reason">Why the passenger was killed (mine, friendly fire etc)</param>
	public void Die(string reason)
	{
		// Call the ship and tell it we are dead
		if (m_owner)
			m_owner.DestroyPassenger(this);
		
		// Hide the destination indicator
		if (m_destinationIndicatorInstance)
			m_destinationIndicatorInstance.gameObject.SetActiveRecursively(false);
		
		if (RescueManager.Instance != null)
			RescueManager.Instance.KillBunny(reason);
		
		gameObject.SetActiveRecursively(false);
		// Every death reason uses the explode effect.
		explodeEffect.EnableEffect();
	}
	
	#region Overrides
	
	/// <summary>
	/// Raises the collision enter event.
	/// </summary>
	/// <param name="collision">Collision.</param>
	void OnCollisionEnter(Collision collision)
	{
		if (!shielded)
		{
			// A drifting passenger is killed only by non-player ships; mines and hazards only
			// matter while it is carried.
			if (!m_owner)	// Only kill if we don't have an owner
			{
				Ship ship = collision.collider.GetComponent<Ship>();
				if (ship != null)
				{
					if (ship.isPlayer) return;
					Die("enemy");
					return;
				}
			}
			else
			{
				// Don't die if the player is invulnerable
				if (m_owner.Invulnerable) return;
				
				// If we hit a mine, kill this bunny
				Mine mine = collision.collider.GetComponent<Mine>();
				if (mine != null)
				{
					Die("mine");
					return;
				}
			
				// If we hit a hazard, kill this bunny
				DeathHazard hazard = collision.collider.GetComponent<DeathHazard>();
				if (hazard != null)
				{
					Die("hazard");
					return;
				}
			}
		}
	}
	
	/// <summary>
	/// Raises the trigger stay event.
	/// </summary>
	/// <param name="other">Other.</param>
	void OnTriggerStay(Collider other)
	{
		// Runs on every physics step while overlapping, so a fence that turns on while the
		// passenger is inside it still kills.
		if (!shielded)
		{
			// Don't die if the player is invulnerable
			if (m_owner && m_owner.Invulnerable) return;
			    
			// If we hit a planet atmosphere or magnetism field, then ignore it
			OrbitTarget orbit = other.GetComponent<OrbitTarget>();
			// Returns before the fence check, so a collider that also has an ElectricFence never
			// kills here.
			if (orbit != null)
			{
				return;
			}
			
			// If we hit an active electric fence, kill this bunny
			ElectricFence fence = other.GetComponent<ElectricFence>();
			if (fence != null)
			{
				if (fence.Active)
					Die("electricity");
			}
		}
	}

	/// <summary>
	/// Raises the awake event.
	/// </summary>
	void Awake()
	{
		// Create our destination indicator
		if (destinationIndicator)
		{
			// The indicator is a separate object and is not deactivated along with the passenger.
			m_destinationIndicatorInstance = Instantiate(destinationIndicator) as UIDestinationIndicator;
			m_destinationIndicatorInstance.gameObject.SetActiveRecursively(false);
		}
	
		// Force load the pick up effect
		pickUpEffect.CreateEffect(transform);
	}
	
	/// <summary>
	/// Raises the start event.
	/// </summary>
	void Start()
	{
		// If we have one of the indicators, then set its parent to the gmae manager

		if (m_destinationIndicatorInstance)
			m_destinationIndicatorInstance.transform.parent = GameManager.Instance.transform;
	
		dropOffEffect.CreateEffect(transform);
		zapEffect.CreateEffect(transform);
		explodeEffect.CreateEffect(transform);
		implodeEffect.CreateEffect(transform);
		driftEffect.CreateEffect(transform);
	}
	
	/// <summary>
	/// Raises the update event.
	/// </summary>
	void FixedUpdate()
	{
		// Only unowned (drifting) passengers count down; a carried passenger never dies of drift.
		if (!m_owner)
		{
			// Switch layers
			if (m_detachedTimer < layerSwitchDelayOnDetach)
			{
				m_detachedTimer += Time.fixedDeltaTime;
				// Switches layer once per detachment, e.g. a 1.0 second delay at a 0.02 fixed step
				// takes 50 steps.
				if (m_detachedTimer >= layerSwitchDelayOnDetach)
				{
					gameObject.layer = LayerMask.NameToLayer(layerWhenDetached);
				}
			}
			
			
			Debug.Log("No owner");
			// Counts up while there is no owner, and the passenger dies as "lost" when it reaches
			// driftLifeTime.
			m_driftExplodeTimer += Time.fixedDeltaTime;
			if (m_driftExplodeTimer >= driftLifeTime)
			{
				Die("lost");
				return;
			}
		}
	}
	
	#endregion // Overrides	
}
