/*
 * Reads player input each frame and turns it into pause toggles and orbit-target choices for the
 * ship. Update waits out a short start delay, computes pinch state, then runs pause and orbit
 * detection only while a ship exists and input is unlocked. Orbit choice depends on the input
 * mode: a tap raycasts under the cursor, a gesture uses the filtered mouse motion, and a timed tap
 * uses the ship's facing. The last two score every orbit target by distance and angle from the
 * ship. SelectOrbitTarget then applies the choice and replays a marker effect, which Start must
 * have created first.
 */
using UnityEngine;

public class GameInputManager : MonoBehaviour
{
	public enum InputMode
	{
		Tap,
		Gesture,
		TimedTap,
	}

	/// <summary>
	/// Assigned in Awake, so the last instance to wake is the one other code reaches.
	/// </summary>
	public static GameInputManager Instance;
	
	public LayerMask orbitTargetLayerMask;
	public GameObject selectOrbitTargetEffect;
	
	/// <summary>
	/// Lerp factor per second: at 30 and a delta time of 1/60 the factor is 0.5, so each frame the
	/// filtered delta moves halfway toward the raw delta.
	/// </summary>
	public float gestureFilter = 30;
	public float gestureDeadZone = 1.25f;
	/// <summary>
	/// Distance is measured on the XZ plane; targets at or beyond this distance are skipped.
	/// </summary>
	public float gestureSelectDistanceMax = 50;
	/// <summary>
	/// Degrees between the aim direction and a target's angular span; targets at or past this are
	/// skipped.
	/// </summary>
	public float gestureSelectAngleMax = 45;
	public float gestureSelectDistanceWeight = 1;
	public float gestureSelectAngleWeight = 1;
	/// <summary>
	/// Seconds of real time that must pass after one gesture selection before the next.
	/// </summary>
	public float gestureIntervalMin = 0.25f;
	
	public bool InputPinching
	{
		get { return m_inputPinching; }
	}
	
	public float InputPinchDelta
	{
		get { return m_inputPinchDelta; }
	}
	
	public bool InputLocked
	{
		get { return m_inputLocked; }
		set
		{
			if (m_inputLocked != value)
			{
				m_inputLocked = value;
				
				// Setting both latches on unlock means a mouse button or multi-touch still held
				// must be released before it can select a target or toggle pause.
				if (!value)
				{
					m_inputWasDown = true;
					m_multiTouchPressed = true;
				}
				
				if (m_inputMode == InputMode.Gesture || m_inputMode == InputMode.TimedTap)
				{
					Debug.Log("Locking cursor: " + !value);
					Screen.lockCursor = !value;
				}
			}
		}
	}

	private InputMode m_inputMode;
	private bool m_inputLocked;
	
	private bool m_inputPinching;
	private float m_inputPinchDelta;
	
	private GameObject m_selectOrbitTargetEffectInstance;
	/// <summary>
	/// Starting true means a button already held when the scene starts does not count as a fresh
	/// press.
	/// </summary>
	private bool m_inputWasDown = true;
	private bool m_multiTouchPressed = true;
	private Vector2 m_filteredMouseDelta;
	
	private float m_nextAllowedGestureTime;
	
	/// <summary>
	/// Seconds of scaled game time during which Update ignores all input.
	/// </summary>
	private float m_inputDelay = 0.25f;
	
	private Vector3 gestureStartPos;
	private Vector2 m_gestureDir;
	
	/// <summary>
	/// Projects the movement of the first two touches onto the line from touch 0 to touch 1. For
	/// touches at (0,0) and (100,0), with touch 1 moving +5 in x and touch 0 moving −5, the delta
	/// is 5 − (−5) = 10, so spreading is positive and closing is negative.
	/// </summary>
	private void DetectPinch()
	{
		if (Input.touchCount > 1)
		{
			Vector2 pos1 = Input.touches[0].position;
			Vector2 pos2 = Input.touches[1].position;
			
			Vector2 lineDirection = (pos2 - pos1).normalized;
		
			m_inputPinchDelta = Vector2.Dot(Input.touches[1].deltaPosition, lineDirection) - Vector2.Dot(Input.touches[0].deltaPosition, lineDirection);
			m_inputPinching = m_inputPinchDelta != 0;
			
			Debug.Log("Val: " + m_inputPinchDelta + ", " + Input.touches[0].deltaPosition + ", " + Input.touches[1].deltaPosition + ", " + lineDirection);
		}
		else
		{
			m_inputPinching = false;
			m_inputPinchDelta = 0.0f;
		}
	}

	/// <summary>
	/// A multi-touch toggles pause once per press, because the latch clears only when fewer than
	/// two touches remain.
	/// </summary>
	private void DetectPause()
	{
		if (Input.touchCount > 1)
		{
			if (!m_multiTouchPressed)
			{
				GameManager.Instance.Paused = !GameManager.Instance.Paused;
				
				m_multiTouchPressed = true;
				// Returning here keeps the Pause button from toggling a second time in the same
				// frame.
				return;
			}
		}
		else if (m_multiTouchPressed)
			m_multiTouchPressed = false;
		
		if (Input.GetButtonDown("Pause"))
			GameManager.Instance.Paused = !GameManager.Instance.Paused;
	}

