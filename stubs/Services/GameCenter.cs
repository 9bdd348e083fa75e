// Stands in for the game center service (leaderboards and achievements).
// A plain stand-in: it talks to no server. It records each report and leaderboard request in the
// public lists below and logs it.
using System.Collections.Generic;
using UnityEngine;

public static class GameCenter
{
	public class Score
	{
		public string leaderboardId;
		public long value;
	}
	
	public static List<Score> ReportedScores = new List<Score>();
	public static List<string> ReportedAchievements = new List<string>();
	public static List<string> ShownLeaderboards = new List<string>();
	
	public static void ReportScore(string leaderboardId, long score)
	{
		Score reported = new Score();
		reported.leaderboardId = leaderboardId;
		reported.value = score;
		ReportedScores.Add(reported);
		Debug.Log("GameCenter: score " + score + " reported to " + leaderboardId);
	}
	
	public static void ReportAchievement(string achievementId)
	{
		ReportedAchievements.Add(achievementId);
		Debug.Log("GameCenter: achievement " + achievementId + " reported");
	}
	
	public static void ShowLeaderboard(string leaderboardId)
	{
		ShownLeaderboards.Add(leaderboardId);
		Debug.Log("GameCenter: showing leaderboard " + leaderboardId);
	}
}
