/*
 * Swaps this bunny for a wrapped copy, parented to the spider queen, once the queen has stayed in
 * this trigger longer than attachDelay. A separate timer switches on wahObject shortly after the
 * bunny first updates.
 */
using UnityEngine;

public class IntroSpiderWebBunny : MonoBehaviour
{
	public GameObject wrappedBunnyPrefab;
	public float attachDelay = 1.0f;
	public GameObject wahObject;
	
	bool m_spawned = false;
	float m_attachTimer = 0.0f;
	float m_wahDelay = 0.1f;

	void OnTriggerStay( Collider other )
	{
		if ( !m_spawned )
		{
			IntroOrbSpiderQueen spiderQueen = other.GetComponent<IntroOrbSpiderQueen>();
			if ( spiderQueen )
			{
				// The timer keeps its value when the queen leaves, so separate visits add up, and
				// the strict comparison means the total must pass attachDelay rather than just
				// reach it.
				m_attachTimer += Time.fixedDeltaTime;
				if ( m_attachTimer > this.attachDelay )
				{
					GameObject instance = Instantiate( this.wrappedBunnyPrefab, spiderQueen.transform.position, spiderQueen.transform.rotation ) as GameObject;
					instance.transform.parent = spiderQueen.transform;
					m_spawned = true;
					
					// Deactivating this object stops further trigger callbacks, and m_spawned also
					// blocks a second spawn.
					this.gameObject.SetActiveRecursively( false );
				}
			}
		}
	}

	void Update()
	{
		if ( m_wahDelay > 0.0f )
		{
			m_wahDelay -= Time.deltaTime;
			if ( m_wahDelay <= 0.0f )
			{
				this.wahObject.SetActiveRecursively( true );
			}
		}			
	}
}
