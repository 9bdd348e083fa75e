using UnityEngine;

/// <summary>
/// Frames a group of orbit targets: while the player orbits ownerOrbitTarget, the follow camera
/// looks at this object's position instead of the ship.
/// </summary>
public class CameraVolume : MonoBehaviour
{
	public OrbitTarget ownerOrbitTarget;
	public OrbitTarget[] linkedOrbitTargets;
	
	public OrbitTarget[] LinkedOrbitTargets
	{
		get { return linkedOrbitTargets; }
	}
}
