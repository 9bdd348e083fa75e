/*
 * Starts a time trial by setting the timer and cash. Each frame it scans every Pickup and
 * completes the level once no Cash pickup remains.
 */
using UnityEngine;

public class TimeTrialManager : MonoBehaviour
{
	public static TimeTrialManager Instance;
	public float initialTime = 60.0f;

	void Start()
	{
		Instance = this;
        
		GameManager.Instance.SetTimer(initialTime);
		GameManager.Instance.SetCash(0.0f);
	}

	void Update()
	{
		if (GameManager.Instance.Finished)
			return;

		Pickup[] pickups = FindObjectsOfType(typeof(Pickup)) as Pickup[];

		foreach (Pickup p in pickups)
		{
			if (p.type == Pickup.Type.Cash)
			{
				// A single remaining cash pickup is enough to put off completion until a later
				// frame.
				return;
			}
		}

		GameManager.Instance.SetCompleted("Level Complete!", 0.0f, 0.0f);
	}
}
