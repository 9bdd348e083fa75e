/*
 * Runs the pause and end-of-level overlay. Show chooses the buttons and the show animation, locks
 * game input and records the real time, so Update can hold back input for set delays. Update steps
 * animations by the real-time delta. A new press goes to OnClick, a held press to UpdateDragging,
 * and a release to UpdateNoInput, which also handles key shortcuts. Dragging pans
 * ShipFollowCamera, release flings with decay, and pinching zooms. Any pan or zoom switches to the
 * minimise animation and hides the drag hint shown after dragHintDelay.
 */
using UnityEngine;

public class UIPauseScreen : CameraViewport
{
	public GameObject pausedText;
	public GameObject resumeButton;
	public GameObject menuButton;
	public GameObject restartButton;
	public GameObject nextButton;
	public GameObject chapterButton;
	
	public UIPauseScreenToggleButton musicButton;
	public UIPauseScreenToggleButton sfxButton;
	
	public AnimationClip showAnimation;
	public AnimationClip showDelayedButtonsAnimation;
	public AnimationClip showNoButtonsAnimation;
	public AnimationClip revealButtonsAnimation;
	public AnimationClip minimiseAnimation;
	
	public LayerMask inputLayerMask;
	
	public UISignpostPopup skipLevelSignpost;
	public UISignpostPopup dragScreenSignpost;
	
	public float allowButtonPressDelay = 0.25f;
	public float allowDragDelay = 0.5f;
	public float dragHintDelay = 3.0f;
	
	public float cameraFlingDrag = 5f;
	public float cameraEdgeBuffer = 10f;
	public float cameraBlendFilter = 2f;
	
	/// <summary>
	/// Set once a scene-changing action is chosen, so a second press cannot start another load; it
	/// is separate from GameInputManager's lock.
	/// </summary>
	private bool m_inputLocked = false;
	
	private bool m_buttonsShown;
	
	private float m_showTime;
	private float m_lastTime;
	
	private string m_currentAnimation;
	
	private bool m_hasDragged = false;
	
	/// <summary>
	/// Starts true, so a press still held when the screen opens is not taken as a new click; only a
	/// frame with no press clears it.
	/// </summary>
	private bool m_clicking = true;
	
	private bool m_dragging = false;
	
	private bool m_flinging = false;
	
	/// <summary>
	/// Camera target built up by drag and fling; it is passed by ref to SetTargetFramed, so the
	/// camera can adjust it.
	/// </summary>
	private Vector3 m_dragCumulativePos;
	private Vector3 m_lastDragPos;
	
	private Vector3 m_flingVelocity;
	
	private bool m_shownDragHint;
	
	private Animation m_dragSignpostAnimation;
	private string m_dragSignpostAnimName;
	
	/// <summary>
	/// Finger id of touch 0 on the previous frame; when it changes mid-drag, the drag origin is
	/// reset so the jump between fingers does not pan.
	/// </summary>
	private int m_primaryFingerId;
	
	public bool ButtonsShown
	{
		get
		{
			return m_buttonsShown;
		}
	}
	
	public bool InputLocked
	{
		get
		{
			return m_inputLocked;
		}
		set
		{
			m_inputLocked = value;
		}
	}
	
	public void Show(bool paused, bool showDelayedButtons, bool hideNextButton)
	{
		// Reactivating the whole hierarchy undoes buttons hidden by an earlier Show before the
		// checks below hide the unwanted ones.
		gameObject.SetActiveRecursively(true);
		
		dragScreenSignpost.gameObject.SetActiveRecursively(false);
		
		if (!paused)
		{
			// level is still running, don't show paused or resume buttons
			pausedText.SetActiveRecursively(false);
			resumeButton.SetActiveRecursively(false);
		}
		
		// Next appears only when a next level exists and hideNextButton is false; otherwise
		// chapter takes its place, and hideNextButton removes both.
		if (GameManager.Instance.NextLevel == null || hideNextButton)
		{
			nextButton.SetActiveRecursively(false);
			
			if (hideNextButton)
			{
				chapterButton.SetActiveRecursively(false);
			}
		}
		else
		{
			chapterButton.SetActiveRecursively(false);
		}
		
		// The toggle image marks the disabled state, hence the negation.
		musicButton.Toggled = !SoundManager.Instance.MusicEnabled;
		sfxButton.Toggled = !SoundManager.Instance.SFXEnabled;
	
		m_showTime = Time.realtimeSinceStartup;
		m_lastTime = m_showTime;
		m_clicking = true;
		
		m_hasDragged = false;
		
		m_dragging = false;
		m_flinging = false;
		
		m_shownDragHint = false;
		
		// A pause uses the full show animation. When not paused, showDelayedButtons picks the clip
		// that brings buttons in late or the one with none, which RevealButtons can follow.
		if (paused)
		{
			m_buttonsShown = true;
			
			m_currentAnimation = showAnimation.name;
		}
		else
		{
			if (showDelayedButtons)
			{
				m_buttonsShown = true;
				
				m_currentAnimation = showDelayedButtonsAnimation.name;
			}
			else
			{
				m_buttonsShown = false;
				
				m_currentAnimation = showNoButtonsAnimation.name;
			}
		}
		
		animation.Play(m_currentAnimation);
		
		GameInputManager.Instance.InputLocked = true;
	}
	
