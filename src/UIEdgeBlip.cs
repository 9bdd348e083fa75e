/*
 * Keeps an arrow at the screen edge pointing toward this object while it is off screen. Awake
 * makes a private, inactive copy of the indicator prefab under this object. Each Update projects
 * the object to screen space and clamps it inside an edgeBuffer margin. If clamping happened, it
 * shows the copy at the clamped spot, turned toward the clamped side.
 */
using UnityEngine;

public class UIEdgeBlip : MonoBehaviour
{
	private GameObject m_offScreenIndicatorInstance;
	
	public float edgeBuffer = 20; // The distance in pixels from the screen edge that the off screen indicator will rest
	public float radius = 1; // The radial distance that the off screen indicator will be emitted
	
	public GameObject offScreenIndicator;
	
	private void Awake()
	{
		m_offScreenIndicatorInstance = GameObject.Instantiate(offScreenIndicator) as GameObject;
		m_offScreenIndicatorInstance.transform.parent = transform;
		m_offScreenIndicatorInstance.SetActiveRecursively(false);
	}

	private void Update()
	{
		if (!Camera.main)
		{
			return;
		}
		
		Vector3 screenPosition = Camera.main.WorldToScreenPoint(transform.position);
		// A point behind the camera projects mirrored, so both axes are flipped to place the arrow
		// on the side where the object actually lies.
		if (screenPosition.z < 0)
		{
			screenPosition.x = Screen.width - screenPosition.x;
			screenPosition.y = Screen.height - screenPosition.y;	
		}
		
		Vector3 indicatorPosition = screenPosition;
		// Only x and z of this offset matter: they set the arrow's heading below.
		Vector3 offsetPosition = new Vector3(0, m_offScreenIndicatorInstance.transform.localPosition.y, 0);
		
		// Clamp position on screen
		bool isOffScreen = false;
		if (indicatorPosition.x < edgeBuffer)
		{
			isOffScreen = true;
			indicatorPosition.x = edgeBuffer;
			offsetPosition.x = -radius;
		}
		else if (indicatorPosition.x > Screen.width - edgeBuffer)
		{
			isOffScreen = true;
			indicatorPosition.x = Screen.width - edgeBuffer;
			offsetPosition.x = radius;
		}
		
		if (indicatorPosition.y < edgeBuffer)
		{
			isOffScreen = true;
			indicatorPosition.y = edgeBuffer;
			offsetPosition.z = -radius;
		}
		else if (indicatorPosition.y > Screen.height - edgeBuffer)
		{
			isOffScreen = true;
			indicatorPosition.y = Screen.height - edgeBuffer;
			offsetPosition.z = radius;
		}
		
		
		if (isOffScreen)
		{
			// The heading is atan2(x, z) of the offset. Clamping only at the right edge gives
			// (radius, 0), or 90 degrees. The top-right corner gives 45.
			m_offScreenIndicatorInstance.SetActiveRecursively(true);
			
			// Rotate to face target
			m_offScreenIndicatorInstance.transform.eulerAngles = new Vector3(
				0,
				Mathf.Atan2(offsetPosition.x, offsetPosition.z) * Mathf.Rad2Deg,
				0);
			
			// The clamped pixel point goes back to world space at the projected depth, while the
			// arrow's current height is kept.
			Vector3 worldPosition = Camera.main.ScreenToWorldPoint(indicatorPosition);
			worldPosition.y = m_offScreenIndicatorInstance.transform.position.y;
			m_offScreenIndicatorInstance.transform.position = worldPosition;
		}
		else
		{
			m_offScreenIndicatorInstance.SetActiveRecursively(false);
		}
	}
}
