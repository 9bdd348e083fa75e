/*
 * Drives a standalone loading scene. It takes the scene name from PlayerPrefs when one is stored,
 * otherwise from the inspector. It starts an asynchronous load at once, or after two seconds on
 * Windows, and meanwhile slides a ship from its start pose toward shipEnd. The static LoadScene
 * instead stops any sting and hands off to LoadingScreen.
 */
using UnityEngine;

public class Loader : MonoBehaviour
{
	public GameData gameData;
	public string sceneName;
	public GameObject loadingText;
	public GameObject hintBubble;
	public MeshRenderer hintImage;
	public MultiText hintLine1;
	public MultiText hintLine2;
	public GameObject okText;
	public AnimationClip hintHideAnimation;
	public GameObject ship;
	public Transform shipEnd;
	/// <summary>
	/// Starts true, so a button already held when the scene opens is not taken as a click that
	/// dismisses the hint.
	/// </summary>
	private bool m_clicking = true;
	private Transform shipStart;
	
	bool m_showingHint = false;
	float m_delayBeforeLoad = 0.0f;
	AsyncOperation m_loadOperation = null;
	
	float m_fakeLoadProgress;
	
	public static void LoadScene( string sceneName, bool promptToContinue )
	{
		SoundManager.Instance.StopSting( null );
		LoadingScreen.LoadScene( sceneName, promptToContinue );
	}
	
	void Start()
	{
		string scene = PlayerPrefs.GetString( "sceneToLoad" );
		if ( !string.IsNullOrEmpty( scene ) )
		{
			sceneName = scene;
		}

		hintBubble.SetActiveRecursively( false );
		okText.SetActiveRecursively( false );
		loadingText.SetActiveRecursively( true );
		
		// on Windows, delay loading by 2 seconds
		if ( Application.platform == RuntimePlatform.WindowsEditor ||
			 Application.platform == RuntimePlatform.WindowsPlayer ||
			 Application.platform == RuntimePlatform.WindowsWebPlayer )
		{
			m_delayBeforeLoad = 2.0f;
		}
		else
		{
			LoadScene();
		}
		
		if ( this.ship )
		{
			// A copy of the ship's starting pose, so the lerp does not chase the moving ship.
			this.shipStart = new GameObject( "ShipStart" ).transform;
			this.shipStart.position = this.ship.transform.position;
			this.shipStart.rotation = this.ship.transform.rotation;
		}
		
		Time.timeScale = 1.0f;
	}

	public void HideHint()
	{
		animation.Play( hintHideAnimation.name );
		okText.SetActiveRecursively( false );
	}
	
	public void LoadScene()
	{
		if ( string.IsNullOrEmpty( sceneName ) )
			return;

		// Only the first call starts the async load; later calls just reset the visible text.
		if ( m_loadOperation == null )
		{
			m_loadOperation = Application.LoadLevelAsync( sceneName );
		}

		hintBubble.SetActiveRecursively( false );
		okText.SetActiveRecursively( false );
		loadingText.SetActiveRecursively( true );	
	}
		
	void Update()
	{
		if ( !m_showingHint )
		{
			// At a time scale of 1 the progress reaches 1 after 60 seconds. Lerp and Slerp clamp
			// beyond that, so the ship then rests at shipEnd.
			m_fakeLoadProgress += Time.deltaTime / 60.0f;				
				
			if ( this.ship && shipStart && shipEnd )
			{
				this.ship.transform.position = Vector3.Lerp( shipStart.position, shipEnd.position, m_fakeLoadProgress );
				this.ship.transform.rotation = Quaternion.Slerp( shipStart.rotation, shipEnd.rotation, m_fakeLoadProgress );
			}
		}		
			
		// Once the load has started, the delay and hint input are no longer handled.
		if ( m_loadOperation != null )
			return;

		if ( m_delayBeforeLoad > 0.0f )
		{
			m_delayBeforeLoad -= Time.deltaTime;
			if ( m_delayBeforeLoad <= 0.0f )
			{
				LoadScene();
				return;
			}
		}
		
		if ( m_showingHint )
		{
			if ( Input.GetMouseButton(0) || Input.GetKeyDown( KeyCode.Escape ) )
			{
				if ( !m_clicking )
				{
					m_clicking = true;
					HideHint();
					m_showingHint = false;
				}
			}
			else
			{
				m_clicking = false;
			}
		}
	}
}
