using UnityEngine;

/// <summary>
/// An achievement that listens for its events only while active. SocialManager activates its
/// achievements for the length of each level.
/// </summary>
public class Achievement : MonoBehaviour
{
	/// <summary>
	/// Looked up in SocialBindings for the game-center id, and shown in the popup.
	/// </summary>
	public string achievementName;
	
	public void Activate()
	{
		OnActivate();
	}
	
	public void Deactivate()
	{
		OnDeactivate();
	}
	
	protected virtual void OnActivate()
	{
	}
	
	protected virtual void OnDeactivate()
	{
	}
}
