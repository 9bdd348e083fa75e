using UnityEngine;

/// <summary>
/// This class manages a camera viewport. This can be attached to the main camera, and will
/// be responsible for muting its rectangle based on various UI elements (such as Admob)
/// </summary>
public class CameraViewport : MonoBehaviour
{
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	protected virtual void Start()
	{
		AdjustForAdmob();
	}
	
	/// <summary>
	/// Adjust the camera rect so that it fits with Admob
	/// </summary>
	public void AdjustForAdmob()
	{
		if (AdMobManager.Instance && AdMobManager.Instance.AdShowing)
		{
			// We need to adjust the height down by the same proportion as Admob's height
			float factor = AdMobManager.Instance.Height / Screen.height;
			// Rect Y starts at the bottom, so a factor of 0.1 gives a height of 0.9 and leaves the
			// top tenth free for the ad.
			camera.rect = new Rect(0, 0, 1, 1 - factor);
		}
		else
		{
			camera.rect = new Rect(0, 0, 1, 1);
		}
	}
}
