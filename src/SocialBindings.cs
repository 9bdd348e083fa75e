/*
 * Maps readable achievement and leaderboard names to platform-specific ids through
 * case-insensitive linear searches over serialized name-id pairs.
 */
using UnityEngine;
using System;
using Platform;

public class SocialBindings : MonoBehaviour
{
	[Serializable]
	public class AchievementNameId
	{
		public string name;
		public string id;
	};
	[Serializable]
	public class LeaderboardNameId
	{
		public string name;
		public string id;
	};

	public PlatformType platformType;
	public AchievementNameId[] achievementNameIds;
	public LeaderboardNameId[] leaderboardNameIds;

	public void ValidateAchievements(Achievement[] achievements)
	{
	}

	public string FindAchievementId(string achievementName)
	{
		foreach (AchievementNameId achievementNameId in achievementNameIds)
		{
			// Compare with ignoreCase true returns 0 on a case-insensitive match; when names
			// repeat, the first matching entry wins.
			if (string.Compare(achievementName, achievementNameId.name, true) == 0)
			{
				return achievementNameId.id;
			}
		}
		// Unlike FindLeaderboardId, a miss here is logged as an error before null is returned.
		Debug.LogError("No achievement id found for " + achievementName);
		return null;
	}
	public string FindLeaderboardId(string leaderboardName)
	{
		foreach (LeaderboardNameId leaderboardNameId in leaderboardNameIds)
		{
			if (string.Compare(leaderboardName, leaderboardNameId.name, true) == 0)
			{
				return leaderboardNameId.id;
			}
		}
		return null;
	}
}