	/// <summary>
	/// Acts only when Show started without buttons, so repeat calls replay nothing.
	/// </summary>
	public void RevealButtons()
	{
		if (!m_buttonsShown)
		{
			m_buttonsShown = true;
			
			m_currentAnimation = revealButtonsAnimation.name;
			
			animation.Play(m_currentAnimation);
		}
	}
	
	public void Hide()
	{
		gameObject.SetActiveRecursively(false);
		if (GameInputManager.Instance)
		{
			GameInputManager.Instance.InputLocked = false;
		}
	}
	
	/// <summary>
	/// Maps a screen pixel to camera-relative units on the XZ plane: the centre maps to 0 and the
	/// edges to ±orthographicSize×aspect across and ±orthographicSize up. With size 5 and aspect
	/// 1.5, the right edge gives x 7.5.
	/// </summary>
	Vector3 GetDragPos(Vector3 inputPos)
	{
		var c = Camera.main;
		
		return new Vector3(
				((inputPos.x / Screen.width) * 2.0f - 1.0f) * c.orthographicSize * c.aspect,
				0.0f,
				((inputPos.y / Screen.height) * 2.0f - 1.0f) * c.orthographicSize
				);
	}
	
	/// <summary>
	/// On the first frame of a press, raycasts through this viewport's camera up to 10 units
	/// against the button colliders and returns on a match. A press that hits no button starts a
	/// drag if the level is unfinished and panning is allowed.
	/// </summary>
	void OnClick(Vector3 inputPos)
	{
		m_clicking = true;
		
		if (!m_inputLocked)
		{
			Ray ray = camera.ScreenPointToRay(inputPos);

			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 10, inputLayerMask.value))
			{
				if (hit.collider == menuButton.collider)
				{
					m_inputLocked = true;
					
					GameManager.Instance.LoadMenu();
					
					return;
				}
				
				if (hit.collider == restartButton.collider)
				{
					m_inputLocked = true;
					
					GameManager.Instance.RestartLevel();
					
					return;
				}
				
				if (hit.collider == resumeButton.collider)
				{
					GameManager.Instance.Paused = false;
					
					return;
				}
				
				if (hit.collider == nextButton.collider)
				{
					m_inputLocked = true;
					
					GameManager.Instance.LoadNextLevel();
					
					return;
				}
				
				if (hit.collider == chapterButton.collider)
				{
					m_inputLocked = true;
					
					GameManager.Instance.LoadChapterMenu();
					
					return;
				}
				
				// Flips the stored sound setting, then the button's own OnClick flips its toggle
				// image and plays its click effect.
				if (hit.collider == musicButton.collider)
				{
					SoundManager.Instance.MusicEnabled = !SoundManager.Instance.MusicEnabled;
					
					musicButton.OnClick();
					
					return;
				}
				
				if (hit.collider == sfxButton.collider)
				{
					SoundManager.Instance.SFXEnabled = !SoundManager.Instance.SFXEnabled;
					
					sfxButton.OnClick();
					
					return;
				}
				
				// The leaderboard button belongs to the rating panel, so it is checked only while
				// that panel exists.
				if (UILevelRating.Instance && hit.collider == UILevelRating.Instance.leaderboardButton.collider)
				{
					SocialManager.Instance.ShowLeaderboard(GameManager.Instance.CurrentLevel.levelName);
					
					return;
				}
			}
			
