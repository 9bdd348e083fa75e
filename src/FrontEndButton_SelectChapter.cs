using UnityEngine;

/// <summary>
/// A chapter's button, owned by its level screen and shown on the chapter list. Pressing it opens
/// the chapter's level screen; pressed on that screen it goes to nextScreenName (the chapter list).
/// </summary>
public class FrontEndButton_SelectChapter : FrontEndButton
{
	private ChapterData m_chapter;

	public void Setup(ChapterData chapter)
	{
		m_chapter = chapter;
	}

	public override void OnPress()
	{
		// Level screens are named after their chapter (FrontEndScreen_LevelSelection.Setup).
		if (FrontEnd.Instance.CurrentScreen.screenName == m_chapter.chapterName)
		{
			base.OnPress();
		}
		else
		{
			FrontEnd.Instance.ShowScreen(m_chapter.chapterName);
		}
	}
}
