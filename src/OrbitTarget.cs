using UnityEngine;

/// <summary>
/// A planet or other body that ships orbit. Taps find it by a raycast against its collider's
/// layer; an optional rigidbody makes it move and an optional Booster changes orbit speed.
/// </summary>
public class OrbitTarget : MonoBehaviour
{
	public float distance = 4.0f;			// Orbit radius in world units
	public bool invisible = false;			// Hidden targets cannot be picked or docked at
	public bool disallowOrbit = false;		// Ships may not pick this target
	public bool isDynamic = false;			// Moving target; ships recompute the dock point every step
}
