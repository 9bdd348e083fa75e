using UnityEngine;

/// <summary>
/// Builds one button per level of a chapter at fixed locations, tracks the selected level and
/// unlocks levels one at a time as the star total allows.
/// </summary>
public class FrontEndScreen_LevelSelection : FrontEndScreen
{
	public FrontEndButton_SelectChapter chapterButton;
	
	public Transform[] buttonLocations;
	public FrontEndButton_SelectLevel selectLevelButtonPrefab;
	public FrontEndLevelLock levelLockPrefab;
	public GameObject levelUnlockEffectPrefab;
	public GameObject glowEffectPrefab;
	public GameObject effects;
	
	public UISignpostPopup tutorialLevelSignpost;
	
	private GameModeData m_gameModeData;
	private ChapterData m_chapterData;
	
	private FrontEndLevelSelectionUI m_ui;
	
	private GameObject m_glowEffectInstance;
	
	private FrontEndButton_SelectLevel[] m_buttonInstances;
	
	/// <summary>
	/// -1 means no level is selected; SelectedLevel then returns null and the first SelectLevel
	/// call never matches it.
	/// </summary>
	private int m_selectedLevel;
	private float m_unlockCheckTimer;
	private float m_inputUnlockTimer;
	
	public float unlockCheckDelay = 1.0f;
	public float unlockCheckInterval = 0.5f;
	public float effectScaleDuration = 0.5f;

	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////

	public ChapterData ChapterData
	{
		get { return m_chapterData; }
	}

	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////

	public override void OnTransitionIn()
	{
		// Set the name of the chapter
		m_ui.chapterNameText.Text = m_chapterData.chapterName;

		// Calculate the total stars for this chapter
		int numStars = m_chapterData.levels.Length * 3;
		// Star total is three per level, so a chapter of 4 levels with 5 stars remaining shows
		// "7/12".
		int starsRemaining = m_chapterData.CalculateStarsRemaining();
		m_ui.starCountText.Text = string.Format("{0}/{1}",
			numStars - starsRemaining, numStars);
	
		// Save our current chapter for other screens that need that info!
		PlayerPrefs.SetString("lastChapter", m_chapterData.chapterName);
	
		// Enlarge the chapter button
		iTween.ScaleTo(chapterButton.gameObject, Vector3.one * 0.75f, 1.5f);

		// Call the next OnTransitionIn function
		base.OnTransitionIn();
	}

	public override void OnTransitionFinished()
	{
		// Call the next OnTransitionFinished function
		base.OnTransitionFinished();

		// No last level, yet, we're looking at a chapter after all!
		PlayerPrefs.SetString("lastLevel", string.Empty);

		m_ui.Show();

		// Reset so the first tap on any level selects it instead of loading it.
		m_selectedLevel = -1;
		
		if (m_glowEffectInstance)
		{
			m_glowEffectInstance.transform.parent = transform;
			m_glowEffectInstance.SetActiveRecursively(false);
		}
		
		// Activate the effects
		effects.SetActiveRecursively(true);
		effects.transform.localScale = Vector3.one;
		iTween.ScaleFrom(effects, Vector3.zero, effectScaleDuration);
		
		// Buttons stay locked until the effects finish scaling in, so a tap can't land on a button
		// that is still growing.
		m_inputUnlockTimer = effectScaleDuration;
		
		foreach (FrontEndButton_SelectLevel buttonInstance in m_buttonInstances)
		{
			// Ratings are refreshed on every entry because they can change after playing a level.
			buttonInstance.SetRating(buttonInstance.level.GetRating());
		
			// Every button starts locked here; Update unlocks those without a lock object once the
			// input timer runs out.
			buttonInstance.locked = true;
			if (buttonInstance.lockObject)
			{
				buttonInstance.unlockedObject.SetActiveRecursively(false);
			}
		}
		
		// The first unlock check waits unlockCheckDelay seconds so the unlock effects play after
		// the screen has settled.
		m_unlockCheckTimer = unlockCheckDelay;
	}

	public override void OnTransitionOut()
	{
		// Call the previous OnTransitionOut function
		base.OnTransitionOut();
		
		// Hide the buttons
		foreach (FrontEndButton_SelectLevel buttonInstance in m_buttonInstances)
		{
			buttonInstance.gameObject.SetActiveRecursively(false);
		}
		
		// Hide the UI
		m_ui.Hide();
		
		// Deactivate the effects
		effects.SetActiveRecursively(false);
		
		// Deactivate the glow effect
		m_glowEffectInstance.SetActiveRecursively(false);
		
		// Cancel the unlock check timer
		m_unlockCheckTimer = 0.0f;
		
		// Reset the chapter button
		iTween.ScaleTo(chapterButton.gameObject, Vector3.one, 1.0f);
	}

