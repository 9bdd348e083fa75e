using UnityEngine;

/// <summary>
/// Runs the title scene's menu: opens the chapter last looked at (or the first screen), turns taps
/// on button colliders into button presses, switches screens and loads the chosen level through
/// the loading screen.
/// </summary>
public class FrontEnd : MonoBehaviour
{
	public static FrontEnd Instance;
	
	public GameData gameData;
	public LoadingScreen loadingScreenPrefab;
	public SoundManager SoundManagerPrefab;
	
	public FrontEndScreen firstScreen;
	public float transitionTime = 1.0f;
	
	public LayerMask buttonLayerMask;
	
	/// <summary>
	/// Debug: level screens make no locks.
	/// </summary>
	public bool unlockAll = false;
	
	private FrontEndScreen m_currentScreen;
	private bool m_transitioning;
	private float m_transitionTimer;
	
	private bool m_inputLocked;
	private bool m_inputWasDown = true;
	private FrontEndButton m_pressedButton;
	private FrontEndButton m_selectedButton;

	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Set by popups while they show and by the loading screen; no tap counts while it is set.
	/// </summary>
	public bool InputLocked
	{
		get { return m_inputLocked; }
		set { m_inputLocked = value; }
	}
	
	public FrontEndScreen CurrentScreen
	{
		get { return m_currentScreen; }
	}

	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Does nothing when no screen has that name.
	/// </summary>
	public void ShowScreen(string screenName)
	{
		FrontEndScreen screen = FindScreen(screenName);
		if (screen)
		{
			ShowScreen(screen, false);
		}
	}

	public void LoadLevel(string sceneName)
	{
		// The loaded scene replaces the menu, so input stays locked.
		InputLocked = true;
		
		Loader.LoadScene(sceneName, true);
	}

	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// A snap finishes the transition in the same frame's Update, otherwise after transitionTime.
	/// </summary>
	private void ShowScreen(FrontEndScreen nextScreen, bool snap)
	{
		// The opening screen has no earlier one, so it stands in for it.
		FrontEndScreen previousScreen = m_currentScreen ? m_currentScreen : nextScreen;
		
		if (m_currentScreen)
		{
			m_currentScreen.OnTransitionOut();
		}
		
		m_currentScreen = nextScreen;
		m_selectedButton = null;
		
		nextScreen.OnTransitionIn();
		
		FrontEndShip.Instance.OnTransition(previousScreen, nextScreen, snap);
		
		m_transitioning = true;
		m_transitionTimer = snap ? 0.0f : transitionTime;
	}

	/// <summary>
	/// An empty name matches no screen.
	/// </summary>
	private FrontEndScreen FindScreen(string screenName)
	{
		if (string.IsNullOrEmpty(screenName))
		{
			return null;
		}
		
		foreach (FrontEndScreen screen in FindObjectsOfType(typeof(FrontEndScreen)) as FrontEndScreen[])
		{
			if (screen.screenName == screenName)
			{
				return screen;
			}
		}
		
		return null;
	}

	private FrontEndButton GetButtonAt(Vector3 inputPos)
	{
		Ray ray = Camera.main.ScreenPointToRay(inputPos);
		
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, buttonLayerMask.value))
		{
			return hit.collider.GetComponent<FrontEndButton>();
		}
		
		return null;
	}

	private void PressButton(FrontEndButton button)
	{
		// Set before the press, since a press that opens a screen clears it.
		m_selectedButton = button;
		
		button.OnPress();
	}

	/// <summary>
	/// A tap is a press and a release on the same button. "Launch" presses the button the screen
	/// picks after the last one pressed.
	/// </summary>
	private void UpdateInput()
	{
		// While locked or switching screens nothing counts, and a press still held afterwards
		// must be released first (like the one that closed a popup).
		if (m_inputLocked || m_transitioning)
		{
			m_pressedButton = null;
			m_inputWasDown = true;
			return;
		}
		
		Vector3 inputPos = Input.mousePosition;
		if (Input.touchCount > 0)
		{
			inputPos = Input.GetTouch(0).position;
		}
		
		if (Input.GetMouseButton(0))
		{
			if (!m_inputWasDown)
			{
				m_pressedButton = GetButtonAt(inputPos);
				m_inputWasDown = true;
			}
		}
		else
		{
			if (m_pressedButton && GetButtonAt(inputPos) == m_pressedButton)
			{
				PressButton(m_pressedButton);
			}
			
			m_pressedButton = null;
			m_inputWasDown = false;
		}
		
		if (Input.GetButtonDown("Launch"))
		{
			FrontEndButton nextButton = m_currentScreen.SelectNextButton(m_selectedButton);
			if (nextButton)
			{
				PressButton(nextButton);
			}
		}
	}

	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////

	private void Awake()
	{
		Instance = this;
		if (!SoundManager.Instance)
		{
			Instantiate(SoundManagerPrefab);
		}
	}

	private void Start()
	{
		// The loading screen stops time and a level may have slowed it; the menu runs at normal
		// speed.
		Time.timeScale = 1.0f;
		
		// While a loading screen is up, input waits for it to fade in (it unlocks it then).
		if (LoadingScreen.Active)
		{
			InputLocked = true;
		}
		else if (!LoadingScreen.Instance)
		{
			Instantiate(loadingScreenPrefab);
		}
	}

	private void Update()
	{
		// The opening screen waits for the first frame, when every screen has run Start (level
		// screens are set up and find their interface there).
		if (!m_currentScreen)
		{
			// "lastChapter" is saved by a level screen when it opens and cleared by
			// GameManager.LoadChapterMenu.
			FrontEndScreen screen = FindScreen(PlayerPrefs.GetString("lastChapter"));
			ShowScreen(screen ? screen : firstScreen, true);
		}
		
		if (m_transitioning)
		{
			m_transitionTimer -= Time.deltaTime;
			if (m_transitionTimer <= 0.0f)
			{
				m_transitioning = false;
				m_currentScreen.OnTransitionFinished();
			}
		}
		
		UpdateInput();
	}
}
