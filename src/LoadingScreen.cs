/*
 * Runs a persistent full-screen transition between scenes as a state machine advanced in Update.
 * FadeOutAndLoad pauses time, ducks the music and fades the background in. Once the background is
 * opaque, it shows a hint and loads the level. It then waits at least minLoadTime and, if asked
 * to, waits for a click. Finally it fades back out and calls GameManager's Begin. SetState stamps
 * real time, so the states advance while timeScale is zero. Awake registers the single instance
 * and keeps it across scene loads.
 */
using UnityEngine;

public class LoadingScreen : CameraViewport
{
	private enum State
	{
		Inactive,
		FadingOutLevel,
		ReadyToLoad,
		Loading,
		PostLoad,
		WaitingToContinue,
		FadingInLevel
	}
	
	public static LoadingScreen Instance;
	public GameData gameData;
	public MeshRenderer background;
	public float fadeOutTime = 0.5f;
	public float fadeInTime = 0.5f;
	public float minLoadTime = 0.5f;
	public MeshRenderer hintImage;
	public MultiText hintLine1;
	public MultiText hintLine2;
	public GameObject loadingText;
	public GameObject continueText;
	public UIGlowingPaw glowingPaw;
	public float musicVolumeRatio = 0.5f;
	
	
	State m_state;
	float m_stateStartTime;
	Material m_backgroundMaterial;
	Color m_backgroundColor;
	string m_levelToLoad;
	bool m_promptToContinue = true;
	
	bool m_showingHint = false;
	
	/// <summary>
	/// True from the start of the fade-out until the fade-in begins, while the screen still covers
	/// the level.
	/// </summary>
	public static bool Active
	{
		get
		{
			return Instance && Instance.m_state != State.Inactive && Instance.m_state != State.FadingInLevel;
		}
	}
	
	public static void LoadScene( string sceneName, bool promptToContinue )
	{
		// Without an instance, the level loads at once with no fade or hint.
		if ( LoadingScreen.Instance )
		{
			LoadingScreen.Instance.FadeOutAndLoad( sceneName, promptToContinue );
		}
		else
		{
			Debug.LogWarning( "No LoadingScreen instantiated when loading " + sceneName + " from " + Application.loadedLevelName );
			Application.LoadLevel( sceneName );
		}
	}
	
	protected void FadeOutAndLoad( string sceneName, bool promptToContinue )
	{
		// A second request during an active transition is refused rather than restarting it, but
		// one arriving during FadingInLevel is accepted.
		if ( LoadingScreen.Active )
		{
			Debug.LogError( "LoadingScreen is in an invalid state ("+m_state+"), should be Invalid" );
			return;
		}
		
		m_levelToLoad = sceneName;
		m_promptToContinue = promptToContinue;
		SetState( State.FadingOutLevel );
		
		m_backgroundColor.a = 0.0f;
		m_backgroundMaterial.SetColor( "_TintColor", m_backgroundColor );
		
		gameObject.active = true;
		this.background.gameObject.active = true;
		
		// duck music
		SoundManager.Instance.DuckMusic( musicVolumeRatio );
		
		Time.timeScale = 0.0f;
	}
	
	void FadeInLevel()
	{
		this.hintImage.gameObject.active = false;
		this.hintLine1.gameObject.SetActiveRecursively( false );
		this.hintLine2.gameObject.SetActiveRecursively( false );
		this.glowingPaw.Hide();
		this.continueText.SetActiveRecursively( false );
		
		SetState( State.FadingInLevel );
		
		if ( GameManager.Instance )
		{
			GameManager.Instance.Begin();
		}
		
		if ( FrontEnd.Instance )
		{
			FrontEnd.Instance.InputLocked = false;
		}
	}
	
	void SetState( State state )
	{
		m_state = state;
		// Real time is used because the time scale is zero during the transition, which would
		// freeze scaled-time timers.
		m_stateStartTime = Time.realtimeSinceStartup;
	}
	
