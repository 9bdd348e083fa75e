using UnityEngine;

/// <summary>
/// Single menu ship that either plays screen animations or flies to a button and orbits it. The
/// last instance to wake becomes Instance.
/// </summary>
public class FrontEndShip : MonoBehaviour
{
	public static FrontEndShip Instance;
	
	private enum State
	{
		Default,
		MovingToChapter,
		MovingToLevel,
		MovingToGalaxyScreen,
		Orbiting,
	}

	public string animationPrefix = "FrontEndShip_";

	public float chapterScreenScale = 0.5f;
	public float chapterScreenOrbitDistance = 2.0f;

	public float levelScreenChapterScale = 0.35f;
	public float levelScreenChapterOrbitDistance = 1.5f;
	
	public float levelScreenScale = 0.25f;
	public float levelScreenOrbitDistance = 1.0f;

	public float orbitSpeed = 5.0f;
	public float orbitSpeedMax = 10.0f;
	public float orbitDistanceFilter = 5.0f;
	public float orbitSpeedFilter = 5.0f;
	public float orbitVerticalOffset = 1.0f;
	
	public float transitionMovementSpeedMin = 10.0f;
	public float transitionDurationMax = 0.5f;
	public float rotationFilter = 10.0f;
	public float scaleFilter = 10.0f;

	public FrontEndButton[] buttons;
	public ParticleEmitter[] thrustParticleEmitters;
	public TrailRenderer trail;
	public GameObject changeDirectionEffect;
	
	public string galaxyScreenName;
	public Transform galaxyScreenTarget;
	
	public bool allowTransitionToLevels = false;

	/////////////////////////////////////////////////////////////////////////

	private State m_state;

	private Transform m_orbitTransform;
	private float m_orbitAngle;
	private float m_orbitDistance = 2.0f;
	private float m_orbitDistanceTarget = 2.0f;
	private float m_orbitSpeed;
	private float m_orbitDirection = 1.0f;
	
	private float m_transitionStartTime;
	private float m_transitionDuration = 0.5f;
	
	private Vector3 m_initialPosition;
	private Vector3 m_targetPosition;
	private float m_targetScale = 1.0f;
	private Quaternion m_targetRotation;

	private FrontEndButton_SelectChapter m_nextChapter;
	private string m_lastGameModeName;
	
	/////////////////////////////////////////////////////////////////////////

	public void OnTransition(FrontEndScreen previousScreen,
		FrontEndScreen nextScreen, bool snap)
	{
		// Animate the ship into the "idle" animation for the next screen if
		// it plays animations!
		if (snap && nextScreen.animateShip)
		{
			// When snapping, an animation already playing isn't cut off.
			if (!animation.isPlaying)
			{
				animation.Play(animationPrefix + nextScreen.screenName + "Idle");
			}
			m_state = State.Default;
		}

		// Animate the ship to the "to" animation for the next screen
		// if it plays both the current & next screen animations!
		else if (previousScreen.animateShip &&
			nextScreen.animateShip)
		{
			// Clip names follow the pattern prefix + screen name + "To" + screen name, and prefix
			// + screen name + "Idle"; a screen renamed without matching clips won't animate.
			animation.CrossFade(animationPrefix + previousScreen.screenName +
				"To" + nextScreen.screenName, 0.25f);
			animation.PlayQueued(animationPrefix + nextScreen.screenName + "Idle");
			m_state = State.Default;
		}
		
		// Otherwise...
		else
		{
			// Check if we're going to the chapter screen
			FrontEndScreen_ChapterSelection chapterScreen = nextScreen as FrontEndScreen_ChapterSelection;
			if (chapterScreen)
			{
				// Pull the level selection screen out
				FrontEndScreen_LevelSelection levelScreen = previousScreen as FrontEndScreen_LevelSelection;
				if (!levelScreen)
				{
					// Coming from anywhere except a level screen, the ship goes to the first
					// chapter that has an unrated level. If every chapter is fully rated, it picks
					// the one with the lowest total rating.
					int lowestChapterTotalRating = int.MaxValue;
					foreach (FrontEndScreen_LevelSelection levelScreenInChapter in chapterScreen.chapters)
					{
						// Calculate the total rating for this chapter and find out if we should
						// take it on to find out what we should zoom into!
						int levelsCompleted = 0;
						int chapterTotalRating = 0;
						foreach (LevelData level in levelScreenInChapter.ChapterData.levels)
						{
							int rating = level.GetRating();
							if (rating > 0)
							{
								chapterTotalRating += rating;
								levelsCompleted++;
							}
						}
						
						if (levelsCompleted < levelScreenInChapter.ChapterData.levels.Length)
						{
							levelScreen = levelScreenInChapter;
							break;
						}
						
						if (chapterTotalRating < lowestChapterTotalRating)
						{
							lowestChapterTotalRating = chapterTotalRating;
							levelScreen = levelScreenInChapter;
						}
					}
				}
			
				// If chapterScreen has no chapters, levelScreen is still null here and this
				// throws.
				TransitionScale(chapterScreenScale);
				TransitionToChapterSelection(levelScreen.chapterButton,
					chapterScreenOrbitDistance);
			}
			
			// Check if we're going to the level screen
			FrontEndScreen_LevelSelection nextLevelScreen =
				nextScreen as FrontEndScreen_LevelSelection;
			if (nextLevelScreen)
			{
				TransitionScale(levelScreenChapterScale);
				TransitionToChapterSelection(nextLevelScreen.chapterButton,
					levelScreenChapterOrbitDistance);
			}
			
			// Check if we're going to the galaxy screen
			FrontEndScreen_GalaxySelection galaxyScreen =
				nextScreen as FrontEndScreen_GalaxySelection;
			if (galaxyScreen)
			{
				FrontEndScreen_ChapterSelection chapterSelection =
					previousScreen as FrontEndScreen_ChapterSelection;
				TransitionToGalaxySelection(chapterSelection);
			}
		}
	}
	
