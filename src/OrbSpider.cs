/*
 * Drives a web-walking enemy that hops between orbit targets along spider webs, running one
 * FixedUpdate step of an eight-state machine at a time. MoveToOrbitTarget starts each trip: it
 * takes an existing web or spins a new one, claims it, and walks to its near end. The spider then
 * either spins the web, moving at spin speed while the web grows, or walks a finished web; it then
 * steps off to the target and picks the next route entry. MoveToPosition and MoveAlongSpiderWeb
 * share the rigidbody, the travel speed and the roll target that LateUpdate turns into a visual
 * tilt.
 */
using UnityEngine;

public class OrbSpider : Actor 
{
	public SpiderWeb spiderWebPrefab;
	public Transform modelTransform;
	public GameObject orbitRing;
	public OrbitTarget[] route;		// Orbit targets it travels to in turn, along a web it finds or spins

	public enum State
	{
		Idle,
		WaitingForSpiderWeb,
		MovingToSpiderWeb,
		SpinningSpiderWeb,
		MovingOnSpiderWeb,
		MovingToOrbitTarget,
		FallingToOrbitTarget,
		OnOrbitTarget
	}
	
	public float moveSpeedMax = 10f;
	public float spinSpeedMax = 5f;
	public float fallSpeedMax = 10f;
	public float acceleration = 10f;
	public float deceleration = 10f;
	public float headingFilter = 5f;
	public float fallRotateSpeed = 360f;

	public float turningRollMax = 45f;
	public float turningRollHeadingChangeMax = 15f;
	public float turnRollFilter = 5f;

	private State m_state = State.OnOrbitTarget;
	/// <summary>
	/// Seconds spent in the current state; SetState resets it only when the state actually changes.
	/// </summary>
	private float m_stateTimer = 0f;
	private int m_routeIndex;

	private OrbitTarget m_orbitTarget;
	private OrbitTarget m_nextOrbitTarget;
	
	private SpiderWeb m_spiderWeb;
	/// <summary>
	/// Distance covered along the current web, clamped to the web's total length so progress can
	/// reach exactly 1.
	/// </summary>
	private float m_spiderWebTravelDistance;
	private float m_spiderWebTravelSpeed;
	private SpiderWeb.Direction m_spiderWebTravelDirection = SpiderWeb.Direction.StartToEnd;

	/// <summary>
	/// Point walked to: the web's near end while approaching it, then its far end while spinning.
	/// </summary>
	private Vector3 m_targetPos;

	private float m_turnRollAngle;
	private float m_turnRollAngleTarget;

	private GameObject m_orbitRingInstance;
	private Rigidbody m_rigidbody;

	public bool OnOrbitTarget { get { return m_state == State.OnOrbitTarget; } }
	public bool Falling { get { return m_state == State.FallingToOrbitTarget; } }
	public OrbitTarget CurrentOrbitTarget { get { return m_orbitTarget; } }

	public void SetState(State state)
	{
		if ( m_state != state )
		{
			m_state = state;
			m_stateTimer = 0f;
		}
	}

	public void MoveToOrbitTarget(OrbitTarget nextOrbitTarget, SpiderWeb spiderWeb)
	{
		MoveToOrbitTarget(nextOrbitTarget, spiderWeb, true);
	}

	public void MoveToOrbitTarget(OrbitTarget nextOrbitTarget, SpiderWeb spiderWeb, bool spinWeb)
	{
		// Without a web the spider simply walks straight to the new target.
		if (!spinWeb)
		{
			m_orbitTarget = nextOrbitTarget;
			SetState(State.MovingToOrbitTarget);
			return;
		}
		// With no web given, a new one is spawned from the current target to the next and
		// registered in the nav graph, so that later trips between these targets can find it.
		if (!spiderWeb)
		{
			if (!spiderWebPrefab)
			{
				return;
			}
			m_spiderWeb = Instantiate(spiderWebPrefab) as SpiderWeb;
			m_spiderWeb.Setup(m_orbitTarget, nextOrbitTarget);
			if (AISpiderWebNavGraph.Instance)
			{
				AISpiderWebNavGraph.Instance.LinkSpiderWeb(m_spiderWeb, m_orbitTarget, nextOrbitTarget);
			}
		}
		else
		{
			m_spiderWeb = spiderWeb;
		}
		// The entry end is whichever end touches the current target, and that also fixes the
		// travel direction.
		if (m_spiderWeb.startOrbitTarget == m_orbitTarget)
		{
			m_targetPos = m_spiderWeb.transform.position;
			m_spiderWebTravelDirection = SpiderWeb.Direction.StartToEnd;
		}
		else
		{
			m_targetPos = m_spiderWeb.endPoint.transform.position;
			m_spiderWebTravelDirection = SpiderWeb.Direction.EndToStart;
		}
		if ( !spiderWebPrefab || m_spiderWeb.SetSpider(this) )
		{
			m_orbitTarget = nextOrbitTarget;
			SetState(State.MovingToSpiderWeb);
		}
		else
		{
			// The web is held by another spider, so the current target is kept and the next one is
			// stored until the claim succeeds.
			m_nextOrbitTarget = nextOrbitTarget;
			SetState(State.WaitingForSpiderWeb);
		}
	}

