using UnityEngine;

/// <summary>
/// The chapter list of one game mode. Each level screen in chapters is set up with the game mode's
/// chapter of the same index, and its chapter button is what this screen shows.
/// </summary>
public class FrontEndScreen_ChapterSelection : FrontEndScreen
{
	public string gameModeName;
	public FrontEndScreen_LevelSelection[] chapters;

	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////

	protected override void Start()
	{
		base.Start();
		
		GameModeData gameModeData = FrontEnd.Instance.gameData.GetGameMode(gameModeName);
		
		// Level screens take the game mode's chapters in array order.
		for (int i = 0; i < chapters.Length; ++i)
		{
			chapters[i].Setup(gameModeData, gameModeData.chapters[i]);
		}
	}
}
