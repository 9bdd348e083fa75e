/*
 * Base for modal popups that open in Start. Content starts at zero scale, the show clip plays and
 * input waits minShowTime real seconds. After that Update lights the optional paw and calls
 * UpdateInput, which hides on the first new press. The hide clip's end calls OnFinishedHide, which
 * destroys the object. The front end's input is locked only when no game input manager exists.
 */
using UnityEngine;

public class UIPopup : CameraViewport
{
	public float minShowTime = 2.0f;
	public Transform content;
	public SpriteText line1;
	public SpriteText line2;
	public SpriteText starCount;
	public UIGlowingPaw glowingPaw;
	public SoundEffect closeSound;
	public AnimationClip showAnimation;
	public AnimationClip hideAnimation;
	public bool backButtonPressOnClose = false;
	
	private float m_allowInputTime;
	
	/// <summary>
	/// Starts true, so a press still held when input opens must be released before it counts;
	/// subclasses share it.
	/// </summary>
	protected bool m_clicking = true;

	private bool m_hiding;

	public void Show()
	{
		if (GameInputManager.Instance)
		{
		}
		else if (FrontEnd.Instance)
		{
			FrontEnd.Instance.InputLocked = true;
		}
		
		m_allowInputTime = Time.realtimeSinceStartup + minShowTime;
		
		if (glowingPaw)
		{
			glowingPaw.Hide();
		}
		
		if (starCount)
		{
			GameModeData gameMode;
			LevelData level;
			
			// Shows the current game mode's star total, or a dash when there is no game manager or
			// no current level.
			if (GameManager.Instance && GameManager.Instance.data.GetCurrentLevel(out gameMode, out level))
			{
				starCount.Text = gameMode.CalculateStarCount().ToString();
			}
			else
			{
				starCount.Text = "-";
			}
		}
		
		animation.Play(showAnimation.name);
	}

	public void Hide()
	{
		m_hiding = true;
		
		if (GameInputManager.Instance)
		{
		}
		else if (FrontEnd.Instance)
		{
			FrontEnd.Instance.InputLocked = false;
		}
		
		if (glowingPaw)
		{
			glowingPaw.Hide();
		}
		
		closeSound.PlaySound();
		
		animation.Play(hideAnimation.name);
	}
	
	public void OnFinishedHide()
	{
		Destroy(gameObject);
	}
	
	protected virtual void UpdateInput()
	{
		if (Input.GetMouseButton(0) || Input.GetButtonDown("Pause") || Input.GetButtonDown("Launch") || Input.GetButtonDown("Back"))
		{
			if (!m_clicking)
			{
				m_clicking = true;
				
				Hide();
			}
		}
		else
		{
			m_clicking = false;
		}
	}

	private void Awake()
	{
		content.localScale = Vector3.zero;
	}
	
	protected override void Start()
	{
		base.Start();
		
		Show();
	}
	
	// Update is called once per frame
	private void Update ()
	{
		if (!m_hiding
		&& Time.realtimeSinceStartup > m_allowInputTime)
		{
			if (glowingPaw)
			{
				glowingPaw.Show();
			}
		
			UpdateInput();
		}
	}
}