	/// <summary>
	/// From a level button the selection stays where it is; otherwise the level with the lowest
	/// rating is picked, and on a tie the earliest one wins because the comparison is strict.
	/// </summary>
	public override FrontEndButton SelectNextButton(FrontEndButton currentButton)
	{
		// If our current button is a level button...
		if (currentButton is FrontEndButton_SelectLevel)
		{
			// A level button is returned unchanged, so stepping never moves between levels.
			return currentButton;
		}
		
		// Iterate over all our buttons to find which level has the lowest rating
		FrontEndButton_SelectLevel nextButton = null;
		int lowestRating = int.MaxValue;
		
		foreach (FrontEndButton_SelectLevel button in m_buttonInstances)
		{
			int rating = button.level.GetRating();
			if (rating < lowestRating)
			{
				lowestRating = rating;
				nextButton = button;
			}
		}
		
		// Return the next button
		return nextButton;
	}

	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////

	public void Setup(GameModeData gameModeData, ChapterData chapter)
	{
		// Save our screen name a chapter name
		screenName = chapter.chapterName;
	
		// Set our game mode data
		m_gameModeData = gameModeData;

		// Set our chapter!
		m_chapterData = chapter;

		// Setup the chapter button
		chapterButton.Setup(chapter);
		
		// Determine the number of buttons we need
		int numButtons = chapter.levels.Length;
		
		// Make sure this chapter has enough locations for it's levels!
		if (numButtons > buttonLocations.Length)
		{
			// Setup stops here, leaving any buttons from an earlier Setup in place.
			Debug.LogError("Not enough button locations (" + buttonLocations.Length +
				") for chapter: " + chapter.chapterName + " (needs " + numButtons + ")");
			return;
		}
		
		// Warn the user if we have any extra buttons
		if (numButtons < buttonLocations.Length)
		{
			Debug.LogWarning("Too many button locations (" + buttonLocations.Length +
				") for chapter: " + chapter.chapterName + " (only needs " + numButtons + ")");
		}
		
		// Cleanup any old instances
		if (m_buttonInstances != null)
		{
			foreach (FrontEndButton_SelectLevel buttonInstance in m_buttonInstances)
			{
				Destroy(buttonInstance.gameObject);
			}
		}
		
		// Create all our new instances
		m_buttonInstances = new FrontEndButton_SelectLevel[numButtons];
		
		int locationIndex = 0;
		// locationIndex always equals i, so buttons take locations in array order and extra
		// locations stay unused.
		for (int i = 0; i < numButtons; ++i, ++locationIndex)
		{
			// Get the location
			Transform location = buttonLocations[locationIndex];
			
			// Create an instance of the chapter button
			FrontEndButton_SelectLevel buttonInstance = Instantiate(
				selectLevelButtonPrefab, location.position, location.rotation) as FrontEndButton_SelectLevel;
			// Parenting under effects lets the scale-in on transition grow all buttons together.
			buttonInstance.transform.parent = effects.transform;
			buttonInstance.levelSelection = this;
			buttonInstance.levelIndex = i;

			// Setup the button
			buttonInstance.Setup(chapter.levels[i]);
			
			// Instantiate a lock if the level isn't unlocked & it's not the first one!
			if (levelLockPrefab && i > 0 &&
				!buttonInstance.level.Unlocked && !FrontEnd.Instance.unlockAll)
			{
				FrontEndLevelLock lockInstance = Instantiate(levelLockPrefab,
					buttonInstance.transform.position, buttonInstance.transform.rotation) as FrontEndLevelLock;
				lockInstance.transform.parent = buttonInstance.contentTransform;
				
				buttonInstance.lockObject = lockInstance;
				buttonInstance.locked = true;
			}
			
			// Disable the button
			buttonInstance.gameObject.SetActiveRecursively(false);
			
			// Save this instance out
			m_buttonInstances[locationIndex] = buttonInstance;
		}
		
		// Give the first signpost to the first button!
		if (tutorialLevelSignpost && numButtons > 0)
		{
			// Only the first level carries the tutorial signpost.
			m_buttonInstances[0].signpost = tutorialLevelSignpost;
		}
	}

