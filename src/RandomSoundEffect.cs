using UnityEngine;

/// <summary>
/// Plays any sound effect from a random list of sounds passed in
/// </summary>
public class RandomSoundEffect : MonoBehaviour
{
	public AudioClip[] clips;				// What sounds will be used
	public bool playOnAwake = true;			// If to play the sound when this component is awake

	bool m_played;							// If we have alrady played once
		
	/// <summary>
	/// Work out which sound ot use and play it as a one shot
	/// </summary>
	public void PlayRandomSound()
	{
		// The integer overload of Random.Range excludes the maximum, so the index is always 0 to
		// Length - 1.
		if (SoundManager.Instance.SFXEnabled && clips.Length > 0)
		{
			audio.PlayOneShot(clips[Random.Range(0, clips.Length)]);
		}
		// Set even when SFX is off or the list is empty, so Update does not retry every frame.
		m_played = true;
	}
	
	
	//////////////////////////////////////////////////////////////////////////////////////	
	// MonoBehavior
	//////////////////////////////////////////////////////////////////////////////////////	
	
	/// <summary>
	/// On awake, reset the played flag
	/// </summary>
	void OnEnable()
	{
		// Re-enabling the object allows one more automatic play.
		m_played = false;
	}
	
	
	/// <summary>
	/// Play a sound if configured
	/// </summary>
	void Update()
	{
		// Play the sound at at least some point
		if (playOnAwake && !m_played)
		{
			// Deferred to the first Update after enabling, not played inside OnEnable.
			PlayRandomSound();
		}
	}
}