	public void FallFromWeb()
	{
		if ( m_spiderWeb )
		{
			// The spider falls back to the target it left if that object is still active,
			// otherwise to the target at the other end; with no target found it explodes.
			OrbitTarget fallOrbitTarget = (m_spiderWebTravelDirection == SpiderWeb.Direction.StartToEnd) ? 
				(m_spiderWeb.startOrbitTarget.gameObject.active ? m_spiderWeb.startOrbitTarget : m_spiderWeb.EndOrbitTarget) : 
				(m_spiderWeb.EndOrbitTarget.gameObject.active ? m_spiderWeb.EndOrbitTarget : m_spiderWeb.startOrbitTarget);
			ReleaseWeb();
			if ( !fallOrbitTarget )
			{
				Explode("fall", null);
			}
			else
			{
				m_orbitTarget = fallOrbitTarget;
				SetState(State.FallingToOrbitTarget);
			}
		}
		else
		{
			Explode("fall", null);
		}
	}

	private void ReleaseWeb()
	{
		if (m_spiderWeb)
		{
			m_spiderWeb.ReleaseSpider(this);
			m_spiderWeb = null;
		}
	}

	private bool MoveToPosition(Vector3 position, float threshold, float speedMax, bool rotateInMoveDirection)
	{
		Vector3 move = position - transform.position;
		float sqrDist = move.sqrMagnitude;
		// Arrival is tested on squared distance to avoid a square root when already inside the
		// threshold.
		if ( sqrDist <= threshold * threshold )
		{
			return true;
		}
		else
		{
			float dist = Mathf.Sqrt(sqrDist);
			Vector3 dir = move * (1f / dist);
			// The speed cap shrinks near the goal so one step cannot overshoot: with dt 0.02 and
			// 0.15 left, the cap is min(10, 7.5) = 7.5.
			float maxVelocity = Mathf.Min(speedMax, dist / Time.fixedDeltaTime);
			float velocity = Vector3.Dot(dir, m_rigidbody.velocity);
			// The change is capped at acceleration × dt (10 × 0.02 = 0.2 per step) and goes
			// negative to brake when the spider is already faster than the cap.
			float acc = Mathf.Min(acceleration * Time.fixedDeltaTime, maxVelocity - velocity);
			Vector3 accForce = dir * acc;
			// A unit impulse against horizontal sideways drift keeps the path straight toward the
			// goal.
			Vector3 perpToMove = Vector3.Cross(Vector3.up, dir).normalized;
			float sidewaysVel = Vector3.Dot(perpToMove, m_rigidbody.velocity);
			Vector3 frictionForce = perpToMove * -Mathf.Sign(sidewaysVel);
			Vector3 totalForce = accForce + frictionForce;
			m_rigidbody.AddForce(totalForce, ForceMode.Impulse);
			if ( rotateInMoveDirection )
			{
				Quaternion targetRotation = Quaternion.LookRotation(dir);
				rigidbody.rotation = Quaternion.Lerp(transform.rotation, targetRotation, headingFilter * Time.fixedDeltaTime);
			}
			m_turnRollAngleTarget = 0f;
			return false;
		}
	}