	private void DetectOrbitSelect()
	{
		// The Reverse button reselects the target the ship is already orbiting.
		if (Ship.Instance.CurrentOrbitTarget && Input.GetButtonDown("Reverse"))
		{
			SelectOrbitTarget(Ship.Instance.CurrentOrbitTarget);
		}
		
		switch (m_inputMode)
		{
 			case InputMode.Tap:
				{
					if (Input.GetMouseButton(0))
					{
						// The latch makes the raycast run only on the first frame the button is
						// held.
						if (!m_inputWasDown)
						{
							Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
							
							ray.origin += Vector3.up * 50.0f;
							
							RaycastHit hit;
							if (Physics.Raycast(ray, out hit, 100.0f, orbitTargetLayerMask.value))
							{
								OrbitTarget orbitTarget = hit.transform.GetComponent<OrbitTarget>();
								
								// A hit on an invisible target, or on one that disallows orbit, is
								// ignored.
								if (orbitTarget && !orbitTarget.invisible && !orbitTarget.disallowOrbit)
									SelectOrbitTarget(orbitTarget);
							}
							
							m_inputWasDown = true;
						}
					}
					else
					{
						m_inputWasDown = false;
					}
				}
				break;
			case InputMode.Gesture:
				{
					// The cooldown uses real time, so time scale does not affect it, and the
					// filter does not update while the cooldown lasts.
					if (Time.realtimeSinceStartup >= m_nextAllowedGestureTime)
					{
						// Filter the mouse delta, so that when we stop gesturing the mouse delta slows down.
						Vector2 mouseDelta = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
						m_filteredMouseDelta = Vector2.Lerp(m_filteredMouseDelta, mouseDelta, gestureFilter * Time.deltaTime);
						
						float filteredMouseMagnitude = m_filteredMouseDelta.magnitude;
						
						// Filter out small movements, which are hard to control behind a certain threshold.
						// Still leave some room for filtering effect.
						if (filteredMouseMagnitude < 0.1f)
						{
							// Once the filtered delta falls below 0.1 it is cleared to zero, so
							// the Lerp does not leave a slow residual drift.
							m_filteredMouseDelta = Vector2.zero;
							filteredMouseMagnitude = 0;
						}
						
						if (filteredMouseMagnitude > gestureDeadZone)
						{
							Vector3 mouseDeltaNormalized = m_filteredMouseDelta * (1.0f / filteredMouseMagnitude);
							SelectOrbitTargetInDirection(mouseDeltaNormalized);
							m_nextAllowedGestureTime = Time.realtimeSinceStartup + gestureIntervalMin;
							
							// The start position and direction are kept only for the gizmo drawn
							// in OnDrawGizmos.
							gestureStartPos = Ship.Instance.transform.position;
							m_gestureDir = mouseDeltaNormalized;
						}
					}
				}
				break;
			case InputMode.TimedTap:
				{
					if (Input.GetButtonDown("Launch") || Input.GetMouseButtonDown(0))
					{
						// The ship's forward vector is flattened to XZ, with z stored as y, to
						// match the plane used for target deltas in the scoring.
						Vector2 shipDir = new Vector2(Ship.Instance.modelTransform.forward.x, Ship.Instance.modelTransform.forward.z);
						shipDir.Normalize();
						SelectOrbitTargetInDirection(shipDir);
						
						gestureStartPos = Ship.Instance.transform.position;
						m_gestureDir = shipDir;
					}
				}
				break;
		}
	}

