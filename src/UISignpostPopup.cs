/*
 * Hint popup that Show may refuse: it stays hidden if its key is saved, the ignoreIf rule matches
 * or requiredUnlock is unmet; otherwise it activates and plays the show clip. Hide(true) saves the
 * key so it never returns. The hide clip's event calls OnFinishedHide to deactivate it, and Awake
 * collapses content and deactivates it unless Show already ran.
 */
using UnityEngine;

public class UISignpostPopup : MonoBehaviour
{
	public Transform content;
	public SpriteText text;
	public AnimationClip showAnimation;
	public AnimationClip hideAnimation;
	public Requirement requiredUnlock;
	public string requiredUnlockString;
	public IgnoreIf ignoreIf;
	public string ignoreIfString;
	public string key;
	
	private bool m_showing;
	
	public bool Showing
	{
		get
		{
			return m_showing;
		}
	}

	public void Show()
	{
		if (!string.IsNullOrEmpty(key) && PlayerPrefs.HasKey(key))
		{
			return;
		}
		
		// Progress comes from the front end when it exists, else from the game manager.
		GameData gameData = FrontEnd.Instance ? FrontEnd.Instance.gameData : GameManager.Instance.data;
		
		switch (ignoreIf)
		{
		case IgnoreIf.HasStar:
			if (gameData.gameModes[0].CalculateStarCount() > 0)
			{
				return;
			}
			break;
		case IgnoreIf.KeyExists:
			if (PlayerPrefs.HasKey(ignoreIfString))
			{
				return;
			}
			break;
		// Counts each pass of this check and refuses from the sixth, so the hint shows at most
		// five times; the count still rises when requiredUnlock then blocks.
		case IgnoreIf.ShownAFewTimes:
			if (PlayerPrefs.GetInt(ignoreIfString) >= 5)
			{
				return;
			}
			
			PlayerPrefs.SetInt(ignoreIfString, PlayerPrefs.GetInt(ignoreIfString) + 1);
			break;
		}
		
		switch (requiredUnlock)
		{
		case Requirement.Hat:
			// Needs at least two unlocked hats; the ship case below is the same.
			if (gameData.NumUnlockedHats <= 1)
			{
				return;
			}
			break;
		case Requirement.Ship:
			if (gameData.NumUnlockedShips <= 1)
			{
				return;
			}
			break;
		case Requirement.Key:
			if (!PlayerPrefs.HasKey(requiredUnlockString))
			{
				return;
			}
			break;
		}
		
		m_showing = true;
		
		gameObject.SetActiveRecursively(true);
		
		animation.Play(showAnimation.name);
	}

	public void Hide(bool completed)
	{
		if (gameObject.active)
		{
			animation.Play(hideAnimation.name);
		}
		
		m_showing = false;
		
		if (completed && !string.IsNullOrEmpty(key))
		{
			PlayerPrefs.SetInt(key, 1);
		}
	}
	
	/// <summary>
	/// Called by animation event.
	/// </summary>
	public void OnFinishedHide()
	{
		gameObject.SetActiveRecursively(false);
	}
	
	private void Awake()
	{
		content.localScale = Vector3.zero;
		
		if (!m_showing)
		{
			gameObject.SetActiveRecursively(false);
		}
	}
	
	public enum IgnoreIf
	{
		None,
		HasStar,
		KeyExists,
		ShownAFewTimes
	}
	
	public enum Requirement
	{
		None,
		Hat,
		Ship,
		Key
	}
}
