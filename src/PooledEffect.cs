using UnityEngine;

/// <summary>
/// An effect made once under a parent and switched on and off in place. A null prefab means no
/// effect, and every call then does nothing.
/// </summary>
[System.Serializable]
public class PooledEffect
{
	public GameObject prefab;

	private GameObject m_instance;

	public void CreateEffect(Transform parent)
	{
		if (prefab && !m_instance)
		{
			m_instance = Object.Instantiate(prefab, parent.position, parent.rotation) as GameObject;
			m_instance.transform.parent = parent;
			m_instance.SetActiveRecursively(false);
		}
	}

	public void EnableEffect()
	{
		if (m_instance)
		{
			// Switching off first restarts an effect that is still playing.
			m_instance.SetActiveRecursively(false);
			m_instance.SetActiveRecursively(true);
		}
	}

	public void DisableEffect()
	{
		if (m_instance)
		{
			m_instance.SetActiveRecursively(false);
		}
	}

	public bool IsEffectEnabled()
	{
		return m_instance && m_instance.active;
	}
}
