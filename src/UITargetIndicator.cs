/*
 * Marks an orbit target: placed on the target, scaled by its orbit distance, with the rotation
 * indicator spinning in the orbit direction. A repeat Show for the same target and direction keeps
 * the angle and skips the show clip; otherwise the angle starts at the ship's bearing. LateUpdate
 * follows the target and deactivates the object once hidden and no animation plays.
 */
using UnityEngine;

public class UITargetIndicator : MonoBehaviour
{
	public Transform rotationIndicator;
	public AnimationClip showAnim;
	public AnimationClip hideAnim;
	public float rotationSpeed = 90;
	public Ship ship;
	
	bool m_showing;
	
	OrbitTarget m_orbitTarget;
	
	OrbitDirection m_orbitDirection;
	
	float m_rotation;
	
	public void Show(OrbitTarget orbitTarget, OrbitDirection orbitDirection, bool oneShot)
	{
		// If we're in a CutsceneCamera and it's not finished then don't show.
		if (CutsceneCamera.Instance != null && !CutsceneCamera.Instance.Finished)
			return;
		
		bool showing = m_showing && orbitTarget == m_orbitTarget && orbitDirection == m_orbitDirection;
		
		if (!showing)
		{
			var pos = ship.transform.position - orbitTarget.transform.position;
			
			// Atan2(z, x) gives the ship's angle around the target in the XZ plane; a ship
			// straight along +Z gives 90 degrees.
			m_rotation = Mathf.Atan2(pos.z, pos.x) * Mathf.Rad2Deg;
		}
		
		m_showing = true;
		
		transform.position = orbitTarget.transform.position;
		
		transform.localScale = new Vector3(orbitTarget.distance, 1.0f, orbitTarget.distance);
		
		gameObject.SetActiveRecursively(true);
		
		if (animation)
		{
			if (!showing)
			{
				animation.Play(showAnim.name);
				animation.Rewind();
			}
			
			// Stopping first clears a hide clip queued by an earlier one-shot before queuing it
			// again behind the current clip.
			if (oneShot && hideAnim)
			{
				animation.Stop(hideAnim.name);
				animation.PlayQueued(hideAnim.name);
			}
		}
		
		m_orbitTarget = orbitTarget;
		m_orbitDirection = orbitDirection;
	}
	
	public void Hide()
	{
		if (!m_showing) {
			return;
		}
		
		m_showing = false;
		
		if (hideAnim)
		{
			animation.CrossFade(hideAnim.name, 0.25f);
		}
		else
		{
			gameObject.SetActiveRecursively(false);
		}
	}
	
	void Start()
	{
		if (!m_showing)
		{
			gameObject.SetActiveRecursively(false);
		}
	}
	
	void LateUpdate()
	{
		if (m_orbitTarget)
		{
			transform.position = m_orbitTarget.transform.position;
			
			if (rotationIndicator)
			{
				var angle = rotationSpeed * Time.deltaTime;
				
				// Clockwise flips the indicator over and subtracts the angle, while the other way
				// adds it about -up; either way it turns rotationSpeed degrees per second.
				if (m_orbitDirection == OrbitDirection.Clockwise)
				{
					m_rotation -= angle;
					
					rotationIndicator.rotation = Quaternion.AngleAxis(180f, Vector3.right) * Quaternion.AngleAxis(m_rotation, Vector3.up);
				}
				else
				{
					m_rotation += angle;

					rotationIndicator.rotation = Quaternion.AngleAxis(m_rotation, -Vector3.up);
				}
			}
		}
		
		// Completes Hide: once the hide cross-fade ends and nothing plays, the object switches
		// off.
		if (!m_showing && !animation.isPlaying)
		{
			gameObject.SetActiveRecursively(false);
		}
	}
}
