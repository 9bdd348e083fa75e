/*
 * Deactivates its game object duration seconds after the component is enabled; disabling the
 * component first cancels the pending deactivation.
 */
using UnityEngine;
using System.Collections;

public class TimedDeactivate : MonoBehaviour
{
	public float duration = 1.0f;
	public bool startEnabled = true;
	
	void Start()
	{
		if (!startEnabled)
		{
			// With startEnabled false, the timer waits until something enables the component
			// again.
			enabled = false;
		}
	}
	
	IEnumerator DeactivateCoroutine()
	{
		yield return new WaitForSeconds(duration);
		gameObject.SetActiveRecursively(false);
	}

	void OnEnable()
	{
		StartCoroutine(DeactivateCoroutine());
	}
	
	void OnDisable()
	{
		StopAllCoroutines();
	}
}
