/*
 * A singleton holding the camera pitch. In Awake, it derives a billboard rotation and a facing
 * direction from the pitch, in play mode and edit mode alike.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GameSettings : MonoBehaviour {

	public static GameSettings Instance;
	
	public float cameraPitch = 60.0f;
	
	private Vector3 m_cameraFacingDirection;
	public Vector3 CameraFacingDirection {
		get { return m_cameraFacingDirection; }
	}
	private Quaternion m_cameraBillboardRotation;
	public Quaternion CameraBillboardRotation {
		get { return m_cameraBillboardRotation; }
	}
	
	void Awake()
	{
		Instance = this;
		// Computed only in Awake. For pitch 60, the billboard tilts -30° about X and the facing
		// direction is about (0, -0.87, 0.5), pointing forward and down.
		m_cameraBillboardRotation = Quaternion.Euler(Instance.cameraPitch - 90.0f, 0, 0);
		m_cameraFacingDirection = Quaternion.AngleAxis(Instance.cameraPitch, Vector3.right) * Vector3.forward;
	}
}
