using System;
using UnityEngine;

/// <summary>
/// A chapter of a game mode: its levels and the game-mode star total that unlocks it.
/// </summary>
[Serializable]
public class ChapterData
{
	public string chapterName;
	public LevelData[] levels;
	public int starsToUnlock;
	
	/// <summary>
	/// Stars still to earn in this chapter, three per level less each level's rating; 4 levels
	/// rated 3, 2, 1 and 0 leave 6.
	/// </summary>
	public int CalculateStarsRemaining()
	{
		int starsRemaining = 0;
		foreach (LevelData level in levels)
		{
			starsRemaining += 3 - level.GetRating();
		}
		return starsRemaining;
	}
}
