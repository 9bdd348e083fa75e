using UnityEngine;

public class UIDestinationIndicator : MonoBehaviour
{
	private OrbitTarget m_destination;
	
	public float edgeBuffer = 20; // The distance in pixels from the screen edge that the off screen indicator will rest
	public float radius = 1; // The radial distance that the off screen indicator will be emitted
	
	public float onScreenScale = 0.5f; // The scale of the visible indicator
	public float offScreenScale = 1.0f; // The scale of the off screen indicator
	
	public GameObject offScreenIndicator;
	
	public OrbitTarget Destination
	{
		get
		{
			return m_destination;
		}
		set
		{
			m_destination = value;
			// Throws if assigned null, and Update also needs a destination before the first frame.
			transform.position = m_destination.transform.position;
		}
	}
	
	private void Update()
	{
		Vector3 waypointPosition = Camera.main.WorldToScreenPoint(m_destination.transform.position);
		// A point behind the camera projects mirrored, so it is flipped to point the marker the
		// right way.
		if (waypointPosition.z < 0)
		{
			waypointPosition.x = Screen.width - waypointPosition.x;
			waypointPosition.y = Screen.height - waypointPosition.y;	
		}
		
		Vector3 indicatorPosition = waypointPosition;
		// Keeps the indicator's own height and builds the direction on the ground plane, with
		// screen y mapped to world z.
		Vector3 offsetPosition = new Vector3(0, offScreenIndicator.transform.localPosition.y, 0);
		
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
			offScreenIndicator.SetActiveRecursively(true);
			
			// Rotate to face target
			offScreenIndicator.transform.localEulerAngles = new Vector3(
				0,
				Mathf.Atan2(offsetPosition.x, offsetPosition.z) * Mathf.Rad2Deg,
				0);
			
			// The screen z from the projection stays, so the marker is placed at the target's
			// depth before its height is restored.
			Vector3 worldPosition = Camera.main.ScreenToWorldPoint(indicatorPosition);
			worldPosition.y = offScreenIndicator.transform.position.y;
			offScreenIndicator.transform.position = worldPosition;
		}
		else
		{
			offScreenIndicator.SetActiveRecursively(false);
		}
	}
}