	/// <summary>
	/// The first call with an index selects it and animates the ship; a second call with the same
	/// index loads that level's scene. silent is not read here.
	/// </summary>
	public void SelectLevel(int index, bool silent)
	{
		// Load the level if we're selecting the same one twice!
		if (m_selectedLevel == index)
		{
			FrontEnd.Instance.LoadLevel(m_buttonInstances[index].level.sceneName);
		}
		
		// Otherwise, we need a little bit of animation!
		else
		{
			m_selectedLevel = index;
			
			// Update the level description UI
			FrontEndButton_SelectLevel selectedButton = m_buttonInstances[index];
			
			// Move the glow effect instance to the target button
			m_glowEffectInstance.transform.position = selectedButton.contentTransform.position;
			m_glowEffectInstance.transform.rotation = selectedButton.contentTransform.rotation;
			m_glowEffectInstance.transform.parent = selectedButton.contentTransform;
			// Turning it off and on restarts the glow effect even when it was already active.
			m_glowEffectInstance.SetActiveRecursively(false);
			m_glowEffectInstance.SetActiveRecursively(true);
			
			// Hide the star count
			m_ui.starCount.SetActiveRecursively(false);
			
			// What level index is this?
			bool foundLevel = false;
			// The number is 1-based and counts across every chapter of the game mode, e.g. the
			// second level of a chapter after a 5-level chapter gets 7. If the level isn't found,
			// it ends one past the last level.
			int levelIndex = 1;
			foreach (ChapterData chapter in m_gameModeData.chapters)
			{
				foreach (LevelData level in chapter.levels)
				{
					if (level != selectedButton.level)
					{
						levelIndex++;
						continue;
					}
					
					foundLevel = true;
					break;
				}
				
				if (foundLevel) break;
			}
			
			// Update the UI
			m_ui.levelDescription.Show(selectedButton.level, levelIndex);
			
			// Transition the ship
			FrontEndShip.Instance.TransitionToLevel(selectedButton);
		}
	}
	
	public FrontEndButton_SelectLevel SelectedLevel
	{
		get
		{
			return m_selectedLevel >= 0 ? m_buttonInstances[m_selectedLevel] : null;
		}
	}

	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////

	protected void Awake()
	{
		// The glow is created once and moved between buttons; it rests under this screen while no
		// level is selected.
		m_glowEffectInstance = Instantiate(glowEffectPrefab) as GameObject;
		m_glowEffectInstance.transform.parent = transform;
		m_glowEffectInstance.SetActiveRecursively(false);
		
		effects.SetActiveRecursively(false);
	}

	protected override void Start()
	{
		// Cache off our front end interface
		m_ui = FrontEndLevelSelectionUI.Instance;
	}

	protected override void Update()
	{
		if (!LoadingScreen.Active)
		{
			// Check if our timer has tolled
			if (m_unlockCheckTimer > 0.0f)
			{
				m_unlockCheckTimer -= Time.deltaTime;
				if (m_unlockCheckTimer <= 0.0f)
				{
					// Only one level unlocks per check; after an unlock the timer restarts with
					// unlockCheckInterval so each unlock effect plays in turn. When nothing
					// unlocks, the timer stays at or below zero and checking stops.
					int starCount = m_gameModeData.CalculateStarCount();
					
					// Iterate over each level and check if any should be unlocked!
					foreach (FrontEndButton_SelectLevel levelButton in m_buttonInstances)
					{
						// starsToUnlock is compared with the star count of the whole game mode,
						// not only this chapter.
						if (!levelButton.level.Unlocked &&
							starCount >= levelButton.level.starsToUnlock)
						{
							Instantiate(levelUnlockEffectPrefab,
								levelButton.transform.position, levelButton.transform.rotation);
							levelButton.level.Unlocked = true;
							
							levelButton.locked = false;
							levelButton.unlockedObject.SetActiveRecursively(true);
							
							if (levelButton.lockObject)
							{
								Destroy(levelButton.lockObject.gameObject);
							}
							
							m_unlockCheckTimer = unlockCheckInterval;
							break;
						}
					}
				}
			}
			if (m_inputUnlockTimer > 0.0f)
			{
				m_inputUnlockTimer -= Time.deltaTime;
				if (m_inputUnlockTimer <= 0.0f)
				{
					foreach (FrontEndButton_SelectLevel levelButton in m_buttonInstances)
					{
						// Buttons whose lock is still present stay locked; the unlock check clears
						// them instead.
						if (levelButton.lockObject == null)
						{
							levelButton.locked = false;
						}
					}
				}
			}
		}
		
		// Call parent implementation
		base.Update();
	}

	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////

	protected void OnDrawGizmos()
	{
		Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 0.25f);
		foreach(Transform buttonLocation in buttonLocations)
		{
			Gizmos.DrawSphere(buttonLocation.position, 0.5f);
		}
	}
}
