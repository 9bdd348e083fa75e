using UnityEngine;

/// <summary>
/// A trigger on an orbit target. Ship handles the jump to linkedWormHole; a hole with oneWay set
/// is removed with its exit after the player uses it. The goal hole of WormHoleGoal has no link:
/// the player flying into it completes the rescue.
/// </summary>
public class WormHole : MonoBehaviour
{
	public WormHole linkedWormHole;
	public OrbitTarget orbitTarget;
	public bool oneWay = false;
	public Effect teleportEffect = new Effect();

	void Start()
	{
		teleportEffect.PreloadEffect();
	}

	/// <summary>
	/// Plays the teleport effect at this hole and at its exit. The effects stand on their own, so
	/// they still play when one-way holes are removed straight after.
	/// </summary>
	public void ShowTeleportEffects()
	{
		teleportEffect.EnableEffect(transform.position, transform.rotation);
		linkedWormHole.teleportEffect.EnableEffect(linkedWormHole.transform.position, linkedWormHole.transform.rotation);
	}

	void OnTriggerEnter(Collider other)
	{
		if (WormHoleGoal.Instance && WormHoleGoal.Instance.wormHole == this)
		{
			Ship ship = other.GetComponent<Ship>();
			if (ship && ship.isPlayer)
			{
				RescueManager.Instance.EnterWormHole();
			}
		}
	}
}
