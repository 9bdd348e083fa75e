using UnityEngine;

/// <summary>
/// Sits on an OrbitTarget and speeds up or slows down ships orbiting it.
/// </summary>
public class Booster : MonoBehaviour
{
	public float speed;		// Tangential speed in units per second; positive pushes counter-clockwise
}
