/*
 * Destroys its game object duration seconds after each enable.
 */
using UnityEngine;

public class TimedDestroy : MonoBehaviour
{
	public float duration = 1.0f;
	
	void Destroy()
	{
		Destroy(gameObject);
	}

	void OnEnable()
	{
		Invoke("Destroy", duration);
	}
}
