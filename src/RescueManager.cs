/*
 * Tracks bunny counts for a rescue level and turns them into counter text, music progress and
 * level success or failure through GameManager. At Start it counts every Passenger in the scene.
 * Other scripts reach it through the static Instance set in Awake. EnterWormHole completes the
 * level directly, without checking the counts.
 */
using UnityEngine;

public class RescueManager : MonoBehaviour
{
  public static RescueManager Instance;
  public UICounter counter;
  public AudioClip[] levelCompleteSounds;

  /// <summary>
  /// Starts equal to the total and goes down only when a bunny is rescued.
  /// </summary>
  int m_requiredBunnyCount;
  int m_heldBunnyCount;
  int m_rescuedBunnyCount;
  int m_killedBunnyCount;
  int m_totalBunnyCount;

  public int TotalBunnyCount { get { return m_totalBunnyCount; } } 
  /// <summary>
  /// Counts bunnies not yet picked up, rescued or killed; zero means every bunny left alive is
  /// aboard or delivered.
  /// </summary>
  public int RemainingBunnyCount { get { return m_totalBunnyCount - m_heldBunnyCount - m_rescuedBunnyCount - m_killedBunnyCount; } }

	public void PickupBunny()
	{
		m_heldBunnyCount ++;
		TriggerMusic(true);
    UpdateCounter();
	}

	public void DropBunny()
	{
		m_heldBunnyCount --;
		TriggerMusic(true);
	}

	public void RescueBunny()
	{
		m_rescuedBunnyCount ++;
		m_requiredBunnyCount --;
		m_heldBunnyCount --;
		
		// Completion happens once no bunny is left unpicked, even if others are still held aboard.
		if (RemainingBunnyCount <= 0)
		{
		  counter.gameObject.SetActiveRecursively(false);
      GameManager.Instance.PlaySound(levelCompleteSounds[Random.Range(0, levelCompleteSounds.Length)]);
			GameManager.Instance.SetCompleted("Level Complete!", float.MaxValue, 0.0f);
		}
		else
		{
      UpdateCounter();
		}
	}

	public void KillBunny(string reason)
	{
		// After the level has finished, deaths are no longer counted.
		if (GameManager.Instance.Finished)
			return;

		m_killedBunnyCount ++;

		// Required equals total minus rescued, and remaining also subtracts held and killed, so
		// this holds after any kill; e.g. total 4, one rescued, one killed, none held gives
		// required 3 against remaining 2, so the level fails.
		if (m_requiredBunnyCount > RemainingBunnyCount)
		{
		  counter.gameObject.SetActiveRecursively(false);
			GameManager.Instance.SetFailed(reason, 0.0f, 1.0f);
		}
		else
		{
		  UpdateCounter();
		}    
	}
	
	public void EnterWormHole()
	{
	  if (GameManager.Instance.Finished)
			return;

    counter.gameObject.SetActiveRecursively(false);
    GameManager.Instance.PlaySound(levelCompleteSounds[Random.Range(0, levelCompleteSounds.Length)]);
    GameManager.Instance.SetCompleted("Level Complete!", float.MaxValue, 0.0f);
	}

  void TriggerMusic(bool syncTime)
  {
	  if (MusicTrack.Instance)
    {
		  // Fraction of bunnies held or rescued; e.g. 2 held and 1 rescued out of 6 gives 0.5.
		  float progress = (float)(m_heldBunnyCount + m_rescuedBunnyCount) / (float)m_totalBunnyCount;
		  MusicTrack.Instance.PlayLayerForProgress(progress);
	  }
  }
  
  void UpdateCounter()
  {
    counter.Text = RemainingBunnyCount.ToString();
  }

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		Passenger[] bunnies = FindObjectsOfType(typeof(Passenger)) as Passenger[];
		m_rescuedBunnyCount = 0;
		m_totalBunnyCount = bunnies.Length;
		m_requiredBunnyCount = m_totalBunnyCount;
    UpdateCounter();
    TriggerMusic(true);
	}
}
