/*
 * Shows the end-of-level result. Setup writes the formatted level time, marks stars from earlier
 * attempts and schedules the reveal. Update then lights this attempt's stars one slot at a time on
 * real time, so the reveal also runs while scaled time is stopped. After the last slot it plays
 * the rating's sound once and, if the current level has a leaderboard, scales in the leaderboard
 * button.
 */
using UnityEngine;

public class UILevelRating : MonoBehaviour
{
	public static UILevelRating Instance;
	
	public float initialWaitTime = 1.5f;
	public float timeBetweenStars = 0.5f;
	
	public MultiText levelTimeText;
	
	public GameObject leaderboardButton;
	
	public UIRatingStar[] ratingStars;
	
	public AudioClip[] ratingSounds;
	
	private int m_currentRating;
	
	private int m_starIndex;
	
	private float m_starShowTime;
	
	private bool m_playedRatingSound;
	
	public void Setup(float levelTime, int currentRating, int bestRating)
	{
		levelTimeText.Text = StringFormatUtils.FormatTime(levelTime);
		
		m_currentRating = currentRating;
		
		for (int i = 0; i < ratingStars.Length; i++)
		{
			if (i < bestRating)
			{
				ratingStars[i].SetState(UIRatingStar.State.PreviouslyCollected);
			}
			else
			{
				ratingStars[i].SetState(UIRatingStar.State.NotCollected);
			}
		}
		
		// realtimeSinceStartup ignores Time.timeScale, so this delay elapses even while the game
		// is paused.
		m_starShowTime = Time.realtimeSinceStartup + initialWaitTime;
		
		leaderboardButton.SetActiveRecursively(false);
	}
	
	void Awake()
	{
		Instance = this;
	}
	
	void Update()
	{
		if (Time.realtimeSinceStartup >= m_starShowTime)
		{
			// Every slot costs one interval, even past the rating: with 3 stars and rating 1, the
			// sound waits for all three ticks.
			if (m_starIndex < ratingStars.Length)
			{
				if (m_starIndex < m_currentRating)
				{
					ratingStars[m_starIndex].SetState(UIRatingStar.State.CurrentlyCollected);
				}
				
				++m_starIndex;
				
				m_starShowTime = Time.realtimeSinceStartup + timeBetweenStars;
			}
			else if (!m_playedRatingSound)
			{
				// The sound index is the rating minus one, so rating 2 plays ratingSounds[1]; a
				// rating of zero or beyond the array plays nothing.
				if (m_currentRating > 0 && m_currentRating <= ratingSounds.Length && ratingSounds[m_currentRating - 1] != null)
				{
					GameManager.Instance.PlaySound(ratingSounds[m_currentRating - 1]);
				}
				
				m_playedRatingSound = true;
				
				
			if (GameManager.Instance.CurrentLevel != null && GameManager.Instance.CurrentLevel.HasLeaderboard())
					{
						leaderboardButton.SetActiveRecursively(true);
				iTween.ScaleFrom(leaderboardButton, Vector3.zero, 0.5f);
					}
			}
		}
	}
}