	private float MoveAlongSpiderWeb(float speedMax)
	{
		m_spiderWebTravelSpeed = Mathf.Min(speedMax, m_spiderWebTravelSpeed + acceleration * Time.fixedDeltaTime);
		// Example: length 5, distance 4.9, speed 10, dt 0.02 gives 5.1, clamped to 5, so frac is
		// exactly 1 and the callers' equality checks succeed.
		m_spiderWebTravelDistance = Mathf.Min(m_spiderWeb.TotalLineLength, m_spiderWebTravelDistance + m_spiderWebTravelSpeed * Time.fixedDeltaTime);
		float frac = m_spiderWebTravelDistance / m_spiderWeb.TotalLineLength;
		Vector3 previousRight = transform.right;
		Vector3 position;
		Quaternion rotation;
		m_spiderWeb.GetPositionAndRotationForProgress(frac, m_spiderWebTravelDirection, out position, out rotation);
		rotation = Quaternion.Lerp(transform.rotation, rotation, headingFilter * Time.fixedDeltaTime);

		Vector3 move = position - transform.position;
		Vector3 targetVelocity = move / Time.fixedDeltaTime;
		// The impulse replaces the current velocity with the one that reaches the sampled web
		// point in a single physics step.
		Vector3 force = targetVelocity - rigidbody.velocity;
		rigidbody.AddForce(force, ForceMode.Impulse);

		rigidbody.rotation = rotation;
		// The heading change is signed by whether the new forward swung toward the old right; the
		// roll target scales linearly, so with the defaults a 7.5° turn gives 22.5° of roll,
		// capped at 45°.
		float deltaRot = Quaternion.Angle(rotation, transform.rotation) * -Mathf.Sign(Vector3.Dot(transform.forward, previousRight));
		m_turnRollAngleTarget = turningRollMax * Mathf.Clamp(deltaRot / turningRollHeadingChangeMax, -1f, 1f);

		if ( frac == 1f )
		{
			// At the web's end the spider keeps its travel speed along its heading, carrying
			// momentum into the walk to the target.
			rigidbody.velocity = transform.forward * m_spiderWebTravelSpeed;
		}
		return frac;
	}

	private void UpdateWaitingForSpiderWeb()
	{
		if (!m_spiderWeb.Active)
		{
			// An inactive web is dropped by handing it back to MoveToOrbitTarget, which finds a
			// new route to the stored target.
			MoveToOrbitTarget(m_nextOrbitTarget, m_spiderWeb);
		}
		else if (m_spiderWeb.SetSpider(this))
		{
			m_orbitTarget = m_nextOrbitTarget;
			SetState(State.MovingToSpiderWeb);
		}
		else
		{
			// While it waits, the spider is held still each step.
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
		}
	}

	private void UpdateMovingToSpiderWeb()
	{
		if ( MoveToPosition(m_targetPos, 0.1f, moveSpeedMax, true))
		{
			m_spiderWebTravelDistance = 0f;
			// The approach speed becomes the starting web speed; the rigidbody is then zeroed
			// because web travel sets its velocity directly.
			m_spiderWebTravelSpeed = m_rigidbody.velocity.magnitude;
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			if ( !m_spiderWeb )
			{
				MoveToOrbitTarget(m_orbitTarget, null);
			}
			else if ( m_spiderWeb.Completed )
			{
				SetState(State.MovingOnSpiderWeb);
			}
			else
			{
				// An unfinished web is spun from the end reached, and the target switches to the
				// far end of the spin.
				m_spiderWeb.StartSpinning(m_spiderWebTravelDirection);
				if (m_spiderWeb.SpinDirection == SpiderWeb.Direction.StartToEnd)
				{
					m_targetPos = m_spiderWeb.endPoint.transform.position;
				}
				else
				{
					m_targetPos = m_spiderWeb.transform.position;
				}
				SetState(State.SpinningSpiderWeb);
			}
		}
	}

	private void UpdateSpinningSpiderWeb()
	{
		if (!m_spiderWeb.Active)
		{
			FallFromWeb();
			return;
		}
		float frac = MoveAlongSpiderWeb(spinSpeedMax);
		// Spin progress follows the spider, so the web grows as far as it has travelled.
		m_spiderWeb.SpinProgress = frac;
		if ( frac == 1f )
		{
			ReleaseWeb();
			SetState(State.MovingToOrbitTarget);
		}
	}

	private void UpdateMovingOnSpiderWeb()
	{
		if (!m_spiderWeb.Active)
		{
			FallFromWeb();
			return;
		}
		float frac = MoveAlongSpiderWeb(moveSpeedMax);
		if ( frac == 1f )
		{
			ReleaseWeb();
			SetState(State.MovingToOrbitTarget);
		}
	}

	private void UpdateMovingToOrbitTarget()
	{
		// Walking to a target rotates toward the move direction; falling (below) does not and
		// spins about the up axis instead.
		if ( MoveToPosition(m_orbitTarget.transform.position, 0.1f, moveSpeedMax, true) )
		{
			SetState(State.OnOrbitTarget);
		}
	}

	private void UpdateFallingToOrbitTarget()
	{
		if ( MoveToPosition(m_orbitTarget.transform.position, 0.1f, fallSpeedMax, false) )
		{
			SetState(State.OnOrbitTarget);
		}
		else
		{
			Quaternion frameRotation = Quaternion.AngleAxis(fallRotateSpeed * Time.fixedDeltaTime, Vector3.up);
			rigidbody.rotation *= frameRotation;
		}
	}

