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

	/// <summary>
	/// The game mode is the one of the front end's game data that holds the chapter.
	/// </summary>
	public void Setup(ChapterData chapter)
	{
		m_chapter = chapter;
		foreach (GameModeData gameMode in FrontEnd.Instance.gameData.gameModes)
		{
			if (System.Array.IndexOf(gameMode.chapters, chapter) >= 0)
			{
				m_gameMode = gameMode;
			}
		}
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