	private void SelectOrbitTargetInDirection(Vector2 direction)
	{
		Vector3 shipPos = Ship.Instance.transform.position;
		// While SpiderWebCount is positive the current target is not excluded, so it can be chosen
		// again.
		OrbitTarget currentOrbitTarget = Ship.Instance.SpiderWebCount > 0 ? null : Ship.Instance.CurrentOrbitTarget;
		
		float mouseAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

		// Null out what orbit the player is after.
		OrbitTarget gestureOrbitTarget = null;
		float gestureScore = 0;
		
		// All OrbitTarget objects in the scene are scanned on each call.
		OrbitTarget[] orbitTargets = FindObjectsOfType(typeof(OrbitTarget)) as OrbitTarget[];
		
		foreach (OrbitTarget orbitTarget in orbitTargets)
		{
			if (orbitTarget.invisible || orbitTarget.disallowOrbit || orbitTarget == currentOrbitTarget)
				continue;
			
			Vector3 vectorDelta = orbitTarget.transform.position - shipPos;
			Vector2 vector2Delta = new Vector2(vectorDelta.x, vectorDelta.z);
			float distance = vector2Delta.magnitude;
			
			if (distance >= gestureSelectDistanceMax)
				continue;
			
			// At zero distance the vector is left at zero rather than divided by zero.
			if (distance > float.Epsilon)
				vector2Delta *= 1.0f / distance;
			
			float orbitAngleAbsolute = Mathf.Atan2(vector2Delta.y, vector2Delta.x) * Mathf.Rad2Deg;
			// Half-width of the cone a target of radius orbitTarget.distance covers: at distance
			// 20 with radius 10, asin(0.5) gives 30°. If the ship is inside that radius the ratio
			// exceeds 1, Asin returns NaN, both tests below fail, and delta stays 0.
			float orbitDeltaAngle = Mathf.Asin(orbitTarget.distance / distance) * Mathf.Rad2Deg;
			
			float left = Mathf.DeltaAngle(orbitAngleAbsolute + orbitDeltaAngle, mouseAngle);
			float right = Mathf.DeltaAngle(orbitAngleAbsolute - orbitDeltaAngle, mouseAngle);
			
			float delta = 0;
			
			// With a bearing of 0 and a half-width of 30, an aim of 45 gives left = 15, so delta =
			// min(15, 45) = 15. An aim of 10 gives left = −20 and right = 40, meaning it lies
			// inside the cone, so delta stays 0.
			if (left >= 0 || right <= 0)
				delta = Mathf.Min(Mathf.Abs(left), Mathf.Abs(right));
			
			if (delta >= gestureSelectAngleMax)
				continue;
			
			float distanceRatio = distance / gestureSelectDistanceMax;
			float angleRatio = delta / gestureSelectAngleMax;
			
			// Both ratios are below 1 for any target that reaches this line, so its score is
			// positive. At distance 25 of 50 and delta 15 of 45 the score is 0.5 × 2/3 ≈ 0.33. The
			// highest score wins, and on a tie the first target found is kept.
			float combinedScore = (1.0f - distanceRatio) * (1.0f - angleRatio);
			
			if (combinedScore > gestureScore)
			{
				gestureScore = combinedScore;
				gestureOrbitTarget = orbitTarget;
			}
		}
		
		if (gestureOrbitTarget)
		{
			SelectOrbitTarget(gestureOrbitTarget);
		}
	}
	
	/// <summary>
	/// In the tutorial this only sets a clockwise next target, and only if that target changes.
	/// Otherwise it notifies GameManager and replays the marker only when MoveToOrbit succeeds.
	/// </summary>
	private void SelectOrbitTarget(OrbitTarget orbitTarget)
	{
		if (GameManager.Instance.TutorialActive)
		{
			if (Ship.Instance.NextOrbitTarget != orbitTarget)
			{
				Ship.Instance.SetNextOrbitTarget(orbitTarget, OrbitDirection.Clockwise);
							
				m_selectOrbitTargetEffectInstance.transform.position = orbitTarget.transform.position;
				// Turning the effect off and then on restarts it at the new position.
				m_selectOrbitTargetEffectInstance.SetActiveRecursively(false);
				m_selectOrbitTargetEffectInstance.SetActiveRecursively(true);
			}
		}
		else
		{
			GameManager.Instance.OnOrbitClicked(orbitTarget);
			
			if (Ship.Instance.MoveToOrbit(orbitTarget, false, OrbitDirection.Undefined))
			{
				m_selectOrbitTargetEffectInstance.transform.position = orbitTarget.transform.position;
				m_selectOrbitTargetEffectInstance.SetActiveRecursively(false);
				m_selectOrbitTargetEffectInstance.SetActiveRecursively(true);
			}
		}
	}
	
	private void Awake()
	{
		Instance = this;

		if (m_inputMode == InputMode.Gesture)
		{
			Screen.lockCursor = true;
		}
	}
	
	private void Start()
	{
		// SelectOrbitTarget needs this instance to exist, so no selection may happen before Start.
		m_selectOrbitTargetEffectInstance = Instantiate(selectOrbitTargetEffect) as GameObject;
		m_selectOrbitTargetEffectInstance.transform.parent = transform;
		m_selectOrbitTargetEffectInstance.SetActiveRecursively(false);
	}
	
	private void Update()
	{
		if (GameManager.Instance.Finished)
			return;
		
		if (m_inputDelay > 0.0f)
		{
			m_inputDelay -= Time.deltaTime;
			return;
		}
		
		DetectPinch();
		
		// Pinch state is still updated while input is locked or no ship exists.
		if (!Ship.Instance || m_inputLocked)
			return;
		
		DetectPause();
		DetectOrbitSelect();
	}
	
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		// Draws the direction of the last gesture or timed tap, 5 units long, from the ship's
		// position at that moment.
		Gizmos.DrawLine(gestureStartPos, gestureStartPos + new Vector3(m_gestureDir.x, 0, m_gestureDir.y) * 5.0f);
	}
}
