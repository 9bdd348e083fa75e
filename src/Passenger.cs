/*
 * A passenger waiting at an orbit target. When the player ship touches it, a reusable
 * ShipPassenger carrying its rewards and destination is handed to the ship, and this object hides
 * if the ship accepts. DropOff shows it again beside the destination orbit. In the editor,
 * selecting it snaps it onto the nearest orbit ring.
 */
using UnityEngine;

public class Passenger : MonoBehaviour {
	
	private const float GizmoSnapDistance = 2f;
	
	public float orbitOffsetDistance = 0.25f;
	public float dropOffInsetDistance = 0.5f;
	
	public ShipPassenger shipPassenger;
	private ShipPassenger m_shipPassengerInstance;
	
	public float cashReward = 5;
	public float timeReward = 2;
	
	public GameObject shieldObject;
	public bool singlePassengerOnly;
	
	private OrbitTarget m_location;
	public OrbitTarget Location {
		get { return m_location; }
		set { m_location = value; }
	}
	
	private OrbitTarget m_destination;
	public OrbitTarget Destination {
		get { return m_destination; }
		set { m_destination = value; }
	}
	
	public bool showAtDestination = true;
	
	public void Spawn()
	{
		gameObject.SetActiveRecursively(true);
	}
	
	public void Abandon(Vector3 position)
	{
		transform.position = position;
		gameObject.SetActiveRecursively(true);
	}
	
	public void DropOff(Vector3 position)
	{
		// Places the passenger inside the destination ring, facing outward, at
		// destination.distance minus the inset; for example 3 − 0.5 = 2.5 from the center. The
		// destination is then cleared, so a repeat call does nothing.
		if(showAtDestination && m_destination) {
			Vector3 direction = position - m_destination.transform.position;
			direction.y = 0;
			float distance = m_destination.distance - dropOffInsetDistance;
			Vector3 targetPosition = direction.normalized * distance;
			transform.position = m_destination.transform.position + targetPosition;
			transform.rotation = Quaternion.LookRotation(targetPosition);
			
			gameObject.SetActiveRecursively(true);
			
			RotatingBillboard rotatingBillboard = GetComponent<RotatingBillboard>();
			if(rotatingBillboard) {
				rotatingBillboard.enabled = false;
			}
			
			if(shieldObject) {
				shieldObject.SetActiveRecursively(false);
			}
			
			iTween.PunchScale(gameObject, Vector3.one, 1.0f);
			m_destination = null;
		}		
	}
	
	void Awake()
	{
		// One ShipPassenger is made per passenger and reused on each pickup.
		m_shipPassengerInstance = Instantiate(shipPassenger) as ShipPassenger;
		m_shipPassengerInstance.gameObject.SetActiveRecursively(false);
	}
	
	void Start()
	{
		// Parented in Start because GameManager.Instance is only set in GameManager's Awake.
		m_shipPassengerInstance.transform.parent = GameManager.Instance.transform;
	}
	
	void OnTriggerEnter(Collider other)
	{
		Ship ship = other.GetComponent<Ship>();
		if(ship && ship.isPlayer) {
			// A single-only passenger boards only an empty ship.
			if(!singlePassengerOnly || ship.PassengerCount == 0) {
				m_shipPassengerInstance.Passenger = this;
				m_shipPassengerInstance.Destination = m_destination;
				m_shipPassengerInstance.cashReward = cashReward;
				m_shipPassengerInstance.timeReward = timeReward;
				// The passenger hides only if the ship accepts it.
				if(ship.AddPassenger(m_shipPassengerInstance)) {
					gameObject.SetActiveRecursively(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Editor-only snapping. The chosen target has the smallest signed distance to its ring, which
	/// is negative inside the ring, with a limit of 2. For example, 4 units from a 3-unit ring
	/// gives 1, so the passenger moves to 3.25. With no match, it is only flattened to y = 0.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		if(Application.isPlaying || !enabled) {
			return;
		}
		
		OrbitTarget closestTarget = null;
		float snapDistance = GizmoSnapDistance;
		OrbitTarget[] orbitTargets = FindObjectsOfType(typeof(OrbitTarget)) as OrbitTarget[];
		foreach(OrbitTarget orbitTarget in orbitTargets) {
			if(orbitTarget.invisible) {
				continue;
			}
			
			float distanceFromCenter = (orbitTarget.transform.position - transform.position).magnitude;
			float distanceFromOrbit = distanceFromCenter - orbitTarget.distance;
			if(distanceFromOrbit < snapDistance) {
				snapDistance = distanceFromOrbit;
				closestTarget = orbitTarget;
			}		
		}
		
		if(closestTarget) {
			Vector3 direction = transform.position - closestTarget.transform.position;
			direction.y = 0;
			direction.Normalize();
	
			transform.position = closestTarget.transform.position + direction * (closestTarget.distance + orbitOffsetDistance);
		}
		else {
			Vector3 position = transform.position;
			position.y = 0;
			transform.position = position;			
		}
		transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
	}
}