	public void TransitionToChapterSelection(
		FrontEndButton_SelectChapter chapterButton, float orbitDistance)
	{
		// If we're already orbiting this button, just update the orbit distance target!
		if (m_orbitTransform == chapterButton.transform)
		{
			// When the ship already orbits this button, it only eases to the new distance, so it
			// never flies away and back.
			m_orbitDistanceTarget = orbitDistance;
			return;
		}
		
		DisableEffects();
		
		SetupOrbitTransition(chapterButton.transform, orbitDistance);
		
		m_state = State.MovingToChapter;
	}

	public void TransitionToLevel(FrontEndButton_SelectLevel levelButton)
	{
		if (allowTransitionToLevels)
		{
			DisableEffects();
			
			SetupOrbitTransition(levelButton.transform, levelScreenOrbitDistance);
			TransitionScale(levelScreenScale);
			
			m_state = State.MovingToLevel;
		}
	}
	
	public void TransitionToGalaxySelection(FrontEndScreen_ChapterSelection chapterSelection)
	{
		EnableEffects();
	
		// Stop orbiting - this looks goofy if we don't!
		m_orbitTransform = null;
		// Kept for Update, which builds the clip name from it after a 0.25 second delay.
		m_lastGameModeName = chapterSelection.gameModeName;
		m_transitionStartTime = Time.realtimeSinceStartup;
		
		TransitionScale(1.0f);
		
		m_state = State.Default;
		m_state = State.MovingToGalaxyScreen;
	}

	/////////////////////////////////////////////////////////////////////////

	private void EnableEffects()
	{
		if (m_state != State.Default)
		{
			// Enable the thrust!
			foreach (FrontEndButton button in buttons)
			{
				button.gameObject.SetActiveRecursively(true);
			}
			foreach (ParticleEmitter emitter in thrustParticleEmitters)
			{
				emitter.emit = true;
			}
		}
	}

	private void DisableEffects()
	{
		if (m_state == State.Default)
		{
			// Stop the animated idle so it doesn't override our changes
			animation.Stop();

			// Disable the thrust!
			foreach (FrontEndButton button in buttons)
			{
				button.gameObject.SetActiveRecursively(false);
			}
			foreach (ParticleEmitter emitter in thrustParticleEmitters)
			{
				emitter.emit = false;
			}
		}
	}
	
	/////////////////////////////////////////////////////////////////////////

