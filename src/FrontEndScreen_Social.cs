using UnityEngine;

/// <summary>
/// Passes every transition event straight to the base screen with no changes.
/// </summary>
public class FrontEndScreen_Social : FrontEndScreen
{
	public override void OnTransitionIn()
	{
		// Call next transition event
		base.OnTransitionIn();
	}

	public override void OnTransitionFinished()
	{
		// Call next transition event
		base.OnTransitionFinished();
	}

	public override void OnTransitionOut()
	{
		// Call next transition event
		base.OnTransitionOut();
	}
	
	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////

	protected override void Start()
	{
		// Call next implementation
		base.Start();
	}
}
