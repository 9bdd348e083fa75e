/*
 * Keeps an asteroid hidden until Launch. Launch sends it at speed toward its target orbit, or
 * straight ahead without one. Then it explodes on a timer, which disables the target and explodes
 * the ship if the ship is orbiting that target.
 */
using UnityEngine;

public class OutroAsteroid : MonoBehaviour
{
	public SoundEffect soundEffect;
	public OrbitTarget target;
	public float speed = 20.0f;
	public float timeToLive = 5.0f;
	public GameObject explodeEffect;

	public void Launch()
	{
		gameObject.SetActiveRecursively( true );
		if ( this.target )
		{
			Vector3 dir = target.transform.position - this.transform.position;				
			float dist = dir.magnitude;
			// Scaling by speed/dist gives a velocity of length speed, and timeToLive becomes the
			// travel time: 100 units at 20 per second arrive in 5 seconds.
			rigidbody.velocity = dir * (speed/dist);
			timeToLive = dist / speed;
		}
		else
		{
			rigidbody.velocity = this.transform.forward * speed;
		}
		soundEffect.PlaySound();
		this.Invoke( "Explode", timeToLive );
	}
	
	public void Explode()
	{
		if ( target )
		{
			target.gameObject.SetActiveRecursively( false );
			
			Ship ship = Ship.Instance;
			if ( ship && ship.InOrbit && ship.CurrentOrbitTarget == target )
				ship.Explode( "hazard", gameObject );
		}
		
		Instantiate( this.explodeEffect, this.transform.position, this.transform.rotation );
		Destroy( this.gameObject );
	}
	
	void Start()
	{
		gameObject.SetActiveRecursively( false );
	}
	
	void OnDrawGizmos() 
    {
		if ( this.target )
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawLine( this.transform.position, this.target.transform.position );
		}
	}
}
