/*
 * Counts stars picked up and selects the music layer by that count. ReachedGoal completes the
 * level once through GameManager; Instance is set in Start.
 */
using UnityEngine;

public class PuzzleManager : MonoBehaviour
{
	public static PuzzleManager Instance;
	
	public AudioClip[] levelCompleteSounds;
	
	private int m_starCount = 0;
	public int maxStars = 3;
		
	public void PickupStar()
	{
		m_starCount++;
		TriggerMusic(true);
	}
	
	public void ReachedGoal()
	{
		// Finished guards against completing twice.
		if(GameManager.Instance.Finished) {
			return;
		}
		// The sound is a random choice from levelCompleteSounds; the maximum delay means time
		// never slows after this finish.
		GameManager.Instance.PlaySound(levelCompleteSounds[UnityEngine.Random.Range(0, levelCompleteSounds.Length)]);
		GameManager.Instance.SetCompleted("Level Complete!", float.MaxValue, 0);
	}
	
	void TriggerMusic(bool syncTime)
	{
		if(MusicTrack.Instance) {
			MusicTrack.Instance.PlayLayer(m_starCount);
		}	
	}
	
	void Start()
	{
		Instance = this;
		
		TriggerMusic(true);
	}
}
