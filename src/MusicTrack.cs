using UnityEngine;

/// <summary>
/// A level's layered music. Each layer is a looping source holding a full mix, and one layer plays
/// at a time; switching layers carries on from the same point in the music.
/// </summary>
public class MusicTrack : MonoBehaviour
{
	public static MusicTrack Instance;
	
	public AudioSource[] layers;
	
	private int m_currentLayer = -1;
	private bool m_started;
	
	/// <summary>
	/// A layer past the last one plays the last, so a star count of 3 with 3 layers plays layer 2.
	/// </summary>
	public void PlayLayer(int layer)
	{
		m_started = true;
		
		layer = Mathf.Min(layer, layers.Length - 1);
		if (layer == m_currentLayer)
		{
			return;
		}
		
		AudioSource next = layers[layer];
		next.mute = !SoundManager.Instance.MusicEnabled;
		next.Play();
		if (m_currentLayer >= 0)
		{
			next.time = layers[m_currentLayer].time;
			layers[m_currentLayer].Stop();
		}
		m_currentLayer = layer;
	}
	
	/// <summary>
	/// Progress 0 plays the first layer and 1 the last; with 4 layers, 0.5 plays layer 2.
	/// </summary>
	public void PlayLayerForProgress(float progress)
	{
		PlayLayer((int)(progress * layers.Length));
	}
	
	public void Stop()
	{
		m_started = true;
		m_currentLayer = -1;
		
		foreach (AudioSource layer in layers)
		{
			layer.Stop();
		}
	}
	
	void Awake()
	{
		Instance = this;
	}
	
	/// <summary>
	/// The first layer starts on its own unless a game manager has already chosen a layer or
	/// stopped the music.
	/// </summary>
	void Start()
	{
		if (!m_started)
		{
			PlayLayer(0);
		}
	}
}
