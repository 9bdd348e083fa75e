/*
 * A bunny that is picked up by the first AIShip to touch its trigger: a wrapped copy is parented
 * to that ship, the bunny deactivates and OnPickup listeners are told. After SetWorried, wahDelay
 * seconds later the normal sprite is swapped for the wah bunny and wah object.
 */
using UnityEngine;

public class IntroClockworkBunny : MonoBehaviour
{
	public delegate void SimpleDelegate();
	public SimpleDelegate OnPickup;
	
	public GameObject wrappedBunnyPrefab;
	public GameObject normalBunny;
	public GameObject wahBunny;
	public GameObject wahObject;
	public float wahDelay = 2.0f;
	
	bool m_pickedUp;
	bool m_worried;
	
	public void SetWorried()
	{
		normalBunny.GetComponent<AnimatedSprite>().PlayAnimation("worried");
		m_worried = true;
	}
	
	void OnTriggerStay(Collider other)
	{
		// OnTriggerStay fires on every frame of contact, so this flag limits the pickup to once.
		if (!m_pickedUp)
		{
			AIShip ship = other.GetComponent<AIShip>();
			if (ship)
			{
				// Wrap bunny
				GameObject wrapped = Instantiate(wrappedBunnyPrefab, ship.transform.position, ship.transform.rotation) as GameObject;
				wrapped.transform.parent = ship.transform;

				// Pick up
				m_pickedUp = true;
				gameObject.SetActiveRecursively(false);
				
				// Notify listeners
				if (OnPickup != null)
				{
					OnPickup();
				}
			}
		}
	}

	void Start()
	{
		normalBunny.SetActiveRecursively(true);
		wahBunny.SetActiveRecursively(false);
		wahObject.SetActiveRecursively(false);
	}
	
	void Update()
	{
		// The countdown uses wahDelay itself, so the swap happens on one frame only and the
		// configured delay is used up.
		if (m_worried && wahDelay > 0.0f)
		{
			wahDelay -= Time.deltaTime;
			if (wahDelay <= 0.0f)
			{
				normalBunny.SetActiveRecursively(false);
				wahBunny.SetActiveRecursively(true);
				wahObject.SetActiveRecursively(true);
			}
		}
	}
}