			if (!GameManager.Instance.Finished
			&&  GameManager.Instance.allowPausePanning)
			{
				m_hasDragged = true;
				
				var pos = GetDragPos(inputPos);
				
				m_dragging = true;
				
				m_lastDragPos = pos;
				
				// The drag starts from the camera's present position, not from where the last drag
				// ended.
				m_dragCumulativePos = ShipFollowCamera.Instance.transform.position;
			}
		}
	}
	
	/// <summary>
	/// Pans against the pointer at twice its speed: moving 0.5 units right moves the target 1 unit
	/// left. The fling velocity becomes -1/deltaTime, ready for release.
	/// </summary>
	void UpdateDragging(float deltaTime, Vector3 inputPos)
	{
		var pos = GetDragPos(inputPos);
		
		var delta = pos - m_lastDragPos;
		delta.y = 0;
		
		delta *= 2f; // speed mod
		
		m_dragCumulativePos -= delta;
		
		ShipFollowCamera.Instance.SetTargetFramed(ref m_dragCumulativePos, cameraEdgeBuffer);
		
		ShipFollowCamera.Instance.BlendToExistingTargetPosition(cameraBlendFilter * deltaTime, 0.1f);
		
		m_lastDragPos = pos;
		
		m_flingVelocity = -delta / deltaTime;
	}
	
	/// <summary>
	/// Runs each frame no press is held, once the button delay has passed; clearing m_clicking lets
	/// the next press count as a click.
	/// </summary>
	void UpdateNoInput(float deltaTime)
	{
		m_clicking = false;

		if (m_dragging)
		{
			// Releasing after a drag, fling the camera
			ShipFollowCamera.Instance.BoostSpeed(1f);
			m_dragging = false;
			m_flinging = true;
		}
		
		if (m_flinging)
		{
			// The lerp removes cameraFlingDrag×deltaTime of the speed each frame, about 8% at drag
			// 5 and 60 fps. The fling ends when the blend reports the camera is on target.
			m_flingVelocity = Vector3.Lerp(m_flingVelocity, Vector3.zero, cameraFlingDrag * deltaTime);
			
			m_dragCumulativePos += m_flingVelocity * deltaTime;
			
			ShipFollowCamera.Instance.SetTargetFramed(ref m_dragCumulativePos, cameraEdgeBuffer);
			
			if (ShipFollowCamera.Instance.BlendToExistingTargetPosition(cameraBlendFilter * deltaTime, 0.1f))
			{
				m_flinging = false;
			}
		}
		
		// Escape unpauses whatever the lock or button state.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			GameManager.Instance.Paused = false;
		}
		else if (m_buttonsShown && !m_inputLocked)
		{
			if (menuButton.active && Input.GetButtonDown("Back"))
			{
				m_inputLocked = true;
				
				GameManager.Instance.LoadMenu();
			}
			else if (restartButton.active && Input.GetButtonDown("Restart"))
			{
				m_inputLocked = true;
				
				GameManager.Instance.RestartLevel();
			}
			else if (Input.GetButtonDown("Launch"))
			{
				if (nextButton.active)
				{
					m_inputLocked = true;
					
					GameManager.Instance.LoadNextLevel();
				}
				else if (chapterButton.active)
				{
					m_inputLocked = true;
					
					GameManager.Instance.LoadChapterMenu();
				}
				else if (restartButton.active)
				{
					m_inputLocked = true;
					
					GameManager.Instance.RestartLevel();
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Real time keeps the screen working while the game is paused; because Show resets
		// m_lastTime, the first delta is measured from Show.
		var currTime = Time.realtimeSinceStartup;
		
		var deltaTime = currTime - m_lastTime;
		
		m_lastTime = currTime;
		
		var timeElapsed = currTime - m_showTime;
		
		// Pinches are ignored before allowDragDelay; after it, the first pinch or drag switches to
		// the minimise clip once.
		if (timeElapsed > allowDragDelay)
		{
			if (!m_inputLocked
			&& !GameManager.Instance.Finished
			&& GameInputManager.Instance.InputPinchDelta != 0
			)
			{
				ShipFollowCamera.Instance.Zoom(GameInputManager.Instance.InputPinchDelta * deltaTime);
				m_hasDragged = true;
			}
			
			if (m_hasDragged && m_currentAnimation != minimiseAnimation.name)
			{
				m_currentAnimation = minimiseAnimation.name;

				animation.Play(minimiseAnimation.name);
			}
		}
		
		// Clip time is advanced by hand with the real-time delta, so the animation moves even
		// while scaled time stands still.
		animation[m_currentAnimation].time += deltaTime;

		if (timeElapsed > allowButtonPressDelay)
		{
			var inputPos = Input.mousePosition;
			
			// Touch 0 replaces the mouse position, but GetMouseButton(0) below still decides
			// whether a press is held.
			if (Input.touchCount > 0)
			{
				var touch = Input.GetTouch(0);
				if (touch.fingerId != m_primaryFingerId)
				{
					m_primaryFingerId = touch.fingerId;
					
					if (m_dragging)
					{
						m_lastDragPos = GetDragPos(touch.position);
					}
				}
	
				inputPos = touch.position;
			}
			
			if (Input.GetMouseButton(0)) {
				if (!m_clicking)
				{
					OnClick(inputPos);
				}
				else
				{
					if (m_dragging && !m_inputLocked)
					{
						UpdateDragging(deltaTime, inputPos);
					}
				}
			}
			else
			{
				UpdateNoInput(deltaTime);
			}
		}
		
		// The hint appears at most once per Show, and only if nothing was panned or pinched by
		// dragHintDelay. A later drag hides it and saves it as completed.
		if (!m_shownDragHint)
		{
			if (!GameManager.Instance.Finished
			&& !m_hasDragged
			&& timeElapsed > dragHintDelay)
			{
				dragScreenSignpost.Show();
				m_shownDragHint = true;
				
				m_dragSignpostAnimation = dragScreenSignpost.animation;
				m_dragSignpostAnimName = dragScreenSignpost.showAnimation.name;
			}
		}
		else
		{
			if (m_hasDragged && dragScreenSignpost.Showing)
			{
				dragScreenSignpost.Hide(true);
				
				m_dragSignpostAnimName = dragScreenSignpost.hideAnimation.name;
			}
			
			// The signpost's clip is also stepped by real time, moving to its hide clip once
			// hidden.
			m_dragSignpostAnimation[m_dragSignpostAnimName].time += deltaTime;
		}
	}
}
