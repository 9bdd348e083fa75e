using UnityEngine;

/// <summary>
/// A one-off effect played at a world position. Its single instance stands on its own, so it
/// outlives the object that played it. A null prefab means no effect.
/// </summary>
[System.Serializable]
public class Effect
{
	public GameObject prefab;

	private GameObject m_instance;

	public void PreloadEffect()
	{
		if (prefab && !m_instance)
		{
			m_instance = Object.Instantiate(prefab) as GameObject;
			m_instance.SetActiveRecursively(false);
		}
	}

	public void EnableEffect(Vector3 position, Quaternion rotation)
	{
		PreloadEffect();

		if (m_instance)
		{
			m_instance.transform.position = position;
			m_instance.transform.rotation = rotation;
			// Switching off first restarts an effect that is still playing.
			m_instance.SetActiveRecursively(false);
			m_instance.SetActiveRecursively(true);
		}
	}
}