	private void UpdateOnOrbitTarget()
	{
		m_rigidbody.velocity = Vector3.zero;
		m_rigidbody.angularVelocity = Vector3.zero;
		if ( route.Length > 0 )
		{
			// The route wraps around: with three entries, index 2 is used and then resets to 0. A
			// known web is taken from the nav graph when one exists; otherwise null asks for a new
			// web to be spun.
			OrbitTarget next = route[m_routeIndex];
			m_routeIndex = (m_routeIndex + 1) % route.Length;
			// The target it stands on is passed over: a web to it would have no length.
			if ( next != m_orbitTarget )
			{
				MoveToOrbitTarget(next, AISpiderWebNavGraph.Instance ? AISpiderWebNavGraph.Instance.FindSpiderWeb(m_orbitTarget, next) : null);
			}
		}
	}

	public override void Destroy(string reason)
	{
		// A web still being spun is broken at the spider's position and released before the base
		// teardown runs.
		if (m_state == State.SpinningSpiderWeb)
		{
			m_spiderWeb.Break(transform);
			ReleaseWeb();
		}
		base.Destroy(reason);
	}
	
	private void Awake()
	{
		m_rigidbody = rigidbody;
		// The start target is the nearest visible orbit target; if none exists, it stays null.
		float closestDist = float.MaxValue;
		OrbitTarget[] orbits = FindObjectsOfType(typeof(OrbitTarget)) as OrbitTarget[];
		foreach ( OrbitTarget orbitTarget in orbits )
		{
			if ( !orbitTarget.invisible )
			{
				float dist = Vector3.Distance(transform.position, orbitTarget.transform.position);
				if ( dist < closestDist )
				{
					closestDist = dist;
					m_orbitTarget = orbitTarget;
				}
			}
		}
	}

	public override void OnCollisionEnter(Collision collision)
	{
		Collider other = collision.collider;
		// Contact with another actor is handled as a pair; any other collider shows an effect at
		// the first contact point, and a mine is checked before a hazard.
		Actor otherActor = other.GetComponent<Actor>();
		if ( otherActor )
		{
			HandleCollisionPair(this, otherActor, collision);
		}
		else
		{
			if ( collision.contacts.Length > 0 )
			{
				collideEffect.EnableEffect(collision.contacts[0].point, Quaternion.LookRotation(collision.contacts[0].normal));
			}
			Mine mine = other.GetComponent<Mine>();
			if ( mine )
			{
				Explode("mine", mine.gameObject);
			}
			else
			{
				DeathHazard hazard = other.GetComponent<DeathHazard>();
				if ( hazard )
				{
					Explode("hazard", hazard.gameObject);
				}
			}
		}
	}

	public override void OnTriggerStay(Collider other)
	{
		HeatVolume heatVolume = other.GetComponent<HeatVolume>();
		if ( heatVolume )
		{
			// Heat is scaled by fixedDeltaTime, so a volume's heat acts as a per-second rate; a
			// heat volume takes precedence over a fence.
			ApplyHeat(heatVolume.heat * Time.fixedDeltaTime, heatVolume.gameObject);
		}
		else 
		{
			ElectricFence fence = other.GetComponent<ElectricFence>();
			if ( fence && fence.Active )
			{
				Zap(fence.gameObject);
			}
		}
	}

	protected override void Start()
	{
		base.Start();
		if ( orbitRing )
		{
			// The ring is instantiated once and starts deactivated.
			m_orbitRingInstance = Instantiate(orbitRing) as GameObject;
			m_orbitRingInstance.SetActiveRecursively(false);
		}
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		m_stateTimer += Time.fixedDeltaTime;
		switch ( m_state )
		{
		case State.Idle:
			break;
		case State.WaitingForSpiderWeb:
			UpdateWaitingForSpiderWeb();
			break;
		case State.MovingToSpiderWeb:
			UpdateMovingToSpiderWeb();
			break;
		case State.SpinningSpiderWeb:
			UpdateSpinningSpiderWeb();
			break;
		case State.MovingOnSpiderWeb:
			UpdateMovingOnSpiderWeb();
			break;
		case State.MovingToOrbitTarget:
			UpdateMovingToOrbitTarget();
			break;
		case State.FallingToOrbitTarget:
			UpdateFallingToOrbitTarget();
			break;
		case State.OnOrbitTarget:
			UpdateOnOrbitTarget();
			break;
		}
	}

	private void LateUpdate()
	{
		// Lerp by Time.deltaTime times turnRollFilter eases the roll toward its target at a rate tied
		// to frame time and not a fixed fraction.
		m_turnRollAngle = Mathf.Lerp(m_turnRollAngle, m_turnRollAngleTarget, Time.deltaTime * turnRollFilter);
		// Roll is applied only to the model about its local forward axis, leaving the rigidbody's
		// rotation untouched.
		modelTransform.localRotation = Quaternion.AngleAxis(m_turnRollAngle, Vector3.forward);
	}
}
