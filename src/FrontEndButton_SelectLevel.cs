using UnityEngine;

/// <summary>
/// A level's button on a level screen, made and filled in by FrontEndScreen_LevelSelection.Setup.
/// Pressing it while unlocked selects the level; pressing it again loads it. Its rating stars show
/// the level's best rating.
/// </summary>
public class FrontEndButton_SelectLevel : FrontEndButton
{
	public Transform contentTransform;
	public GameObject unlockedObject;
	public UIRatingStar[] ratingStars;
	
	public LevelData level;
	public bool locked;
	public FrontEndLevelLock lockObject;
	public FrontEndScreen_LevelSelection levelSelection;
	public int levelIndex;
	
	/// <summary>
	/// Shown while the button is active, until the button is first pressed.
	/// </summary>
	public UISignpostPopup signpost;

	public void Setup(LevelData levelData)
	{
		level = levelData;
	}

	public void SetRating(int rating)
	{
		for (int i = 0; i < ratingStars.Length; ++i)
		{
			if (i < rating)
			{
				ratingStars[i].SetState(UIRatingStar.State.PreviouslyCollected);
			}
			else
			{
				ratingStars[i].SetState(UIRatingStar.State.NotCollected);
			}
		}
	}

	public override void OnPress()
	{
		if (!locked)
		{
			if (signpost)
			{
				signpost.Hide(true);
			}
			
			// The first press selects the level, a second one loads it.
			levelSelection.SelectLevel(levelIndex, false);
		}
	}

	/////////////////////////////////////////////////////////////////////////

	// The level screen turns its buttons on when it has finished opening and off when it leaves.
	private void OnEnable()
	{
		if (signpost)
		{
			signpost.Show();
		}
	}

	private void OnDisable()
	{
		if (signpost)
		{
			signpost.Hide(false);
		}
	}
}