	void ShowHint( HintData hintData )
	{
		if ( hintData.image )
		{
			this.hintImage.material = hintData.image;
			this.hintImage.gameObject.active = true;
		}
		
		this.hintLine1.Text = hintData.line1;
		this.hintLine2.Text = hintData.line2;

		this.hintLine1.gameObject.SetActiveRecursively( true );
		this.hintLine2.gameObject.SetActiveRecursively( true );
		
		hintData.SetShown();
		
		m_showingHint = true;
	}

	void Awake()
    {
        LoadingScreen.Instance = this;
		
		// Reading material gives this renderer its own material instance, which is kept alive
		// across loads along with the object.
		m_backgroundMaterial = this.background.material;
		m_backgroundColor = m_backgroundMaterial.GetColor( "_TintColor" );
		
		gameObject.SetActiveRecursively( false );
		SetState( State.Inactive );
		
		DontDestroyOnLoad( this );
		DontDestroyOnLoad( m_backgroundMaterial );
	}
	
	void Update()
	{
		float elapsed = Time.realtimeSinceStartup - m_stateStartTime;
		
		switch ( m_state )
		{
			case State.FadingOutLevel:
			{
				if ( elapsed < fadeOutTime )
				{
					// For example, with fadeOutTime 0.5, 0.25 seconds in gives alpha 0.5.
					m_backgroundColor.a = elapsed / fadeOutTime;
					m_backgroundMaterial.SetColor( "_TintColor", m_backgroundColor );
				}
				else
				{
					m_backgroundColor.a = 1.0f;
					m_backgroundMaterial.SetColor( "_TintColor", m_backgroundColor );
					
					this.loadingText.SetActiveRecursively( true );
					
					HintData hint = null;
					int index;
					LevelData level = gameData.GetLevel( m_levelToLoad, out index );

					if ( level != null )
					{
						if ( level.hintNames != null )
							gameData.UnlockHints( level.hintNames );
						// Levels that allow random hints pass null, so a hint from any level may
						// be chosen; otherwise only this level's hint names are offered.
						hint = gameData.GetNextHint( level.allowRandomHints ? null : level.hintNames );
					}
					else
						hint = gameData.GetNextHint( null ); // show a tip from any level

					if ( hint != null )
					{
                        ShowHint(hint);
                        m_showingHint = true;
					}
					else
					{
						m_showingHint = false;
					}
					
					SetState( State.ReadyToLoad );
				}
			}
			break;
			
			// Loading waits one Update after the background turns opaque, so the covered frame is
			// drawn before the load call.
			case State.ReadyToLoad:
			{
				SetState( State.Loading );
				Application.LoadLevel( m_levelToLoad );
			}
			break;
			
			case State.Loading:
			{
				// Keeps the loading text up for at least minLoadTime after the load request.
				if ( elapsed > minLoadTime )
				{
					this.loadingText.SetActiveRecursively( false );
					SetState( State.PostLoad );
				}
			}
			break;

			case State.PostLoad:
			{
                // Stays here while the mouse is still held, so continuing needs a new press. With
                // no hint or no prompt, the level fades in straight away.
                if (m_showingHint && !Input.GetMouseButton(0) && m_promptToContinue)
				{
					this.glowingPaw.Show();
					this.continueText.SetActiveRecursively( true );
					
					SetState( State.WaitingToContinue );
				}
				else if (!m_showingHint || !m_promptToContinue)
				{
					FadeInLevel();
				}
			}
			break;
			
			case State.WaitingToContinue:
			{
				if ( Input.GetMouseButton(0) || Input.GetButtonDown( "Pause" ) || Input.GetButtonDown( "Launch" ) )
				{
					FadeInLevel();
				}
				
			}
			break;
				
			case State.FadingInLevel:
			{
				if ( elapsed < fadeInTime )
				{
					// For example, with fadeInTime 0.5, 0.1 seconds in gives alpha 0.8.
					m_backgroundColor.a = 1.0f - (elapsed / fadeInTime);
					m_backgroundMaterial.SetColor( "_TintColor", m_backgroundColor );
				}
				else
				{
					SetState( State.Inactive );
					// Deactivation stops Update until FadeOutAndLoad activates the object again.
					gameObject.SetActiveRecursively( false );
				}
			}

			break;
			
			default:
			case State.Inactive:
			{
				break;
			}
			
		}
	}
}
