using UnityEngine;

/// <summary>
/// A menu button: a collider that FrontEnd presses when it is tapped. This plain kind opens the
/// screen named nextScreenName; the other kinds override OnPress.
/// </summary>
public class FrontEndButton : MonoBehaviour
{
	public string nextScreenName;

	public virtual void OnPress()
	{
		FrontEnd.Instance.ShowScreen(nextScreenName);
	}
}
