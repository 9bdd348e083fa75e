using UnityEngine;

/// <summary>
/// Circles its orbit target at the target's orbit distance plus offset. Speed is in units per
/// second along the orbit; a positive speed increases currentAngle. The angle starts from where
/// the satellite is placed.
/// </summary>
public class Satellite : MonoBehaviour
{
	public OrbitTarget orbitTarget;
	public float offset = 0f;
	public float speed = 1f;
	public bool alignDirection = false;

	/// <summary>
	/// Radians about the Y axis, measured from the target's +Z towards +X, so the satellite sits
	/// at (sin, 0, cos) times the radius from the target.
	/// </summary>
	public float currentAngle;

	private void Start()
	{
		Vector3 direction = transform.position - orbitTarget.transform.position;
		currentAngle = Mathf.Atan2(direction.x, direction.z);
		UpdatePosition();
	}

	private void Update()
	{
		float radius = orbitTarget.distance + offset;
		currentAngle += speed / radius * Time.deltaTime;
		UpdatePosition();
	}

	private void UpdatePosition()
	{
		Vector3 direction = new Vector3(Mathf.Sin(currentAngle), 0f, Mathf.Cos(currentAngle));
		transform.position = orbitTarget.transform.position + direction * (orbitTarget.distance + offset);
		if (alignDirection)
		{
			// Faces along the orbit in the direction of travel; a speed of zero faces as positive.
			Vector3 tangent = new Vector3(direction.z, 0f, -direction.x) * Mathf.Sign(speed);
			transform.rotation = Quaternion.LookRotation(tangent);
		}
	}
}
