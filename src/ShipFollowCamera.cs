using UnityEngine;

/// <summary>
/// The gameplay camera. Each LateUpdate it moves toward a point distance units back along its view
/// from the player ship (or from a camera volume the ship orbits the owner of), keeping its
/// rotation. Game time drives the follow, so it holds still while paused, when the pause screen
/// pans it with SetTargetFramed and BlendToExistingTargetPosition.
/// </summary>
public class ShipFollowCamera : MonoBehaviour
{
	public static ShipFollowCamera Instance;
	
	/// <summary>
	/// Kept on the point the camera follows, on the play plane.
	/// </summary>
	public Transform pivot;
	
	public float distance = 50.0f;
	public float followSpeed = 2.0f;
	public float boostFollowSpeed = 10.0f;
	public float boostTime = 1.0f;
	public float zoomSpeed = 1.0f;
	public float zoomSizeMin = 10.0f;
	public float zoomSizeMax = 60.0f;
	
	private CameraVolume[] m_cameraVolumes;
	private CameraVolume m_lastCameraVolume;
	private Vector3 m_targetPosition;
	private float m_boost;
	private float m_shakeMagnitude;
	private float m_shakeDuration;
	private float m_shakeTime;
	private Vector3 m_shakeOffset;
	
	public CameraVolume LastCameraVolume
	{
		get { return m_lastCameraVolume; }
	}
	
	/// <summary>
	/// Raises the follow speed toward boostFollowSpeed by boost (1 is the full boost), falling back
	/// to followSpeed over boostTime seconds of game time.
	/// </summary>
	public void BoostSpeed(float boost)
	{
		m_boost = boost;
	}
	
	/// <summary>
	/// Rattles the camera sideways by up to magnitude units, fading out over duration.
	/// </summary>
	public void Shake(float magnitude, float duration)
	{
		m_shakeMagnitude = magnitude;
		m_shakeDuration = duration;
		m_shakeTime = duration;
	}
	
	/// <summary>
	/// Clamps target so the point it looks at stays within the level, the extent of all orbit
	/// targets and their orbits grown by edgeBuffer, and keeps it for BlendToExistingTargetPosition.
	/// </summary>
	public void SetTargetFramed(ref Vector3 target, float edgeBuffer)
	{
		Vector3 focus = target + transform.forward * distance;
		
		OrbitTarget[] orbitTargets = FindObjectsOfType(typeof(OrbitTarget)) as OrbitTarget[];
		if (orbitTargets.Length > 0)
		{
			Vector3 first = orbitTargets[0].transform.position;
			float minX = first.x;
			float maxX = first.x;
			float minZ = first.z;
			float maxZ = first.z;
			foreach (OrbitTarget orbitTarget in orbitTargets)
			{
				Vector3 position = orbitTarget.transform.position;
				minX = Mathf.Min(minX, position.x - orbitTarget.distance);
				maxX = Mathf.Max(maxX, position.x + orbitTarget.distance);
				minZ = Mathf.Min(minZ, position.z - orbitTarget.distance);
				maxZ = Mathf.Max(maxZ, position.z + orbitTarget.distance);
			}
			focus.x = Mathf.Clamp(focus.x, minX - edgeBuffer, maxX + edgeBuffer);
			focus.z = Mathf.Clamp(focus.z, minZ - edgeBuffer, maxZ + edgeBuffer);
		}
		
		target = focus - transform.forward * distance;
		m_targetPosition = target;
	}
	
	/// <summary>
	/// Moves the fraction blend of the way to the target last set, and returns true once within
	/// threshold of it.
	/// </summary>
	public bool BlendToExistingTargetPosition(float blend, float threshold)
	{
		transform.position = Vector3.Lerp(transform.position, m_targetPosition, blend);
		return Vector3.Distance(transform.position, m_targetPosition) < threshold;
	}
	
	/// <summary>
	/// Takes GameInputManager's pinch delta, which is positive while the fingers move apart: that
	/// zooms in by shrinking the orthographic size.
	/// </summary>
	public void Zoom(float delta)
	{
		camera.orthographicSize = Mathf.Clamp(camera.orthographicSize - delta * zoomSpeed, zoomSizeMin, zoomSizeMax);
	}
	
	private Vector3 GetFocus()
	{
		if (Ship.Instance.InOrbit)
		{
			foreach (CameraVolume cameraVolume in m_cameraVolumes)
			{
				if (cameraVolume && cameraVolume.ownerOrbitTarget == Ship.Instance.CurrentOrbitTarget)
				{
					m_lastCameraVolume = cameraVolume;
					return cameraVolume.transform.position;
				}
			}
		}
		return Ship.Instance.transform.position;
	}
	
	void Awake()
	{
		Instance = this;
	}
	
	void Start()
	{
		m_cameraVolumes = FindObjectsOfType(typeof(CameraVolume)) as CameraVolume[];
		
		if (Ship.Instance)
		{
			transform.position = GetFocus() - transform.forward * distance;
		}
	}
	
	void LateUpdate()
	{
		if (!Ship.Instance)
		{
			return;
		}
		
		Vector3 focus = GetFocus();
		
		// The shake is taken off before following and put back after, so it never builds up.
		Vector3 position = transform.position - m_shakeOffset;
		
		float speed = Mathf.Lerp(followSpeed, boostFollowSpeed, m_boost);
		m_boost = Mathf.Max(0.0f, m_boost - Time.deltaTime / boostTime);
		position = Vector3.Lerp(position, focus - transform.forward * distance, speed * Time.deltaTime);
		
		// A sideways rattle that fades with the time left; it depends only on that time, so it
		// holds still while paused.
		m_shakeTime = Mathf.Max(0.0f, m_shakeTime - Time.deltaTime);
		m_shakeOffset = Vector3.zero;
		if (m_shakeTime > 0.0f)
		{
			float magnitude = m_shakeMagnitude * m_shakeTime / m_shakeDuration;
			m_shakeOffset = transform.right * (magnitude * Mathf.Sin(m_shakeTime * 60.0f));
		}
		
		transform.position = position + m_shakeOffset;
		
		if (pivot)
		{
			pivot.position = focus;
		}
	}
}
