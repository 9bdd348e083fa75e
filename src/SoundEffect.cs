using UnityEngine;

/// <summary>
/// Simple component to play a sound effect
/// </summary>
[RequireComponent (typeof(AudioSource))]
public class SoundEffect : MonoBehaviour
{
	public bool playOnAwake = true;						// If true, will play the sound when this component is awake

	/// <summary>
	/// Play the sound attached to this component (respects SFX state)
	/// </summary>
	public void PlaySound()
	{
		if (SoundManager.Instance && SoundManager.Instance.SFXEnabled)
		{	
			// A looping sound that is already playing is left alone; a one-shot restarts from the
			// beginning.
			if (!audio.loop || !audio.isPlaying)
				audio.Play();
		}
	}

	public void StopSound()
	{
		audio.Stop();
	}
	
	
	//////////////////////////////////////////////////////////////////////////////////////	
	// MonoBehavior
	//////////////////////////////////////////////////////////////////////////////////////
	
	/// <summary>
	/// We want to play the sound
	/// </summary>
	void OnEnable()
	{
		// Plays on every enable, not only on the first Awake.
		if (playOnAwake)
		{
			PlaySound();
		}
	}
}
