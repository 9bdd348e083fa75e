/*
 * Plays a single scream on the wrapped bunny. After screamDelay it shows the wah and scream
 * sprites in place of the normal one. After screamDuration it swaps back. Start must hide the
 * alternate sprites first. The timer is not reloaded after the second expiry, so the cycle runs
 * only once.
 */
using UnityEngine;

public class IntroSpiderWebBunnyWrapped : MonoBehaviour
{
	public GameObject normalSprite;
	public GameObject wahSprite;
	public GameObject screamSprite;
	
	public float screamDelay = 0.5f;
	public float screamDuration = 1.5f;
	
	float m_screamTimer;
	bool m_screamed = false;

	void Start()
	{
		m_screamTimer = this.screamDelay;
		this.wahSprite.SetActiveRecursively( false );
		this.screamSprite.SetActiveRecursively( false );
	}
	
	void Update()
	{
		if ( m_screamTimer > 0.0f )
		{
			m_screamTimer -= Time.deltaTime;
			if ( m_screamTimer <= 0.0f )
			{
				if ( !m_screamed )
				{
					m_screamed = true;
					this.wahSprite.SetActiveRecursively( true );
					this.screamSprite.SetActiveRecursively( true );
					this.normalSprite.SetActiveRecursively( false );
					m_screamTimer = this.screamDuration;
				}
				else
				{
					// The timer is already at or below zero here, so Update does nothing further
					// after this swap back.
					m_screamed = false;
					this.wahSprite.SetActiveRecursively( false );
					this.screamSprite.SetActiveRecursively( false );
					this.normalSprite.SetActiveRecursively( true );
				}
			}
		}
	}
}
