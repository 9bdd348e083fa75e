/*
 * Start counts the scene's collectable pickups and shows the count. Each pickup counts down, and
 * reaching zero completes the level once through GameManager. The collected fraction selects the
 * music layer.
 */
using UnityEngine;

public class GobbleManager : MonoBehaviour {
	
	public delegate void OnIncrementDelegate();
	
	public static GobbleManager Instance;
	
	public UICounter counter;
	public AudioClip[] levelCompleteSounds;
	
	private int m_initialCollectableCount;
	private int m_collectableCount;
	
	public bool musicStartEnabled = true;
	
	public OnIncrementDelegate OnIncrement;
		
	public void PickupCollectable()
	{
		// The Finished check stops a second completion. The maximum delay means time never slows
		// after this finish; the ship also becomes invulnerable and the counter is hidden.
		if(--m_collectableCount <= 0 && !GameManager.Instance.Finished) {
			Ship.Instance.ApplyInvulnerability(float.MaxValue, false);
			GameManager.Instance.PlaySound(levelCompleteSounds[UnityEngine.Random.Range(0, levelCompleteSounds.Length)]);
			GameManager.Instance.SetCompleted("Level Complete!", float.MaxValue, 0);
			counter.gameObject.SetActiveRecursively(false);
		}
		else {
			counter.Text = m_collectableCount.ToString();
		}
		
		if(OnIncrement != null) {
			OnIncrement();
		}
		
		TriggerMusic();
	}
	
	public void TriggerMusic()
	{
		if(MusicTrack.Instance) {
			// Progress is the collected fraction. For example, 4 left of 10 gives 0.6.
			MusicTrack.Instance.PlayLayerForProgress(1-((float)m_collectableCount / (float)m_initialCollectableCount));
		}	
	}
	
	void Awake () {
		Instance = this;
	}
	
	void Start()
	{
		m_collectableCount = 0;
		Pickup[] pickups = FindObjectsOfType(typeof(Pickup)) as Pickup[];
		foreach(Pickup pickup in pickups) {
			if(pickup.type == Pickup.Type.Collectable) {
				m_collectableCount++;
			}
		}
		m_initialCollectableCount = m_collectableCount;
		
		counter.Text = m_initialCollectableCount.ToString();	
		
		if(musicStartEnabled) {
			TriggerMusic();
		}
		else {
			SoundManager.Instance.StopMusic();
		}
	}
	
	void Update()
	{
		if(GameManager.Instance.Finished) {
			return;
		}
	}
}
