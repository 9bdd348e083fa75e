/*
 * Launches the linked asteroid when the player's ship enters this trigger, then disables itself. A
 * cyan gizmo links it to the asteroid.
 */
using UnityEngine;

public class OutroAsteroidTrigger : MonoBehaviour
{
	public OutroAsteroid asteroid;
	
	public void OnTriggerEnter( Collider other )
	{
		// detect ship
		if ( other.GetComponent<Ship>() == Ship.Instance )
		{
			// throw it
			asteroid.Launch();
			// disable
			gameObject.SetActiveRecursively( false );
		}
	}
	
	void OnDrawGizmos() 
    {
		if ( this.asteroid )
		{
			Gizmos.color = Color.cyan;
			Gizmos.DrawLine( this.transform.position, this.asteroid.transform.position );
		}
	}
}
