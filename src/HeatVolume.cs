using UnityEngine;

/// <summary>
/// A trigger volume that heats actors inside it.
/// </summary>
public class HeatVolume : MonoBehaviour
{
	public float heat = 1.0f;		// Heat added per second
}