	private void SetupOrbitTransition(Transform orbitTransform, float orbitDistance)
	{
		// Update our current orbit distance & transform
		m_orbitDistanceTarget = orbitDistance;
		m_orbitTransform = orbitTransform;
		
		// Figure out which orbit direction we are in (-1.0f for clockwise, 1.0f for counter-clockwise) and at
		// what angle around the orbited object we are...
		Vector3 transformToOrbited = orbitTransform.position - transform.position;
		// Removes the part along the button's forward axis, which leaves the offset in the orbit
		// plane.
		Vector3 orbitStartWorld = transformToOrbited -
			Vector3.Dot(transformToOrbited, orbitTransform.forward) * orbitTransform.forward;
	
		// Picks the orbit direction from which side of the target the ship faces, so it keeps
		// turning the way it already points.
		m_orbitDirection = -Mathf.Sign(Vector3.Dot(transform.forward, orbitStartWorld));
		
		float orbitStartDistance = orbitStartWorld.magnitude;
		
		// Already inside the orbit radius: the ship starts orbiting where it is and eases out to
		// the target distance.
		if (orbitStartDistance <= orbitDistance)
		{
			// Calculate the angle on the orbit we're currently at...
			m_orbitDistance = orbitStartDistance;
			
			Vector3 worldDestination = transform.position - orbitTransform.position;
			m_orbitAngle = Mathf.Atan2(
				Vector3.Dot(worldDestination, orbitTransform.up),
				Vector3.Dot(worldDestination, orbitTransform.right));
			
			m_targetRotation = Quaternion.LookRotation(worldDestination * m_orbitDirection, m_orbitTransform.forward);
			EnterOrbit();
		}
		else
		{
			// Calculate more about the orbit itself...
			float orbitAngleOffset = Mathf.Asin(orbitDistance / orbitStartDistance);
			
			Vector3 orbitPosition = Quaternion.AngleAxis(orbitAngleOffset *
				-m_orbitDirection * Mathf.Rad2Deg, orbitTransform.forward) * orbitStartWorld;
			Vector3 worldDestination = orbitPosition - orbitStartWorld;
			
			// Transition to the first position
			TransitionPosition(m_orbitTransform.position + worldDestination +
				m_orbitTransform.forward * orbitVerticalOffset);
			
			m_targetRotation = Quaternion.LookRotation(worldDestination * m_orbitDirection, m_orbitTransform.forward);
			
			m_orbitAngle = Mathf.Atan2(
				Vector3.Dot(worldDestination, orbitTransform.up),
				Vector3.Dot(worldDestination, orbitTransform.right));
				
			// Carries the approach speed into the orbit, capped at orbitSpeedMax; UpdateOrbiting
			// then eases it towards orbitSpeed.
			m_orbitSpeed = Mathf.Min(orbitSpeedMax, orbitPosition.magnitude / m_transitionDuration);
		}
	}

	private void EnterOrbit()
	{
		// Compute the new orbit angle & distance...
		Vector3 worldDestination = transform.position - m_orbitTransform.position - m_orbitTransform.forward * orbitVerticalOffset;
		m_orbitDistance = worldDestination.magnitude;
		m_orbitAngle = Mathf.Atan2(
			Vector3.Dot(worldDestination, m_orbitTransform.up),
			Vector3.Dot(worldDestination, m_orbitTransform.right));
		
		// Enter the orbit!
		m_state = State.Orbiting;
		UpdateOrbiting();
	}

	/////////////////////////////////////////////////////////////////////////

	private void UpdateOrbiting()
	{
		// Filter out our orbit distance & speed
		m_orbitDistance = Mathf.Lerp(m_orbitDistance, m_orbitDistanceTarget,
			orbitDistanceFilter * Time.deltaTime);
		m_orbitSpeed = Mathf.Lerp(m_orbitSpeed, orbitSpeed,
			orbitSpeedFilter * Time.deltaTime);

		// Update the translation
		Vector3 worldDestination = m_orbitTransform.right * (Mathf.Cos(m_orbitAngle) * m_orbitDistance) +
			m_orbitTransform.up * (Mathf.Sin(m_orbitAngle) * m_orbitDistance) +
			m_orbitTransform.forward * orbitVerticalOffset;
		transform.position = m_orbitTransform.position +
			worldDestination;
			
		m_targetRotation = Quaternion.LookRotation(worldDestination * m_orbitDirection, m_orbitTransform.forward);
		
		// Move along the orbit distance
		m_orbitAngle += Time.deltaTime * (m_orbitSpeed / m_orbitDistance) * m_orbitDirection;
	}

