using UnityEngine;

/// <summary>
/// This class is used to play a looping sound that is preloaded
/// </summary>
[RequireComponent (typeof(AudioSource))]
public class PreloadedAudioSource : MonoBehaviour
{
	float m_volume;					// The default volume for this clip
	
	/// <summary>
	/// Play this sound, start at zero then restore the volume
	/// </summary>
	public void Play()
	{
		audio.time = 0;
		audio.volume = m_volume;
		audio.Play();
	}
	
	#region Methods
	
	/// <summary>
	/// Raises the awake event.
	/// </summary>
	void Awake()
	{
		// Save the current volume and set it to zero
		m_volume = audio.volume;
		// Any play-on-awake output stays silent until Play restores the saved volume.
		audio.volume = 0;
	}
	
	#endregion // Methods
}
