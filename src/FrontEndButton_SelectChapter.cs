using UnityEngine;

/// <summary>
/// A chapter's button, owned by its level screen and shown on the chapter list. Pressing it opens
/// the chapter's level screen once the game mode has the chapter's starsToUnlock (the total at which
/// GameManager shows it unlocked); pressed on that screen it goes to nextScreenName (the chapter list).
/// </summary>
public class FrontEndButton_SelectChapter : FrontEndButton
{
	private GameModeData m_gameMode;
	private ChapterData m_chapter;

	public void Setup(GameModeData gameMode, ChapterData chapter)
	{
		m_gameMode = gameMode;
		m_chapter = chapter;
	}

	public override void OnPress()
	{
		// Level screens are named after their chapter (FrontEndScreen_LevelSelection.Setup).
		if (FrontEnd.Instance.CurrentScreen.screenName == m_chapter.chapterName)
		{
			base.OnPress();
		}
		else if (m_gameMode.CalculateStarCount() >= m_chapter.starsToUnlock)
		{
			FrontEnd.Instance.ShowScreen(m_chapter.chapterName);
		}
	}
}
