using UnityEngine;

/// <summary>
/// Persistent audio settings and music control. The SFX switch is checked by whatever plays an
/// effect; the music switch mutes the current MusicTrack. Both switches are kept in PlayerPrefs.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public static SoundManager Instance;
	
	public AudioSource stingSource;
	
	private bool m_sfxEnabled;
	private bool m_musicEnabled;
	
	public bool SFXEnabled
	{
		get { return m_sfxEnabled; }
		set
		{
			m_sfxEnabled = value;
			PlayerPrefs.SetInt("sfxEnabled", value ? 1 : 0);
		}
	}
	
	/// <summary>
	/// Switching off mutes the music rather than stopping it, so switching on again carries on
	/// where it would have been.
	/// </summary>
	public bool MusicEnabled
	{
		get { return m_musicEnabled; }
		set
		{
			m_musicEnabled = value;
			PlayerPrefs.SetInt("musicEnabled", value ? 1 : 0);
			
			if (MusicTrack.Instance)
			{
				foreach (AudioSource layer in MusicTrack.Instance.layers)
				{
					layer.mute = !value;
				}
			}
		}
	}
	
	/// <summary>
	/// Stops the given sting if it is the one playing; null stops whatever sting is playing.
	/// </summary>
	public void StopSting(AudioClip sting)
	{
		if (stingSource && (sting == null || stingSource.clip == sting))
		{
			stingSource.Stop();
		}
	}
	
	public void StopMusic()
	{
		if (MusicTrack.Instance)
		{
			MusicTrack.Instance.Stop();
		}
	}
	
	/// <summary>
	/// Music pitch follows the time scale, so it drops to 0.25 in bullet time at 0.25 and returns
	/// to 1 after.
	/// </summary>
	public void UpdatePitch()
	{
		if (MusicTrack.Instance)
		{
			foreach (AudioSource layer in MusicTrack.Instance.layers)
			{
				layer.pitch = Time.timeScale;
			}
		}
	}
	
	/// <summary>
	/// Scales the current track's volume by volumeRatio. It is not undone: the loading screen
	/// ducks once per load, and the next scene brings its own track at full volume.
	/// </summary>
	public void DuckMusic(float volumeRatio)
	{
		if (MusicTrack.Instance)
		{
			foreach (AudioSource layer in MusicTrack.Instance.layers)
			{
				layer.volume *= volumeRatio;
			}
		}
	}
	
	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
		
		// Both switches are on until the player turns them off.
		m_sfxEnabled = PlayerPrefs.GetInt("sfxEnabled", 1) == 1;
		m_musicEnabled = PlayerPrefs.GetInt("musicEnabled", 1) == 1;
	}
}
