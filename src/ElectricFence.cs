using UnityEngine;

/// <summary>
/// A trigger that zaps actors and kills passengers while it is on. With offDuration above zero it
/// switches off and on in turn, and beam, when set, shows only while it is on.
/// </summary>
public class ElectricFence : MonoBehaviour
{
	public float onDuration = 2.0f;
	public float offDuration = 0.0f;		// Zero keeps the fence on
	public GameObject beam;

	private bool m_active = true;
	private float m_timer;

	public bool Active
	{
		get { return m_active; }
	}

	void FixedUpdate()
	{
		if (offDuration <= 0.0f)
		{
			return;
		}

		// Runs on the physics step, so the state changes in step with OnTriggerStay.
		m_timer += Time.fixedDeltaTime;
		float duration = m_active ? onDuration : offDuration;

		if (m_timer >= duration)
		{
			m_timer -= duration;
			m_active = !m_active;

			if (beam)
			{
				beam.SetActiveRecursively(m_active);
			}
		}
	}
}