	private void TransitionPosition(Vector3 targetPosition)
	{
		// Set up our transition...
		m_initialPosition = transform.position;
		m_targetPosition = targetPosition;
		m_transitionStartTime = Time.realtimeSinceStartup;

		// Calculate the transition time & limit the top speed of the ship...
		float targetDistance = Vector3.Distance(m_targetPosition, m_initialPosition);
		
		// Guards against a NaN distance so the duration is never NaN.
		if (!float.IsNaN(targetDistance))
		{
			// The time is capped at transitionDurationMax, and the speed never drops below
			// transitionMovementSpeedMin: 2 units take 0.2 s at the minimum speed of 10, and 20
			// units take 0.5 s.
			float targetSpeed = Mathf.Max(targetDistance / transitionDurationMax, transitionMovementSpeedMin);
			m_transitionDuration = targetDistance / targetSpeed;
		}
		else
		{
			m_transitionDuration = 0.01f;
		}
		
		// Fire off a consolididated burst of effects if we are not charging from the default state!
		if (m_state != State.Default)
		{
			// Is this a direction change? Right now, counter-clockwise
			// is the positive direction for a right-handed coordinate system!
			if (m_state != State.Orbiting ||
				Vector3.Dot(m_targetPosition - m_initialPosition, transform.right) < 0)
			{
				// Switching it off and on restarts the effect.
				changeDirectionEffect.active = false;
				changeDirectionEffect.active = true;
			}
		}
	}
	
	// Updates our position transition, returning the transition progress (clamped to 1.0f)
	private float UpdatePositionTransition()
	{
		// Real time is used, so the flight isn't affected by Time.timeScale. The result reaches
		// exactly 1.0, which the == checks in Update rely on.
		float transitionPosition = Mathf.Min(1.0f,
			(Time.realtimeSinceStartup - m_transitionStartTime) / m_transitionDuration);
		transform.position = Vector3.Lerp(
			m_initialPosition,
			m_targetPosition,
			transitionPosition);

		return transitionPosition;
	}

	private void TransitionScale(float targetScale)
	{
		m_targetScale = targetScale;
	}
	
	private void UpdateScaleTransition()
	{
		// The filter is framerate-dependent exponential smoothing; the x scale stands for all
		// three axes, and the trail width follows it.
		float scale = Mathf.Lerp(transform.localScale.x, m_targetScale, scaleFilter * Time.deltaTime);
		trail.startWidth = scale;
		transform.localScale = Vector3.one * scale;
	}

	/////////////////////////////////////////////////////////////////////////

	private void Update()
	{
		// Transition our position...
		switch (m_state)
		{
		// Move our transform to the chapter button...
		case State.MovingToChapter:
			if (UpdatePositionTransition() == 1.0f)
			{
				EnterOrbit();
			}
			break;

		// Move our transform to the level button...
		case State.MovingToLevel:
			if (UpdatePositionTransition() == 1.0f)
			{
				EnterOrbit();
			}
			break;
			
		case State.MovingToGalaxyScreen:
			// Wait for the transition from the chapter screen animation to
			// finish before beginning it...
			float galaxyScreenTransitionDelta = Time.realtimeSinceStartup - m_transitionStartTime;
			if (galaxyScreenTransitionDelta > 0.25f)
			{
				animation.Play(animationPrefix + m_lastGameModeName +
					"To" + galaxyScreenName);
				animation.PlayQueued(animationPrefix + galaxyScreenName + "Idle");
				m_state = State.Default;
			}
			break;

		// Orbit the chapter button
		case State.Orbiting:
			UpdateOrbiting();
			break;
		}
		
		// Filter out our current rotation & scale
		transform.rotation = Quaternion.Slerp(transform.rotation, m_targetRotation,
			rotationFilter * Time.deltaTime);
		UpdateScaleTransition();
	}
	
	/////////////////////////////////////////////////////////////////////////

	protected void Awake()
	{
		Instance = this;
	}
}
