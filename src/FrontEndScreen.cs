using UnityEngine;

/// <summary>
/// Base of the menu screens. FrontEnd calls OnTransitionOut on the screen it leaves, OnTransitionIn
/// on the one it opens and OnTransitionFinished once the switch is done; the base does nothing in
/// them, so subclasses chain to it freely. screenName finds the screen and names the ship's
/// animation clips, which play only for screens with animateShip.
/// </summary>
public class FrontEndScreen : MonoBehaviour
{
	public string screenName;
	public bool animateShip = false;

	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////

	public virtual void OnTransitionIn()
	{
	}

	public virtual void OnTransitionFinished()
	{
	}

	public virtual void OnTransitionOut()
	{
	}

	/// <summary>
	/// Picks the button the "Launch" key presses, given the one last pressed on this screen (null
	/// for none). A screen without an order has nothing to pick.
	/// </summary>
	public virtual FrontEndButton SelectNextButton(FrontEndButton currentButton)
	{
		return null;
	}

	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}
}
