using UnityEngine;

/// <summary>
/// Persistent link to the game center: posts level times to the leaderboard named after each
/// level, shows leaderboards, and reports the achievements placed under it, which it activates
/// for the length of each level. Ids come from bindings.
/// </summary>
public class SocialManager : MonoBehaviour
{
	public static SocialManager Instance;
	
	public SocialBindings bindings;
	public UIAchievementPopup achievementPopupPrefab;
	
	private Achievement[] m_achievements;
	
	public void LevelStarted()
	{
		foreach (Achievement achievement in m_achievements)
		{
			achievement.Activate();
		}
	}
	
	public void LevelEnded()
	{
		DeactivateAchievements();
	}
	
	public void CloseUI()
	{
		DeactivateAchievements();
	}
	
	/// <summary>
	/// Scores are whole hundredths of a second, so a time of 12.345 seconds posts 1235. Levels
	/// without a leaderboard post nothing.
	/// </summary>
	public void PostTime(string levelName, float time)
	{
		string leaderboardId = bindings.FindLeaderboardId(levelName);
		if (leaderboardId != null)
		{
			GameCenter.ReportScore(leaderboardId, (long)System.Math.Round(time * 100.0));
		}
	}
	
	public bool HasLeaderboard(string levelName)
	{
		return bindings.FindLeaderboardId(levelName) != null;
	}
	
	public void ShowLeaderboard(string levelName)
	{
		string leaderboardId = bindings.FindLeaderboardId(levelName);
		if (leaderboardId != null)
		{
			GameCenter.ShowLeaderboard(leaderboardId);
		}
	}
	
	/// <summary>
	/// Reports an earned achievement and shows its popup.
	/// </summary>
	public void ReportAchievement(Achievement achievement)
	{
		string achievementId = bindings.FindAchievementId(achievement.achievementName);
		if (achievementId != null)
		{
			GameCenter.ReportAchievement(achievementId);
		}
		
		UIAchievementPopup popup = Instantiate(achievementPopupPrefab) as UIAchievementPopup;
		popup.text.Text = achievement.achievementName;
	}
	
	private void DeactivateAchievements()
	{
		foreach (Achievement achievement in m_achievements)
		{
			achievement.Deactivate();
		}
	}
	
	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
		
		m_achievements = GetComponentsInChildren<Achievement>();
		bindings.ValidateAchievements(m_achievements);
	}
}
