using UnityEngine;

/// <summary>
/// Tilts the object to face the camera (GameSettings.CameraBillboardRotation) while keeping a
/// turn about the facing axis: the object's yaw when it starts, advanced by speed degrees per
/// second. Disabling it leaves the object's rotation to others.
/// </summary>
public class RotatingBillboard : MonoBehaviour
{
	public float speed = 0f;

	private float m_angle;

	private void Start()
	{
		m_angle = transform.eulerAngles.y;
	}

	private void LateUpdate()
	{
		m_angle += speed * Time.deltaTime;
		transform.rotation = GameSettings.Instance.CameraBillboardRotation * Quaternion.AngleAxis(m_angle, Vector3.up);
	}
}
