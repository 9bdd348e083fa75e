/*
 * Keeps the wormhole hidden until RescueManager reports that no bunnies remain, then activates it
 * and makes its orbit target visible. Without a RescueManager it logs an error and deactivates
 * itself.
 */
using UnityEngine;

public class WormHoleGoal : MonoBehaviour
{
	public static WormHoleGoal Instance;

	public OrbitTarget orbitTarget;
	public WormHole wormHole;
	
	bool m_activated;
	
	void Awake()
	{
	  Instance = this;
	}

	void Start()
	{
		if (!RescueManager.Instance)
		{
			Debug.LogError("No rescue manager, disabling worm hole goal");
			gameObject.SetActiveRecursively(false);
		}
		
		wormHole.gameObject.SetActiveRecursively(false);
		m_activated = false;
	}
	
	void Update()
	{
		// m_activated makes the reveal happen only once, however long the count stays at zero.
		if (!m_activated && RescueManager.Instance.RemainingBunnyCount == 0)
		{
			m_activated = true;
			wormHole.gameObject.SetActiveRecursively(true);
			orbitTarget.invisible = false;
		}
	}
	
	void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "gizmo_puzzlegoal.png");
	}
}
