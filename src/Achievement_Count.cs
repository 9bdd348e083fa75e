using UnityEngine;

/// <summary>
/// An achievement earned by counting its events up to goal. The count is kept across runs under
/// "achievement_" + achievementName and stops once the goal is reached.
/// </summary>
public class Achievement_Count : Achievement
{
	public int goal = 1;
	
	public void Increment()
	{
		string key = "achievement_" + achievementName;
		int count = PlayerPrefs.GetInt(key);
		if (count >= goal)
		{
			return;
		}
		
		count++;
		PlayerPrefs.SetInt(key, count);
		
		if (count >= goal)
		{
			SocialManager.Instance.ReportAchievement(this);
		}
	}
}
