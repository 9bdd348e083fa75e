/*
 * Shows a tutorial prompt while the ship sits in orbit around previousOrbitTarget with no next
 * target chosen, and hides it as soon as that stops being true. While shown, it listens to the
 * ship's boost event and spawns per-level feedback at the ship. After hintSignpostShowDelay
 * seconds it reveals the hint signposts. Hiding unsubscribes, hides the hints and deactivates this
 * object and both boost indicators.
 */
using UnityEngine;

public class IntroTapIndicator : MonoBehaviour
{
	public OrbitTarget previousOrbitTarget;
	public OrbitTarget orbitTarget;
	public UIGlowingPaw glowingPaw;
	public IntroBoostZoneIndicator boostIndicatorCW;
	public IntroBoostZoneIndicator boostIndicatorCCW;
	float connectionRadius = 2.0f;
	
	public GameObject[] boostLevelFeedback;
	public UISignpostPopup[] hintSignposts;
	public float hintSignpostShowDelay = 3.0f;
	
	bool m_showing = false;
	float m_showTimer = 0;
	
	void OnBoost( int level, bool barrelRolled )
	{
		// Boost levels past the end of the feedback array produce no effect, and level 0 uses the
		// first prefab.
		if ( level < boostLevelFeedback.Length )
		{
			Instantiate( boostLevelFeedback[level], Ship.Instance.transform.position, Quaternion.identity );
		}
	}
	
	void Show()
	{
		this.glowingPaw.Show();

		Ship.Instance.OnBoost += this.OnBoost;

		m_showTimer = 0f;
		m_showing = true;
	}

	void Hide()
	{
		this.glowingPaw.Hide();

		Ship.Instance.OnBoost -= this.OnBoost;
		m_showing = false;
		
		foreach ( UISignpostPopup hint in this.hintSignposts )
		{
			if ( hint )
				hint.Hide( false );
		}

		// Once this object is inactive its Update stops running, so the prompt does not come back
		// by itself.
		this.gameObject.active = false;
		this.boostIndicatorCW.gameObject.SetActiveRecursively( false );
		this.boostIndicatorCCW.gameObject.SetActiveRecursively( false );
	}

	void Update()
	{
		Ship ship = Ship.Instance;
		if ( !ship )
			return;
		
		if ( ship.InOrbit && ship.CurrentOrbitTarget == this.previousOrbitTarget && !ship.NextOrbitTarget )
		{
			if ( !m_showing )
			{
				Show();
			}

			// The timer stops advancing once it reaches the delay, so the signposts are shown once
			// per showing, and Show resets it.
			if ( this.hintSignposts.Length > 0 && m_showTimer < this.hintSignpostShowDelay ) 
			{
				m_showTimer += Time.deltaTime;
				if ( m_showTimer >= this.hintSignpostShowDelay )
				{
					foreach ( UISignpostPopup hint in this.hintSignposts )
					{
						if ( hint )
							hint.Show();
					}
				}
			}
		}
		else if ( m_showing )
		{
			Hide();
		}
	}
	
	protected virtual void OnDrawGizmosSelected()
	{
		OrbitTarget closest = GizmoUtils.SnapToClosestOrbitCenter( this.transform, this.orbitTarget, this.connectionRadius, false );
		if ( closest != this.orbitTarget )
		{
			this.orbitTarget = closest;
			GizmoUtils.MarkDirty( this );
		}
	}
}
