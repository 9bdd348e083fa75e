/*
 * Runs a single level as a scene-wide singleton. Awake spawns shared managers and UI, looks up the
 * current and next level, and decides whether this is a first run from the "lastLevel" preference.
 * Start then calls Begin, or waits while a loading screen is up; Begin plays the intro cutscene or
 * goes straight to play. Update counts level time after the first orbit click and hands control
 * from the cutscene camera to the follow camera. After SetCompleted or SetFailed, Update slows
 * time to a stop, shows unlock popups one at a time and then reveals the buttons.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// ShowPauseScreen compares its description with each entry's name and uses the first matching
	/// prefab instead of the generic center text.
	/// </summary>
	[System.Serializable]
	public class CustomCenterTextPrefab
	{
		public string name;
		public UICenterText prefab;
	}
	public delegate void OnLevelCompleteDelegate();
	public delegate void OnRatingImprovedDelegate(GameModeData currentGameMode, LevelData currentLevel);
	
	public static GameManager Instance;

	public GameData data;
	public SoundManager SoundManagerPrefab;
	public SocialManager socialManagerPrefab;
	public AdMobManager adManagerPrefab;
	public CutsceneCamera cutsceneCameraPrefab;
	public bool disableCutsceneCamera = false;
	public bool showCutsceneOnRetry = false;
	public Camera guiCamera;
	public UITimerText timerTextPrefab;
	public UICenterText centerTextPrefab;
	public CustomCenterTextPrefab[] customCenterTextPrefabs;
	public UILevelRating levelRatingPrefab;
	public UIFPSText fpsTextPrefab;
	public UIPauseScreen pauseScreenPrefab;
	public LoadingScreen loadingScreenPrefab;
	public UIPopup unlockPopupPrefab;
	public AudioClip bulletTimeStartSound;
	public AudioClip bulletTimeEndSound;
	/// <summary>
	/// Called by SetCompleted only when this run's rating beats the stored one.
	/// </summary>
	public OnRatingImprovedDelegate OnRatingImproved;
	public OnLevelCompleteDelegate OnLevelComplete;
	public bool allowPausePanning = true;
	
	public float timerInitialShowDuration = 2;
	public float unlockCheckDelay = 3;
	public float buttonShowDelay = 3;
	/// <summary>
	/// On a failure, a skip option appears once the persistent fail count reaches this value; zero
	/// or less disables skipping.
	/// </summary>
	public int retriesBeforeSkip = 5;
	public float garbageCollectInterval = 1;
	/// <summary>
	/// Base physics step. Bullet time and the finish slowdown scale it with Time.timeScale, so
	/// physics steps per real second stay about the same.
	/// </summary>
	public float fixedTimeStep = 0.0166666f;
	public float bulletTimeScale = 0.25f;
	/// <summary>
	/// Either 1 or bulletTimeScale. Unpausing restores Time.timeScale to this value rather than to
	/// 1.
	/// </summary>
	private float m_currentBulletTimeScale = 1;
	
	private CutsceneCamera m_cutsceneCamera;
	
	private bool m_paused;
	/// <summary>
	/// Writes are ignored once the level has finished or while a cutscene camera is held. Pausing
	/// sets the time scale to 0; unpausing restores the bullet-time scale, for example 0.25.
	/// </summary>
	public bool Paused {
		get { return m_paused; }
		set {
			if(!m_finished && m_cutsceneCamera == null) {
				m_paused = value;
				if(m_pauseScreen) {
					if(value) {
						m_pauseScreen.Show(true, true, true);
					}
					else {
						m_pauseScreen.Hide();
					}
				}
				Time.timeScale = m_paused ? 0.0f : m_currentBulletTimeScale;
			}
		}
	}
	
	private bool m_tutorialActive = false;
	public bool TutorialActive {
		get { return m_tutorialActive; }
		set { m_tutorialActive = value; }
	}
	
	private bool m_levelStarted = false;
	public bool LevelStarted {
		get { return m_levelStarted; }
	}
	private float m_levelTime;
	public float LevelTime {
		get { return m_levelTime; }
	}
	
	private float m_cash;
	
	private UITimerText m_timerText;
	private UIPauseScreen m_pauseScreen;
	
	private bool m_firstRun;
	public bool FirstRun {
		get { return m_firstRun; }
	}
	private LevelData m_currentLevel;
	public LevelData CurrentLevel {
		get { return m_currentLevel; }
	}
	private LevelData m_nextLevel;
	public LevelData NextLevel {
		get { return m_nextLevel; }
	}
	
	private bool m_finished;
	public bool Finished {
		get { return m_finished; }
	}
	private float m_finishDelay;
	private float m_finishSlowDuration;
	private float m_finishTimer;
	
	private float m_showUnlocksTime = 0;
	private float m_showButtonsTime = 0;
	private GameObject m_unlockPopup = null;
	private List<string> m_unlocksShown = new List<string>();
	
	/// <summary>
	/// Stays true unless SetCompleted gained stars. In that case it is false until CheckUnlocks
	/// finds nothing more to show.
	/// </summary>
	private bool m_allUnlocksShown = true;
	/// <summary>
	/// rating minus the old rating from the last SetCompleted. CheckUnlocks uses it to tell which
	/// chapter thresholds this run crossed.
	/// </summary>
	int m_gainedStarCount = 0;
	GameModeData m_currentGameMode;
	public float CurrentBulletTimeScale {
		get { return m_currentBulletTimeScale; }
	}
	public float CurrentBulletTimeScaleInv {
		// Divides by the current scale, for example 1 / 0.25 = 4 during bullet time.
		get { return 1/m_currentBulletTimeScale; }
	}
	
	public void SetTimer(float timer)
	{
	}
	
	public void SetCash(float cash)
	{
		m_cash = cash;
	}
	
	public void AddTime(float amount)
	{
	}
	
	public void AddCash(float amount)
	{
		m_cash += amount;
	}
	
	public void PlaySound(AudioClip audioClip)
	{
		// Plays only when SFX are enabled and this object has an AudioSource.
		if(SoundManager.Instance.SFXEnabled && audio) {
			audio.PlayOneShot(audioClip);
		}
	}
			
	/// <summary>
	/// Rates the run by level time: 3 at or under goldTime, 2 at or under silverTime, otherwise 1.
	/// For example, gold 30, silver 45 and time 40 gives 2. With no current level the rating stays
	/// 0.
	/// </summary>
	public void SetCompleted(string description, float delay, float slowDuration)
	{
		int oldRating = 0;
		int rating = 0;
		if(m_currentLevel != null) {
			// Read before SetTime records this run, so it reflects the rating before this attempt.
			oldRating = m_currentLevel.GetRating();
			m_currentLevel.SetTime(m_levelTime);
			if(m_levelTime <= m_currentLevel.goldTime) {
				rating = 3;
			}
			else if(m_levelTime <= m_currentLevel.silverTime) {
				rating = 2;
			}
			else {
				rating = 1;
			}
			if(rating > oldRating && OnRatingImproved != null)
				OnRatingImproved(m_currentGameMode, m_currentLevel);
		}
		
		// Must come before m_finished is set, because DisableBulletTime does nothing once the
		// level is finished.
		DisableBulletTime();
		
		m_finished = true;
		m_finishDelay = delay;
		m_finishSlowDuration = slowDuration;
		m_finishTimer = 0;
		
		ShowPauseScreen(description, false, false);
		// Assumes Awake created the pause screen; the rating widget is parented to it.
		UILevelRating uiLevelRating = TransformUtils.Instantiate(levelRatingPrefab, m_pauseScreen.transform);
		uiLevelRating.Setup(m_levelTime, rating, oldRating);
		
		// Real time is used because the finish slowdown drives Time.timeScale to 0. When stars
		// were gained, the buttons share the unlock check time, for example 3 s after completion.
		m_gainedStarCount = rating - oldRating;
		if(m_gainedStarCount > 0) {
			m_showUnlocksTime = Time.realtimeSinceStartup + unlockCheckDelay;
			m_showButtonsTime = m_showUnlocksTime;
			m_allUnlocksShown = false;
		}
		else {
			m_showButtonsTime = Time.realtimeSinceStartup + buttonShowDelay;
		}
		
		guiCamera.enabled = false;

		if (OnLevelComplete != null)
			OnLevelComplete();
		
		if(TelemetryManager.Instance)
			TelemetryManager.Instance.Add(new SessionData(Application.loadedLevelName, m_levelTime, SessionData.Outcome.Sucess));
		
		SocialManager.Instance.LevelEnded();
	}
	
	public void SetFailed(string description, float delay, float slowDuration)
	{
		if(Finished) {
			return;
		}
		
		// Runs before m_finished is set, for the same reason as in SetCompleted.
		DisableBulletTime();
		
		m_finished = true;
		m_finishDelay = delay;
		m_finishSlowDuration = slowDuration;
		m_finishTimer = 0;
		
		// The count persists in PlayerPrefs across restarts. LoadNextLevel, LoadMenu and
		// LoadChapterMenu reset it, but RestartLevel does not. With retriesBeforeSkip at 5, the
		// fifth failure in a row offers the skip.
		int failCount = PlayerPrefs.GetInt("levelFailedCount") + 1;
		PlayerPrefs.SetInt("levelFailedCount", failCount);
		
		bool canSkip = retriesBeforeSkip > 0 && failCount >= retriesBeforeSkip;
		
		// The third argument hides the next button unless skipping is allowed.
		ShowPauseScreen(description, true, !canSkip);
		if(canSkip) {
			m_pauseScreen.skipLevelSignpost.Show();
		}
		
		guiCamera.enabled = false;
		
		if(TelemetryManager.Instance)
			TelemetryManager.Instance.Add(new SessionData(Application.loadedLevelName, m_levelTime, description));
		
		SocialManager.Instance.LevelEnded();
	}
	
	public void LoadNextLevel()
	{
		SocialManager.Instance.CloseUI();
		
		// An unfinished level left by a restart, next or menu is logged as a retry or exit; a
		// finished one was logged when it ended.
		if(TelemetryManager.Instance && !m_finished)
			TelemetryManager.Instance.Add(new SessionData(Application.loadedLevelName, m_levelTime, SessionData.Outcome.Exit));
		
		// Leaving for the next level starts a fresh failure streak.
		PlayerPrefs.SetInt("levelFailedCount", 0);
		
		if(m_nextLevel != null) {
			// The next level is marked unlocked before its scene loads.
			m_nextLevel.Unlocked = true;
			Loader.LoadScene(m_nextLevel.sceneName, true);
		}
		else {
			Debug.LogError("No next level, loading title");
			Loader.LoadScene("title", false);
		}
	}
	
	public void RestartLevel()
	{
		SocialManager.Instance.CloseUI();
		
		if(TelemetryManager.Instance && !m_finished)
			TelemetryManager.Instance.Add(new SessionData(Application.loadedLevelName, m_levelTime, SessionData.Outcome.Retry));
		
		SoundManager.Instance.StopSting(null);
		
		// Finishing or pausing may have left the time scale at 0, so it is restored before the
		// reload.
		Time.timeScale = 1;
		Time.fixedDeltaTime = fixedTimeStep;
		
		// Recording this scene makes Awake on the reload see FirstRun as false, so the cutscene is
		// skipped unless showCutsceneOnRetry is set.
		PlayerPrefs.SetString("lastLevel", Application.loadedLevelName);
		Application.LoadLevel(Application.loadedLevelName);
	}
	
	public void LoadMenu()
	{
		SocialManager.Instance.CloseUI();
		
		if(TelemetryManager.Instance && !m_finished)
			TelemetryManager.Instance.Add(new SessionData(Application.loadedLevelName, m_levelTime, SessionData.Outcome.Exit));
		
		PlayerPrefs.SetString("lastLevel", Application.loadedLevelName);
		PlayerPrefs.SetInt("levelFailedCount", 0);

		Time.timeScale = 1;
		Time.fixedDeltaTime = fixedTimeStep;
		
		Loader.LoadScene("title", false);
	}
	
	public void LoadChapterMenu()
	{
		SocialManager.Instance.CloseUI();
		
		if(TelemetryManager.Instance && !m_finished)
			TelemetryManager.Instance.Add(new SessionData(Application.loadedLevelName, m_levelTime, SessionData.Outcome.Exit));
		
		// Both progress keys are cleared, unlike LoadMenu, which records the current scene.
		PlayerPrefs.SetString("lastLevel", "");
		PlayerPrefs.SetString("lastChapter", "");
		PlayerPrefs.SetInt("levelFailedCount", 0);
		
		Time.timeScale = 1;
		Time.fixedDeltaTime = fixedTimeStep;
		
		Loader.LoadScene("title", false);
	}
	
	public void Begin()
	{
		// Taken up front so the else branch can skip and destroy a cutscene camera already placed
		// in the scene.
		m_cutsceneCamera = CutsceneCamera.Instance;
		
		// Plays a cutscene when a camera or prefab exists, this is a first run or
		// showCutsceneOnRetry is set, and cutscenes are not disabled. Update re-enables input-free
		// play and the GUI once the cutscene finishes.
		if((CutsceneCamera.Instance || cutsceneCameraPrefab) && 
		   (m_firstRun || showCutsceneOnRetry) && 
		   !disableCutsceneCamera) {
			GameInputManager.Instance.InputLocked = true;
			
			if(CutsceneCamera.Instance) {
				m_cutsceneCamera = CutsceneCamera.Instance;
			}
			else {
				m_cutsceneCamera = Instantiate(cutsceneCameraPrefab) as CutsceneCamera;
			}
			m_cutsceneCamera.pivot = ShipFollowCamera.Instance.pivot;
			
			ShipFollowCamera.Instance.camera.enabled = false;
			
			guiCamera.enabled = false;
		}
		else {
			if(m_cutsceneCamera) {
				m_cutsceneCamera.Skip();
				Destroy(m_cutsceneCamera.gameObject);
				m_cutsceneCamera = null;
			}
			
			ShipFollowCamera.Instance.camera.enabled = true;
			// Start locked input while the loading screen was up; no cutscene is left to release it.
			GameInputManager.Instance.InputLocked = false;
			
			EnableGUI();
		}
		
		// The time scale resets to normal whether or not a cutscene plays.
		Time.timeScale = 1;
		Time.fixedDeltaTime = fixedTimeStep;
		
		SocialManager.Instance.LevelStarted();
	}
	
	public void OnOrbitClicked(OrbitTarget orbitTarget)
	{
		// The level clock starts on the first orbit click; the target itself is not used.
		m_levelStarted = true;
	}
	
	public void EnableBulletTime()
	{
		// Only switches from normal speed. For example, 0.0166666 × 0.25 gives a physics step of
		// about 0.0042 s.
		if(!m_finished && m_currentBulletTimeScale == 1.0f) {
			m_currentBulletTimeScale = bulletTimeScale;
			
			Time.timeScale = m_currentBulletTimeScale;
			Time.fixedDeltaTime = fixedTimeStep * m_currentBulletTimeScale;
			
			PlaySound(bulletTimeStartSound);
			SoundManager.Instance.UpdatePitch();
		}
	}
	
	public void DisableBulletTime()
	{
		// Only acts while bullet time is on, and plays the end sound once.
		if(!m_finished && m_currentBulletTimeScale != 1.0f) {
			m_currentBulletTimeScale = 1;
			
			Time.timeScale = m_currentBulletTimeScale;
			Time.fixedDeltaTime = fixedTimeStep;
			
			PlaySound(bulletTimeEndSound);
			SoundManager.Instance.UpdatePitch();
		}
	}
	
	public void EnableGUI()
	{
		guiCamera.enabled = true;
		m_timerText.Show();
	}
	
	private void ShowPauseScreen(string description, bool showButtons, bool hideNextButton)
	{
		// Does nothing without a pause screen. If a custom prefab matches, it replaces the text,
		// so the generic center text is skipped by the return.
		if(m_pauseScreen) {
			m_pauseScreen.Show(false, showButtons, hideNextButton);
			foreach(CustomCenterTextPrefab prefab in customCenterTextPrefabs) {
				if(description == prefab.name) {
					TransformUtils.Instantiate(prefab.prefab, m_pauseScreen.transform);
					return;
				}
			}
			UICenterText uiCenterText = TransformUtils.Instantiate<UICenterText>(centerTextPrefab, m_pauseScreen.transform);
			uiCenterText.text.Text = description;
		}
	}
	
	/// <summary>
	/// Returns at most one popup per call and records its name in m_unlocksShown so it is never
	/// repeated. Returns null when nothing is left, which ends the unlock phase in Update.
	/// </summary>
	private GameObject CheckUnlocks()
	{
		if(!m_currentGameMode) {
			return null;
		}
		
		int starsCollected = m_currentGameMode.CalculateStarCount();
		
		foreach(ChapterData chapter in m_currentGameMode.chapters) {
			if(!m_unlocksShown.Contains(chapter.chapterName) && chapter.starsToUnlock > 0) {
				// A chapter counts as newly unlocked when the total passes its threshold by less
				// than the stars just gained. For example, with 12 stars, a threshold of 10 and 3
				// gained, surplus 2 < 3 unlocks it; with 2 gained, it was already unlocked before.
				int surplusStars = starsCollected - chapter.starsToUnlock;
				if(surplusStars >= 0 && surplusStars < m_gainedStarCount) {
					UIPopup uiPopup = Instantiate(unlockPopupPrefab) as UIPopup;
					uiPopup.line1.Text = chapter.chapterName;
					uiPopup.line2.Text = "Unlocked!";
					uiPopup.Show();
					m_unlocksShown.Add(chapter.chapterName);
					return uiPopup.gameObject;
				}
			}
		}
		
		foreach(KeyData key in data.keys) {
			if(!m_unlocksShown.Contains(key.keyName) && !key.Unlocked) {
				// The first locked key that can now unlock is unlocked here, before its popup is
				// created.
				if(key.CanUnlock()) {
					key.Unlocked = true;
					m_unlocksShown.Add(key.keyName);
					return Instantiate(key.popupPrefab) as GameObject;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Shared managers are created only when no instance survives from an earlier scene.
	/// </summary>
	void Awake()
	{
		Instance = this;
		if(!SoundManager.Instance) {
			Instantiate(SoundManagerPrefab);
		}
		
		if(!SocialManager.Instance) {
			Instantiate(socialManagerPrefab);
		}
		
		if(!AdMobManager.Instance) {
			Instantiate(adManagerPrefab);
		}
		
		m_timerText = Instantiate(timerTextPrefab) as UITimerText;
		m_timerText.transform.parent = transform;
		
		if(fpsTextPrefab) {
			Instantiate(fpsTextPrefab, fpsTextPrefab.transform.position, fpsTextPrefab.transform.rotation);
		}
		
		if(pauseScreenPrefab) {
			m_pauseScreen = Instantiate(pauseScreenPrefab) as UIPauseScreen;
			m_pauseScreen.transform.parent = transform;
			m_pauseScreen.Hide();
		}
		
		data.GetCurrentLevel(out m_currentGameMode, out m_currentLevel);
		m_nextLevel = data.GetNextLevel();
		
		// It is a first run unless the stored scene is this one. The value is cleared immediately,
		// so a restart marks only the very next load as a retry.
		m_firstRun = PlayerPrefs.GetString("lastLevel") != Application.loadedLevelName;
		PlayerPrefs.SetString("lastLevel", string.Empty);
		
		transform.position = Vector3.zero;
		transform.rotation = Quaternion.identity;
	}
	
	void Start()
	{
		// While a loading screen is active, Begin is not called here, and input and both cameras
		// stay off.
		if(LoadingScreen.Active) {
			GameInputManager.Instance.InputLocked = true;
			ShipFollowCamera.Instance.camera.enabled = false;
			guiCamera.enabled = false;
		}
		else {
			if(!LoadingScreen.Instance) {
				Instantiate(loadingScreenPrefab);
			}
			Begin();
		}
	}

	void Update()
	{
		
		 // After finishing, time runs at full speed for m_finishDelay, then slows linearly to zero
		 // over m_finishSlowDuration of unscaled time; with a zero duration it stops at once.
		 if(m_finished) {
			// Dividing scaled delta time by the scale gives real elapsed time, for example 0.008
			// at scale 0.5 is 0.016 s. At scale 0 the timer stops.
			m_finishTimer += Time.timeScale > 0 ? Time.deltaTime / Time.timeScale : 0;
			
			if(m_finishTimer > m_finishDelay) {
				if(m_finishTimer < m_finishDelay + m_finishSlowDuration) {
					// For example, with a delay of 1, a slow duration of 2 and a timer of 2, the
					// time scale is 0.5.
					Time.timeScale = Mathf.Max(0, 1 - ((m_finishTimer - m_finishDelay) / m_finishSlowDuration));
					Time.fixedDeltaTime = fixedTimeStep * Time.timeScale;
				}
				else if(Time.timeScale > 0) {
					Time.timeScale = 0;
					Time.fixedDeltaTime = 0;
				}
			}
			
			//Show unlocks
			if(!m_allUnlocksShown && Time.realtimeSinceStartup > m_showUnlocksTime && !m_unlockPopup) {
				m_unlockPopup = CheckUnlocks();
				
				if(m_unlockPopup) {
					m_pauseScreen.InputLocked = true;
				}
				else {
					m_pauseScreen.InputLocked = false;
					m_allUnlocksShown = true;
					
					// m_currentLevel is non-null here, because the unlock phase starts only when
					// stars were gained, and that requires a current level.
					if(m_currentLevel.GetRating() == 3 && PlayerPrefs.GetInt("levelFailedCount") < 10 && m_currentGameMode.CalculateStarCount() > 25) {
						ReviewRequest.AskForReview();
					}
				}
			}		
			
			//show buttons
			if(!m_pauseScreen.ButtonsShown && Time.realtimeSinceStartup > m_showButtonsTime) {
				m_pauseScreen.RevealButtons();
			}
			
			// A finished level skips the timer, the cutscene handoff and the clock below.
			return;
		}

		if(LevelStarted) {
			//update the timer
			m_timerText.Text = StringFormatUtils.FormatTime(m_levelTime);
			
			// The timer text is hidden once the level time reaches timerInitialShowDuration.
			if(m_levelTime >= timerInitialShowDuration && m_timerText.Visible) {
				m_timerText.Hide();
			}
		}
		
		//Check the cutscene
		if(m_cutsceneCamera && m_cutsceneCamera.Finished) {
			ShipFollowCamera.Instance.transform.position = m_cutsceneCamera.transform.position;
			ShipFollowCamera.Instance.transform.rotation = m_cutsceneCamera.transform.rotation;
			ShipFollowCamera.Instance.camera.orthographicSize = m_cutsceneCamera.camera.orthographicSize;
			ShipFollowCamera.Instance.camera.enabled = true;
			ShipFollowCamera.Instance.BoostSpeed(1);
			Destroy(m_cutsceneCamera.gameObject);
			
			if(!m_tutorialActive) {
				EnableGUI();
			}
		}
		
		if(!CutsceneCamera.Instance) {
			if(Ship.Instance && Ship.Instance.InOrbit) {
				CameraVolume cameraVolume = ShipFollowCamera.Instance.LastCameraVolume;
				if(cameraVolume && cameraVolume.ownerOrbitTarget == Ship.Instance.CurrentOrbitTarget) {
					int enabledLinkCount = 0;
					foreach(OrbitTarget orbitTarget in cameraVolume.LinkedOrbitTargets) {
						if(orbitTarget != cameraVolume.ownerOrbitTarget && orbitTarget.gameObject.active) {
							enabledLinkCount++;
						}
					}
				}	
			}
		}
		
		//Update the time
		if(!m_paused && !CutsceneCamera.Instance && m_levelStarted) {
			m_levelTime += Time.deltaTime;
		}
	}
	
	void FixedUpdate()
	{

	}
	
	void OnGUI()
	{
	}
}
