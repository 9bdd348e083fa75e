/*
 * Flies a physics-driven ship between orbit targets. It is either Idle, flying toward a dock point
 * on a target's orbit circle (MovingToOrbit), or circling that target at a fixed radius (InOrbit).
 * FixedUpdate dispatches on the state to UpdateMovingToOrbit or UpdateInOrbit, which steer the
 * rigidbody with velocity changes. MoveToOrbit handles target selection: it retargets, reverses
 * direction, queues a next target or applies thrust boosts, and UpdateInOrbit calls it again to
 * launch toward a queued target. A ring buffer of past positions lets passengers trail behind
 * along the flown path, while spider webs, invulnerability and bullet-time timers change how
 * movement behaves and LateUpdate rolls only the visual model.
 */
using UnityEngine;

public class Ship : Actor
{
    /// <summary>
    /// Assigned in Awake only when isPlayer is set, so it refers to the player's ship; non-player
    /// ships never write it.
    /// </summary>
    static public Ship Instance;

    public float acceleration = 5.0f;
    public float deceleration = 20.0f;
    public float orbitAcceleration = 10.0f;
    public float orbitDeceleration = 20.0f;
    public float orbitDrag = 5.0f;
    /// <summary>
    /// Cruise tangent speed used both while flying to a dock and while orbiting; it is multiplied
    /// by invulnerableSpeedMultiplier whenever Invulnerable is true.
    /// </summary>
    public float speedMax = 10.0f;
    /// <summary>
    /// Ceiling that boosts are clamped against; it also normalises grip, turn roll and idle
    /// animation speed.
    /// </summary>
    public float speedCap = 20.0f;
    public float drag = 5.0f;
    /// <summary>
    /// Grip is interpolated between these two rates by speed / speedCap, so a faster ship cancels
    /// sideways drift harder.
    /// </summary>
    public float gripMin = 15.0f;
    public float gripMax = 45.0f;
    public float initialSpeed = 1.0f;
    public float headingFilter = 5.0f;
    public float reversingHeadingFilter = 20.0f;
    /// <summary>
    /// Applied after every manual selection; a player's manual MoveToOrbit is refused until it runs
    /// out.
    /// </summary>
    public float selectOrbitCooldownDuration = 0.5f;
    /// <summary>
    /// While still flying to the current target and within this distance of it, a selection whose
    /// dock lies on the far side is queued instead of retargeting.
    /// </summary>
    public float distanceToOrbitThresholdForQueue = 7.5f;
    public float orbitDistanceFilter = 5.0f;
    /// <summary>
    /// Radius around the dock point within which the ship switches from flying to orbiting.
    /// </summary>
    public float orbitDockDistance = 1.0f;
    public float headingLookAheadTime = 0.5f;
    /// <summary>
    /// Beyond this distance from the dock, a static target's dock point is recomputed every half
    /// second; closer in, it stays fixed.
    /// </summary>
    public float trajectoryCalculateDistanceMin = 5.0f;
    /// <summary>
    /// Leaving orbit for a new target is queued rather than immediate when the exit angle exceeds
    /// this (see MoveToOrbit).
    /// </summary>
    public float minSafeOrbitExitAngle = 45.0f;
    public float minAutoOrbitExitAngle = 10.0f;
    /// <summary>
    /// A queued departure only fires when the orbit angular speed magnitude is above this value.
    /// </summary>
    public float minSafeOrbitExitSpeed = 1.5f;
    /// <summary>
    /// Arc length along the exit orbit by which a wormhole exit is shifted from the exit wormhole's
    /// own position.
    /// </summary>
    public float teleportOffset = 2.0f;
    public float invulnerableSpeedMultiplier = 2.0f;
    public float spiderWebBoostCooldown = 0.05f;
    public float spiderWebBreakCooldown = 1.0f;
    public float spiderWebBreakSpeedBoost = 5.0f;
    public float turningRollMax = 45.0f;
    public float turningRollLateralSpeedMax = 5.0f;
    public float turnRollFilter = 5.0f;
    public float barrelRollTime = 1.0f;

    public float bodyIdleAnimationSpeedMin = 0.25f;
    public float bodyIdleAnimationSpeedMax = 1.0f;
    public float bodyAnimationScreamFearRatio = 0.8f;
    public float hatScale = 1.0f;

    /// <summary>
    /// Drag reductions scale linearly with passenger count, e.g. drag 5 with 0.1 per passenger and
    /// 10 passengers gives 4.
    /// </summary>
    public float dragReductionPerPassenger = 0.1f;
    public float orbitDragReductionPerPassenger = 0.5f;
    /// <summary>
    /// Passenger i trails behind the ship at path distance initialPassengerOffset + dynamic offset
    /// + passengerOffset * i.
    /// </summary>
    public float initialPassengerOffset = 1.0f;
    public float passengerDynamicOffsetFilter = 5.0f;
    public float passengerOffset = 1.0f;
    public float passengerDropOffDelay = 0.5f;
    public int maxPassengers = 10;
    /// <summary>
    /// Size of the position ring buffer; each node is written after the ship moves at least
    /// positionHistoryNodeDistance.
    /// </summary>
    public int positionHistoryNodeCount = 20;
    public float positionHistoryNodeDistance = 1.0f;

    public OrbitTarget initialOrbitTarget;
    /// <summary>
    /// Added to every orbit target's distance to get the radius actually flown.
    /// </summary>
    public float orbitDistanceOffset = 0.0f;
    /// <summary>
    /// When set, queuing a target that lies along the current direction may flip the orbit
    /// direction so the ship brakes toward the exit (see MoveToOrbit).
    /// </summary>
    public bool autoOrbitReverse = false;

    public LayerMask enemyVulnerabilityLayer;
    /// <summary>
    /// The web array is only allocated when this is above zero; with zero, AttachSpiderWeb always
    /// returns false.
    /// </summary>
    public int maxSpiderWebs = 0;

    public Transform modelTransform;
    public Animation bodyAnimation;
    public AnimationClip bodyIdleAnimationClip;
    public AnimationClip bodyScreamAnimationClip;

    public Transform hatAttachmentNode;   
    public Transform shipModelAttachmentNode;   

    [System.Serializable]
    public class ThrustBoostLevel : PooledEffect
    {
        public float angleMax;
        public float speedBoost = 5.0f;
        public float barrelRollChance = 0.0f;
        public float spiderWebSpeedMin = 0.0f;
        public float spiderWebSpeedBoost = 5.0f;
    };

    public ThrustBoostLevel[] thrustBoostLevels;

    public PooledEffect selectOrbitTargetEffect;
    public PooledEffect reverseOrbitEffect;
    public GameObject orbitRing;
    public UITargetIndicator targetIndicator;
    public GameObject invulnerableEffect;
    public GameObject bulletTimeEffect;
    public PooledEffect boosterSlowEffect;
    public PooledEffect boosterSpeedEffect;
    public PooledEffect webbedEffect;
    public Effect wormHoleEnterEffect;
    public Effect wormHoleExitEffect;

    public AudioClip invulnerableTimoutSound;

    public Trail trail;

    public ShipPassenger cargoPrefab;

    /// <summary>
    /// Idle performs no movement update and counts as invulnerable.
    /// </summary>
    public enum State
    {
        Idle,
        MovingToOrbit,
        InOrbit,
    };

    public delegate void SimpleDelegate();

    /// <summary>
    /// Raised when the orbit direction is reversed on the current target, and when a different
    /// target is picked while not orbiting.
    /// </summary>
    public SimpleDelegate OnChangeDirection;

    public delegate void OnBoostDelegate(int level, bool barrelRolled);

    /// <summary>
    /// Receives the index of the thrust level that fired and whether it triggered a barrel roll.
    /// </summary>
    public OnBoostDelegate OnBoost;

    public delegate void OnBreakSpiderWebDelegate(SpiderWeb spiderWeb);

    public OnBreakSpiderWebDelegate OnBreakSpiderWeb;

    public delegate void OnCollideDelegate(Collider collider);

    public OnCollideDelegate OnCollide;

    public delegate void OnEnterOrbitDelegate(OrbitTarget orbitTarget);

    public OnEnterOrbitDelegate OnEnterOrbit;

    public delegate void OnEnterWormHoleDelegate(WormHole source, WormHole destination);

    public OnEnterWormHoleDelegate OnEnterWormHole;

    /// <summary>
    /// Changed through SetState so that the state timer is reset only on a real change.
    /// </summary>
    public State m_state = State.Idle;
    private float m_stateTimer;
    private OrbitTarget m_orbitTarget;
    private OrbitDirection m_orbitDirection = OrbitDirection.Clockwise;
    /// <summary>
    /// Point where the straight flight path touches the target's orbit circle; UpdateMovingToOrbit
    /// steers toward it and enters orbit on arrival.
    /// </summary>
    private Vector3 m_orbitTargetDockPosition = Vector3.zero;
    /// <summary>
    /// Undefined means the direction is derived from the current motion whenever it is
    /// recalculated.
    /// </summary>
    private OrbitDirection m_desiredOrbitDirection;
    /// <summary>
    /// Signed angular speed in radians per second around the target; positive maps to
    /// CounterClockwise through GetOrbitDirection.
    /// </summary>
    private float m_orbitAngleSpeed;
    /// <summary>
    /// Extra angular speed from a Booster on the current target, signed so that positive helps
    /// counterclockwise orbits.
    /// </summary>
    private float m_orbitAngleBoostSpeed;
    /// <summary>
    /// A target picked while orbiting that is held until the ship is moving fast enough in the
    /// chosen direction to leave.
    /// </summary>
    private OrbitTarget m_nextOrbitTarget;
    private OrbitDirection m_nextOrbitDirection;
    private float m_selectOrbitCooldown;
    /// <summary>
    /// Throttles dock recalculation for static targets to one per 0.5 seconds.
    /// </summary>
    private float m_autoRetargetCooldown;
    /// <summary>
    /// Set by ModifyGrip and reset to 1 after the next flying step, so a value lasts for one
    /// UpdateMovingToOrbit update.
    /// </summary>
    private float m_gripRatioModifier = 1.0f;
    private float m_filteredSpeed;
    /// <summary>
    /// Seconds of invulnerability remaining; Destroy sets it to float.MaxValue so the ship stays
    /// invulnerable afterwards.
    /// </summary>
    private float m_invulnerableTime;
    private float m_bulletTime;
    private bool m_boostsEnabled = true;
    /// <summary>
    /// Only the first m_spiderWebCount entries are valid; removal swaps the last entry into the
    /// gap.
    /// </summary>
    private SpiderWeb[] m_spiderWebs;
    private int m_spiderWebCount;
    private float m_turnRollAngle;
    private float m_turnRollAngleTarget;
    private bool m_barrelRolling;
    private float m_barrelRollDirection = 1.0f;
    private float m_barrelRollTimer;
    private GameObject m_hat;
    private ShipModel m_shipModel;

    private GameObject m_orbitRingInstance;
    private UITargetIndicator m_targetIndicatorInstance;
    private GameObject m_invulnerableEffectInstance;
    private GameObject m_bulletTimeEffectInstance;
    private Rigidbody m_rigidbody;
    private float m_defaultMass;

    /// <summary>
    /// distance is the gap back to the previous node; zero marks the first node and slots never
    /// written.
    /// </summary>
    private class PositionHistoryNode
    {
        public Vector3 position;
        public Quaternion rotation;
        public float distance;
    };

    /// <summary>
    /// Ring buffer whose current index is the newest node; older nodes are found by stepping the
    /// index backwards with wrap-around.
    /// </summary>
    private PositionHistoryNode[] m_positionHistory;
    private int m_positionHistoryCurrentIndex;

    public bool InOrbit
    {
        get { return m_state == State.InOrbit; }
    }

    public override bool Invulnerable
    {
        // An Idle ship is also treated as invulnerable.
        get { return m_invulnerableTime > 0.0f || m_state == State.Idle; }
    }

    private static OrbitDirection GetOrbitDirection(float value)
    {
        // Zero and negative values both map to Clockwise.
        return value > 0.0f ? OrbitDirection.CounterClockwise : OrbitDirection.Clockwise;
    }

    public OrbitTarget CurrentOrbitTarget
    {
        get { return m_orbitTarget; }
    }

    public OrbitDirection CurrentOrbitDirection
    {
        get { return m_orbitDirection; }
    }

    public float CurrentOrbitAngleSpeed
    {
        get { return m_orbitAngleSpeed; }
    }

    public OrbitTarget NextOrbitTarget
    {
        get { return m_nextOrbitTarget; }
    }

    private ShipPassenger[] m_passengers;
    private int m_passengerCount;
    private float m_passengerDynamicOffset;
    private float m_passengerDropOffTimer;

    public ShipPassenger[] Passengers
    {
        get { return m_passengers; }
    }

    public int PassengerCount
    {
        get { return m_passengerCount; }
    }

    public SpiderWeb[] SpiderWebs
    {
        get { return m_spiderWebs; }
    }

    public int SpiderWebCount
    {
        get { return m_spiderWebCount; }
    }

    public Vector3 GetMoveDir()
    {
        // Falls back to the facing direction when the ship is not moving, so callers always get a
        // usable direction.
        return rigidbody.velocity.magnitude > 0.0f ? rigidbody.velocity.normalized : transform.forward;
    }

    public float FilteredSpeed
    {
        get { return m_filteredSpeed; }
    }

    public bool BoostsEnabled
    {
        get { return m_boostsEnabled; }
        set { m_boostsEnabled = value;  }
    }

    public void PickupShipModel(string shipModelName)
    {
        // Stores the choice in the game data first, because SetupShipModel reads the current model
        // from there.
        GameManager.Instance.data.SetCurrentShipModel(shipModelName);
        SetupShipModel();
    }

    public void PickupHat(string hatName)
    {
        GameManager.Instance.data.SetCurrentHat(hatName);
        AttachHat();
    }

    /// <summary>
    /// Only the first web applies its side effects: an orbiting ship is dropped into MovingToOrbit
    /// with its queued target cleared, fear is maxed and the selection cooldown is cleared. It
    /// returns false once maxSpiderWebs webs are attached.
    /// </summary>
    public bool AttachSpiderWeb(SpiderWeb spiderWeb)
    {
        if (m_spiderWebCount >= maxSpiderWebs)
        {
            return false;
        }

        m_spiderWebs[m_spiderWebCount++] = spiderWeb;

        if (m_spiderWebCount == 1)
        {
            if (m_state == State.InOrbit)
            {
                SetState(State.MovingToOrbit);
                m_nextOrbitTarget = null;
            }

            AddFear(fearMax, true);
            m_selectOrbitCooldown = 0.0f;
            webbedEffect.EnableEffect();
        }

        return true;
    }

    /// <summary>
    /// Removes one web by swapping in the last one, so order is not kept. Every successful removal
    /// also kicks the ship toward its current dock point, and the selection cooldown becomes
    /// spiderWebBreakCooldown once the last web is gone.
    /// </summary>
    public bool DetachSpiderWeb(SpiderWeb spiderWeb)
    {
        if (m_spiderWebCount == 0)
        {
            Debug.LogError("Attempted to decrement spider web count below zero");
            return false;
        }

        bool removed = false;

        for (int i = 0; i < m_spiderWebCount; ++i)
        {
            if (m_spiderWebs[i] == spiderWeb)
            {
                --m_spiderWebCount;
                m_spiderWebs[i] = m_spiderWebs[m_spiderWebCount];
                removed = true;
                break;
            }
        }

        if (!removed)
        {
            return false;
        }

        if (m_spiderWebCount == 0)
        {
            m_selectOrbitCooldown = spiderWebBreakCooldown;
            webbedEffect.DisableEffect();
        }

        Vector3 dockDirection = (m_orbitTargetDockPosition - transform.position).normalized;
        float speed = Vector3.Dot(dockDirection, m_rigidbody.velocity);
        // Caps the kick so that speed along the dock direction reaches at most speedCap, e.g. cap
        // 20, speed 18, boost 5 gives 2; above the cap the value is negative and slows the ship.
        float boost = Mathf.Min(speedCap - speed, spiderWebBreakSpeedBoost);
        Vector3 boostVelocity = dockDirection * boost;
        rigidbody.AddForce(boostVelocity, ForceMode.VelocityChange);

        if (OnBreakSpiderWeb != null)
        {
            OnBreakSpiderWeb(spiderWeb);
        }

        return true;
    }

    public void SetState(State state)
    {
        if (m_state != state)
        {
            m_state = state;
            m_stateTimer = 0.0f;
        }
    }

    /// <summary>
    /// Ignored for the target already being orbited; otherwise it replaces any queued target and
    /// shows the indicator with the queued direction.
    /// </summary>
    public void SetNextOrbitTarget(OrbitTarget orbitTarget, OrbitDirection orbitDirection)
    {
        if (m_orbitTarget == orbitTarget)
        {
            return;
        }

        m_nextOrbitTarget = orbitTarget;
        m_nextOrbitDirection = orbitDirection;
        selectOrbitTargetEffect.EnableEffect();

        if (m_targetIndicatorInstance)
        {
            m_targetIndicatorInstance.Show(orbitTarget, m_nextOrbitDirection, false);
        }
    }

    /// <summary>
    /// A roll already in progress, or a missing model, makes further triggers no-ops until
    /// LateUpdate ends the roll.
    /// </summary>
    public void TriggerBarrelRoll(float direction)
    {
        if (!m_barrelRolling && modelTransform)
        {
            m_barrelRollTimer = 0.0f;
            m_barrelRollDirection = direction;
            m_barrelRolling = true;
        }
    }

    /// <summary>
    /// Returns false only when a player's manual selection is still on cooldown; every other path
    /// returns true, whether it retargeted, reversed or queued. Automatic calls come from Start,
    /// UpdateInOrbit and the webbed path, and they skip the cooldown and boosts.
    /// </summary>
    public bool MoveToOrbit(OrbitTarget orbitTarget, bool automatic, OrbitDirection desiredOrbitDirection)
    {
        if (isPlayer)
        {
            // The cooldown only blocks the player, but any manual call restarts it.
            if (!automatic && m_selectOrbitCooldown > 0.0f)
            {
                return false;
            }
        }
        if (!automatic)
        {
            m_selectOrbitCooldown = selectOrbitCooldownDuration;
        }

        // While webbed, the ship cannot leave directly: it gets a boost toward the selected
        // target, and the call then carries on as automatic, so no departure boost is applied
        // below.
        if (m_spiderWebCount > 0)
        {
            Vector3 dockDirection = (orbitTarget.transform.position - transform.position).normalized;
            float speed = Vector3.Dot(dockDirection, rigidbody.velocity);

            m_orbitTargetDockPosition = CalculateOrbitTargetDockPosition(orbitTarget, m_desiredOrbitDirection);
            CalculateOrbitDirection();

            int level = 0;
            // The first level whose spiderWebSpeedMin is below the speed toward the target fires;
            // e.g. minimums 8, 4, 0 with speed 5 select level 1.
            foreach (ThrustBoostLevel boostLevel in thrustBoostLevels)
            {
                if (speed > boostLevel.spiderWebSpeedMin)
                {
                    float boost = Mathf.Min(boostLevel.spiderWebSpeedBoost, speedCap - speed);
                    Vector3 boostVelocity = dockDirection * boost;
                    rigidbody.AddForce(boostVelocity, ForceMode.VelocityChange);

                    boostLevel.EnableEffect();
                    // Random.value lies in 0..1, so a chance of 1 always rolls and 0 never does.
                    bool barrelRolled = boostLevel.barrelRollChance > 0.0f && Random.value <= boostLevel.barrelRollChance;
                    if (barrelRolled)
                    {
                        // Integer Random.Range(0, 2) yields 0 or 1, giving a random roll
                        // direction.
                        TriggerBarrelRoll(Random.Range(0, 2) == 1 ? 1.0f : -1.0f);
                    }

                    if (OnBoost != null)
                    {
                        OnBoost(level, barrelRolled);
                    }

                    break;
                }

                ++level;
            }
            
            m_selectOrbitCooldown = spiderWebBoostCooldown;
            automatic = true;
        }
        else if (m_orbitTarget == orbitTarget)
        {
            if (m_state == State.InOrbit)
            {
                m_orbitDirection = (m_orbitDirection == OrbitDirection.Clockwise) ? OrbitDirection.CounterClockwise : OrbitDirection.Clockwise;
                m_targetIndicatorInstance.Show(orbitTarget, m_orbitDirection, true);
                TriggerBoosterEffect();

            }
            else
            {
                m_orbitDirection = (m_orbitDirection == OrbitDirection.Clockwise) ? OrbitDirection.CounterClockwise : OrbitDirection.Clockwise;
                m_desiredOrbitDirection = m_orbitDirection;
                m_orbitTargetDockPosition = CalculateOrbitTargetDockPosition(orbitTarget, m_desiredOrbitDirection);
                CalculateOrbitDirection();
                m_targetIndicatorInstance.Show(orbitTarget, m_orbitDirection, false);
            }

            reverseOrbitEffect.EnableEffect();

            // Any active thrust effects are stopped on a reversal.
            foreach (var level in thrustBoostLevels)
            {
                level.DisableEffect();
            }

            if (OnChangeDirection != null)
            {
                OnChangeDirection();
            }

            return true;
        }
        else if (m_nextOrbitTarget == orbitTarget && !automatic)
        {
            selectOrbitTargetEffect.EnableEffect();
            m_nextOrbitDirection = (m_nextOrbitDirection == OrbitDirection.Clockwise) ? OrbitDirection.CounterClockwise : OrbitDirection.Clockwise;
            m_targetIndicatorInstance.Show(orbitTarget, m_nextOrbitDirection, false);
        }

        if(!InOrbit && orbitTarget != m_orbitTarget && OnChangeDirection != null)
        {
            OnChangeDirection();
        }

        // Dock and departure direction for the requested target, using the direction the caller
        // asked for.
        Vector3 orbitTargetDockPosition = CalculateOrbitTargetDockPosition(orbitTarget, desiredOrbitDirection);
        Vector3 orbitDir = (orbitTargetDockPosition - transform.position).normalized;
        float orbitTargetAngle = 0.0f;

        switch (m_state)
        {
            case State.InOrbit:
                Vector3 shipDir = (transform.position - m_orbitTarget.transform.position).normalized;
                // Vector3.Angle is 0..180, so this is -90..90: 0 when the departure direction is
                // perpendicular to the outward radial, -90 when it points straight away from the
                // current target and +90 when it points straight at it.
                orbitTargetAngle = Vector3.Angle(shipDir, orbitDir) - 90.0f;

                if (isPlayer)
                {
                    Vector3 crossDir = Vector3.Cross(orbitDir, shipDir);
                    // When the side given by the cross product matches the current orbit
                    // direction, the target is queued with that direction and the ship keeps
                    // orbiting.
                    if (GetOrbitDirection(-crossDir.y) == m_orbitDirection)
                    {
                        if (orbitTarget != m_nextOrbitTarget)
                        {
                            SetNextOrbitTarget(orbitTarget, m_orbitDirection);
                        }

                        // Estimates whether braking can still exit toward the target. E.g. radius
                        // 5 and angular speed 2 give tangent speed 10; with deceleration 20 the
                        // braking distance is 100/40 = 2.5, the arc is 0.5 rad ≈ 28.6°, and the
                        // direction flips when the angle is at most about 61.4°.
                        if (autoOrbitReverse)
                        {
                            float distance = m_orbitTarget.distance + orbitDistanceOffset;
                            float tangentSpeed = Mathf.Abs(m_orbitAngleSpeed) * distance;
                            float brakingDistance = (tangentSpeed * tangentSpeed) / (2.0f * deceleration);
                            float arc = brakingDistance / distance;
                            float arcAngle = (90.0f - arc * Mathf.Rad2Deg);

                            if (orbitTargetAngle <= arcAngle)
                            {
                                m_orbitDirection = (m_orbitDirection == OrbitDirection.Clockwise) ? OrbitDirection.CounterClockwise : OrbitDirection.Clockwise;
                            }
                        }

                        return true;
                    }
                    else if (m_nextOrbitTarget && orbitTarget == m_nextOrbitTarget)
                    {
                        if (orbitTargetAngle > minAutoOrbitExitAngle)
                        {
                            return true;
                        }
                    }
                    else if (orbitTargetAngle > minSafeOrbitExitAngle)
                    {
                        SetNextOrbitTarget(orbitTarget, m_orbitDirection);
                        return true;
                    }
                }

                break;

            case State.MovingToOrbit:
                // Close to the current target while still flying, a selection whose dock lies
                // opposite the current dock relative to that target's centre is queued.
                Vector3 orbitTargetDistance = (m_orbitTarget.transform.position - transform.position);
                float distanceThresholdSqr = distanceToOrbitThresholdForQueue * distanceToOrbitThresholdForQueue;
                if (orbitTargetDistance.sqrMagnitude <= distanceThresholdSqr)
                {
                    Vector3 orbitTargetDockDirection = m_orbitTargetDockPosition - m_orbitTarget.transform.position;
                    if (Vector3.Dot(orbitTargetDockDirection, orbitDir) < 0.0f)
                    {
                        SetNextOrbitTarget(orbitTarget, m_orbitDirection);
                        return true;
                    }
                }

                break;
        }

        // Leaving for the queued target counts as automatic, so it gets no manual boost and clears
        // the cooldown.
        if (orbitTarget == m_nextOrbitTarget)
        {
            automatic = true;
            m_selectOrbitCooldown = 0.0f;
        }

        m_nextOrbitTarget = null;
        m_nextOrbitDirection = OrbitDirection.Undefined;

        // Captured before they are overwritten, for the indicator choice and the barrel-roll
        // direction below.
        State lastState = m_state;
        OrbitTarget lastOrbitTarget = m_orbitTarget;
        OrbitDirection lastOrbitDirection = m_orbitDirection;

        SetState(State.MovingToOrbit);
        m_orbitTarget = orbitTarget;
        m_orbitTargetDockPosition = orbitTargetDockPosition;
        m_desiredOrbitDirection = desiredOrbitDirection;
        m_autoRetargetCooldown = 0.0f;
        // Must run after m_orbitTarget and m_desiredOrbitDirection are set, because it reads both.
        CalculateOrbitDirection();

        if (m_targetIndicatorInstance)
        {
            // The indicator is shown when switching from a previous target and hidden when there
            // was none, as on the first MoveToOrbit from Start.
            if (lastOrbitTarget)
            {
                m_targetIndicatorInstance.Show(m_orbitTarget, m_orbitDirection, false);
            }
            else
            {
                m_targetIndicatorInstance.Hide();
            }
        }

        if (m_orbitRingInstance)
        {
            // The ring stays hidden during flight; UpdateInOrbit re-enables it.
            m_orbitRingInstance.SetActiveRecursively(false);
        }

        if (!automatic)
        {
            // Departure boosts apply only to manual exits from orbit with boosts enabled; other
            // manual selections just play the select effect.
            if (lastState == State.InOrbit && m_boostsEnabled)
            {
                // The first level whose angleMax exceeds the deflection fires; e.g. limits 10, 25
                // and 45 with a deflection of 18 pick level 1, and no match means no boost.
                float deflectionAngle = Mathf.Abs(orbitTargetAngle);
                int level = 0;
                foreach (ThrustBoostLevel boostLevel in thrustBoostLevels)
                {
                    if (deflectionAngle < boostLevel.angleMax)
                    {
                        float timeScale = 1.0f;

                        if (isPlayer)
                        {
                            // Player velocities are kept multiplied by CurrentBulletTimeScaleInv
                            // while bullet time runs (see ApplyBulletTime), so the boost and cap
                            // are scaled the same way.
                            timeScale *= GameManager.Instance.CurrentBulletTimeScaleInv;
                        }

                        Vector3 boostDirection = orbitDir.normalized;
                        float speed = Vector3.Dot(boostDirection, rigidbody.velocity);
                        // E.g. speedBoost 5, speedCap 20 and current speed 17 along the boost
                        // direction give a boost of 3.
                        float boost = Mathf.Min(boostLevel.speedBoost * timeScale, speedCap * timeScale - speed);

                        Vector3 boostVelocity = boostDirection * boost;
                        rigidbody.AddForce(boostVelocity, ForceMode.VelocityChange);

                        boostLevel.EnableEffect();
                        bool barrelRolled = boostLevel.barrelRollChance > 0.0f && Random.value <= boostLevel.barrelRollChance;
                        if (barrelRolled)
                        {
                            // Rolls +1 when the orbit direction is the same before and after
                            // leaving, and -1 when it changed.
                            float barrelRollDirection = -1.0f;
                            if(lastOrbitDirection == OrbitDirection.Clockwise)
                            {
                                if(m_orbitDirection == OrbitDirection.Clockwise)
                                {
                                    barrelRollDirection = 1.0f;
                                }
                            }
                            else if(m_orbitDirection == OrbitDirection.CounterClockwise)
                            {
                                barrelRollDirection = 1.0f;
                            }

                            TriggerBarrelRoll(barrelRollDirection);
                        }

                        if (OnBoost != null)
                        {
                            OnBoost(level, barrelRolled);
                        }

                        break;
                    }

                    ++level;
                }
            }
            else
            {
                selectOrbitTargetEffect.EnableEffect();
            }
        }

        // Refreshes the booster effect on every path that reaches here.
        TriggerBoosterEffect();
        return true;
    }

    /// <summary>
    /// Fails when the current mode allocated no passenger array or the array is full; new
    /// passengers are snapped straight onto the trail.
    /// </summary>
    public bool AddPassenger(ShipPassenger shipPassenger)
    {
        if (m_passengers == null || m_passengerCount >= m_passengers.Length)
        {
            return false;
        }

        m_passengers[m_passengerCount++] = shipPassenger;

        shipPassenger.PickUp(this);

        UpdatePassengerTransforms(true);

        return true;
    }

    /// <summary>
    /// Removes the passenger and abandons every one behind it (higher indices), truncating the
    /// chain at its index. E.g. with 5 passengers, removing index 2 abandons 3 and 4 and leaves a
    /// count of 2. If it is not found, the count is unchanged, though fear is still maxed.
    /// </summary>
    public bool DestroyPassenger(ShipPassenger shipPassenger)
    {
        bool removed = false;
        int index = m_passengerCount;

        for (int i = 0; i < m_passengerCount; ++i)
        {
            if (m_passengers[i] == shipPassenger)
            {
                Debug.Log("Found passenger: " + i);

                removed = true;
                index = i;
                m_passengers[i] = null;
            }
            else if(removed)
            {
                m_passengers[i].Abandon();
                m_passengers[i] = null;
            }
        }
        
        m_passengerCount = index;
        AddFear(fearMax, true);

        return removed;
    }

    private void EnterWormHole(WormHole wormHole)
    {
        // Bail out if no linked wormhole
        if (!wormHole.linkedWormHole)
        {
            return;
        }

        // Figure out exit direction
        WormHole exit = wormHole.linkedWormHole;
        // Unit vector from the exit's orbit target to the exit wormhole, in the orbit plane the
        // ship will appear on.
        Vector3 exitDirection = (exit.transform.position - exit.orbitTarget.transform.position).normalized;

        float orbitDist = exit.orbitTarget.distance + orbitDistanceOffset;
        // Which way the ship crossed the entry wormhole's right axis picks the exit side;
        // Mathf.Sign returns 1 for zero.
        float side = Mathf.Sign(Vector3.Dot(wormHole.transform.right, m_rigidbody.velocity));
        // Arc length turned into degrees, e.g. teleportOffset 2 on a radius of 4 gives 0.5 rad ≈
        // 28.6°.
        float exitArc = side * (teleportOffset / orbitDist) * Mathf.Rad2Deg;
        Quaternion exitArcRot = Quaternion.AngleAxis(exitArc, Vector3.up);
        exitDirection = exitArcRot * exitDirection;

        // Now transform the ship's global space orientation into the wormhole space
        Vector3 exitTangentForward = new Vector3(exitDirection.z * side, 0.0f, -exitDirection.x * side);
        Vector3 exitVelocity = exitTangentForward * m_rigidbody.velocity.magnitude;

        // Move the ship to the new position
        transform.position = exit.orbitTarget.transform.position + exitDirection * orbitDist;
        transform.rotation = Quaternion.LookRotation(exitTangentForward);
        m_rigidbody.velocity = exitVelocity;
        // EnterOrbit derives the angular speed from the velocity set just above, so that
        // assignment must come first.
        EnterOrbit(exit.orbitTarget);

        // Make sure we don't have queued destinations
        m_nextOrbitDirection = OrbitDirection.Undefined;
        m_nextOrbitTarget = null;

        // Play wormhole enter and exit effects
        Quaternion holeRot = exit.transform.rotation;
        // The exit effect is turned around when the ship exits on the negative side.
        if (side < 0.0f)
        {
            holeRot *= Quaternion.AngleAxis(180.0f, Vector3.up);
        }

        wormHoleEnterEffect.EnableEffect(wormHole.transform.position, wormHole.transform.rotation);
        wormHoleExitEffect.EnableEffect(exit.transform.position, holeRot);

        if (trail)
        {
            trail.Clear();
        }

        // Trails are cleared so they do not streak across the teleport.
        BoostTrail[] boostTrails = gameObject.GetComponentsInChildren<BoostTrail>();
        foreach (BoostTrail boostTrail in boostTrails)
        {
            boostTrail.Clear();
        }

        // Show teleport effect on source and destination wormholes
        wormHole.ShowTeleportEffects();

        if (OnEnterWormHole != null)
        {
            OnEnterWormHole(wormHole, exit);
        }

        // One-way wormholes are removed after the player uses them.
        if (wormHole.oneWay && isPlayer)
        {
            GameObject.Destroy(exit.gameObject);
            GameObject.Destroy(wormHole.gameObject);
        }

        if(isPlayer)
        {
            ShipFollowCamera.Instance.Shake(0.5f, 0.25f);
        }
    }

    public override void Destroy(string reason)
    {
        // Setting this first keeps Invulnerable true for the rest of teardown and afterwards.
        m_invulnerableTime = float.MaxValue;

        if (m_passengers != null)
        {
            foreach (ShipPassenger passenger in m_passengers)
            {
                if (passenger)
                {
                    passenger.Abandon();
                }
            }
        }

        // The loop ends only if each ReleaseShip call lowers m_spiderWebCount, as DetachSpiderWeb
        // does.
        while (m_spiderWebCount > 0)
        {
            m_spiderWebs[0].ReleaseShip();
        }

        base.Destroy(reason);

        if (m_targetIndicatorInstance)
        {
            Destroy(m_targetIndicatorInstance.gameObject);
        }

        if (isPlayer)
        {
            GameManager.Instance.SetFailed(reason, 0.0f, 1.0f);
        }
    }

    /// <summary>
    /// Time accumulates across calls; the huge mass makes collisions barely move the ship, and
    /// FixedUpdate restores m_defaultMass when the timer runs out.
    /// </summary>
    public void ApplyInvulnerability(float time, bool showEffect)
    {
        m_invulnerableTime += time;
        rigidbody.mass = 10000000.0f;

        if (showEffect && m_invulnerableEffectInstance)
        {
            m_invulnerableEffectInstance.SetActiveRecursively(true);
            m_invulnerableEffectInstance.animation.Play("FXShipInvulnerability_Show");
        }
    }

    /// <summary>
    /// Only the first call while no bullet time is running enables it and scales velocity; later
    /// calls just extend the timer. Orbit velocity is rebuilt every step, so only a flying player's
    /// velocity is scaled here, and FixedUpdate reverses it with bulletTimeScale at the end.
    /// </summary>
    public void ApplyBulletTime(float time)
    {
        if (m_bulletTime <= 0)
        {
            GameManager.Instance.EnableBulletTime();
            if (m_state == State.MovingToOrbit && isPlayer) 
            {
                m_rigidbody.velocity *= GameManager.Instance.CurrentBulletTimeScaleInv;
            }

            if (m_bulletTimeEffectInstance)
            {
                m_bulletTimeEffectInstance.SetActiveRecursively(true);
            }
        }

        m_bulletTime += time;
    }

    /// <summary>
    /// The value only lasts until the next flying update resets it to 1.
    /// </summary>
    public void ModifyGrip(float value)
    {
        m_gripRatioModifier = value;
    }

    /// <summary>
    /// On a booster target, compares the booster's sign with the orbit direction: against it
    /// switches on the slow effect, with it switches on the speed effect. It returns only after
    /// switching one on; every other path switches both off.
    /// </summary>
    private void TriggerBoosterEffect()
    {
        if(m_orbitAngleBoostSpeed != 0.0f && m_state == State.InOrbit)
        {
            if (GetOrbitDirection(m_orbitAngleBoostSpeed) != m_orbitDirection)
            {
               if (!boosterSlowEffect.IsEffectEnabled())
                {
                    boosterSpeedEffect.DisableEffect();
                    boosterSlowEffect.EnableEffect();
                    return;
                }
            }
            else if (!boosterSpeedEffect.IsEffectEnabled())
            {
                boosterSpeedEffect.EnableEffect();
                boosterSlowEffect.DisableEffect();
                return;
            }
        }

        boosterSlowEffect.DisableEffect();
        boosterSpeedEffect.DisableEffect();
    }

    /// <summary>
    /// Finds where a tangent from the ship touches the orbit circle. asin(r/d) is the angle between
    /// the line to the centre and the tangent, and r/tan of it is the tangent length; e.g. r 3 and
    /// d 5 give 36.87° and 4. Inside the circle the ratio is clamped to 1, so the dock lands close
    /// to the ship.
    /// </summary>
    Vector3 CalculateOrbitTargetDockPosition(OrbitTarget orbitTarget, OrbitDirection desiredOrbitDirection)
    {
        Vector3 shipVector = orbitTarget.transform.position - transform.position;
        Vector3 shipRight = Vector3.Cross(Vector3.up, shipVector.normalized);

        if (desiredOrbitDirection == OrbitDirection.Undefined)
        {
            // Undefined direction is resolved from which side of the line to the target the ship
            // is moving toward.
            desiredOrbitDirection = GetOrbitDirection(Mathf.Sign(Vector3.Dot(shipRight, GetMoveDir())));
        }

        float orbitDistance = orbitTarget.distance + orbitDistanceOffset;
        float orbitHalfAngle = Mathf.Asin(Mathf.Min(1.0f, orbitDistance / shipVector.magnitude));
        // The direction enum's integer value is used as the sign of the rotation, choosing the
        // left or right tangent.
        Vector3 heading = Quaternion.AngleAxis(orbitHalfAngle * (int)desiredOrbitDirection * Mathf.Rad2Deg, Vector3.up) * shipVector.normalized;
        float orbitDockDistance = orbitDistance / Mathf.Tan(orbitHalfAngle);
        Vector3 orbitTargetDockPosition = transform.position + heading.normalized * orbitDockDistance;

        if (orbitTarget.rigidbody)
        {
            // Moving targets are led by one physics step.
            orbitTargetDockPosition += orbitTarget.rigidbody.velocity * Time.fixedDeltaTime;                
        }

        return orbitTargetDockPosition;
    }

    /// <summary>
    /// Reads m_orbitTarget, so it needs the target already assigned; it falls back to the
    /// motion-based side when no direction is desired.
    /// </summary>
    void CalculateOrbitDirection()
    {
        if (m_desiredOrbitDirection == OrbitDirection.Undefined)
        {
            Vector3 shipVector = m_orbitTarget.transform.position - transform.position;
            Vector3 shipRight = Vector3.Cross(Vector3.up, shipVector.normalized);
            m_orbitDirection = GetOrbitDirection(Vector3.Dot(shipRight, GetMoveDir()));
        }
        else
        {
            m_orbitDirection = m_desiredOrbitDirection;
        }
    }

    private void UpdatePassengerTransform(Rigidbody passenger, Vector3 position, Quaternion rotation, bool snap)
    {
        // Snapping writes both rigidbody and transform so that the pose applies immediately;
        // otherwise MovePosition and MoveRotation move it through physics this step.
        if (snap)
        {
            passenger.position = position;
            passenger.rotation = rotation;
            passenger.transform.position = position;
            passenger.transform.rotation = rotation;
        }
        else
        {
            passenger.MovePosition(position);
            passenger.MoveRotation(rotation);
        }
    }

    /// <summary>
    /// Places a passenger at a path distance behind the ship, first on the segment from the ship to
    /// the newest node and then back through older nodes. E.g. 0.6 to the newest node, a distance
    /// of 1.5 and 1.0 gaps land 0.9 along the newest gap.
    /// </summary>
    private void UpdatePassengerTransform(Rigidbody passenger, float distance, bool snap)
    {
        Vector3 headDistance = transform.position - m_positionHistory[m_positionHistoryCurrentIndex].position;

        if (distance < headDistance.magnitude)
        {
            float time = distance / headDistance.magnitude;
            UpdatePassengerTransform(passenger, Vector3.Lerp(transform.position, m_positionHistory[m_positionHistoryCurrentIndex].position, time), Quaternion.Slerp(transform.rotation, m_positionHistory[m_positionHistoryCurrentIndex].rotation, time), snap);
        }
        else
        {
            distance -= headDistance.magnitude;

            int currentNode = m_positionHistoryCurrentIndex;

            while (true)
            {
                float nodeDistance = m_positionHistory[currentNode].distance;
                // A zero gap means the walk reached the first or an unwritten node, and the
                // passenger is placed on the ship itself.
                if (nodeDistance == 0.0f)
                {
                    UpdatePassengerTransform(passenger, transform.position, transform.rotation, snap);
                    break;
                }

                int nextNode = currentNode - 1;
                if (nextNode < 0)
                {
                    nextNode = m_positionHistory.Length - 1;
                }

                // Stops before wrapping back to the newest node; the passenger is then left where
                // it was this step.
                if (nextNode == m_positionHistoryCurrentIndex)
                {
                    break;
                }

                if (distance < nodeDistance)
                {
                    float time = distance / nodeDistance;
                    UpdatePassengerTransform(passenger, Vector3.Lerp(m_positionHistory[currentNode].position, m_positionHistory[nextNode].position, time), Quaternion.Slerp(m_positionHistory[currentNode].rotation, m_positionHistory[nextNode].rotation, time), snap);
                    break;
                }
                else
                {
                    distance -= nodeDistance;
                    currentNode = nextNode;
                }
            }
        }
    }

    /// <summary>
    /// Requires m_positionHistory whenever passengers exist, since placement walks it; e.g. offsets
    /// 1, 0 and 1 put index 2 at 3.
    /// </summary>
    private void UpdatePassengerTransforms(bool snap)
    {
        float position = initialPassengerOffset + m_passengerDynamicOffset;

        for (int i = 0; i < m_passengerCount; ++i)
        {
            UpdatePassengerTransform(m_passengers[i].rigidbody, position + passengerOffset * i, snap);
        }
    }

    /// <summary>
    /// Drops at most one passenger per passengerDropOffDelay whose destination is the current
    /// target, swapping the last one into its slot. The added passengerOffset is eased back to zero
    /// in FixedUpdate, so the shortened chain closes up gradually.
    /// </summary>
    private void UpdatePassengerDropOff()
    {
        if (m_passengerCount > 0)
        {
            if (m_passengerDropOffTimer > 0.0f)
            {
                m_passengerDropOffTimer -= Time.fixedDeltaTime;
            }

            if (m_passengerDropOffTimer <= 0.0f)
            {
                for (int i = 0; i < m_passengerCount; ++i)
                {
                    ShipPassenger passenger = m_passengers[i];
                    if (passenger.Destination == m_orbitTarget)
                    {
                        passenger.DropOff();

                        ShipPassenger lastPassenger = m_passengers[m_passengerCount - 1];
                        m_passengers[m_passengerCount - 1] = null;
                        m_passengers[i] = lastPassenger;

                        --m_passengerCount;

                        m_passengerDynamicOffset += passengerOffset;

                        m_passengerDropOffTimer = passengerDropOffDelay;
                        break;
                    }
                }
            }
        }
    }

    private void SetupShipModel()
    {
        // Without an attachment node, the current model instance is neither removed nor replaced.
        if(shipModelAttachmentNode)
        {
            if (m_shipModel)
            {
                Destroy(m_shipModel.gameObject);
            }
             ShipModel shipModel = GameManager.Instance.data.GetCurrentShipModel();

             if (shipModel != null)
             {            
                 m_shipModel = Instantiate(shipModel, shipModelAttachmentNode.position, shipModelAttachmentNode.rotation) as ShipModel;
                 m_shipModel.transform.parent = shipModelAttachmentNode;
             }
       }
    }
    /// <summary>
    /// The old hat is destroyed even when the new one is hidden in game, leaving no hat shown.
    /// </summary>
    private void AttachHat()
    {
        if(hatAttachmentNode)
        {
            if (m_hat)
            {
                Destroy(m_hat);
            }
            HatData hatData = GameManager.Instance.data.GetCurrentHat();
            
            if (hatData != null && hatData.hideInGame == false)
            {            
                m_hat = Instantiate(hatData.prefab, hatAttachmentNode.position, hatAttachmentNode.rotation) as GameObject;
                m_hat.transform.parent = hatAttachmentNode;
                m_hat.transform.localScale = new Vector3(hatScale,hatScale,hatScale);
            }
        }
    }

    private void Awake()
    {
        if (isPlayer)
        {
            Instance = this;
        }

        // Cached here because other methods read m_rigidbody before or without Start's setup.
        m_rigidbody = rigidbody;
        
        // Find closest orbit target
        if (!initialOrbitTarget)
        {
            // When no target is assigned, picks the nearest visible one that allows orbiting; if
            // none qualifies, it stays null and Start leaves the ship Idle.
            float initialOrbitTargetDistance = float.MaxValue;
            OrbitTarget[] orbitTargets = FindObjectsOfType(typeof(OrbitTarget)) as OrbitTarget[];

            foreach (OrbitTarget orbitTarget in orbitTargets)
            {
                if (!orbitTarget.invisible && !orbitTarget.disallowOrbit)
                {
                    float distance = Vector3.Distance(transform.position, orbitTarget.transform.position);

                    if (distance < initialOrbitTargetDistance)
                    {
                        initialOrbitTargetDistance = distance;
                        initialOrbitTarget = orbitTarget;
                    }
                }
            }
        }
    }

    protected override void Start()
    {
        base.Start();

        // Saved before any invulnerability so the real mass can be restored later.
        m_defaultMass = rigidbody.mass;

        if (orbitRing)
        {
            m_orbitRingInstance = Instantiate(orbitRing) as GameObject;
            m_orbitRingInstance.SetActiveRecursively(false);
        }

        if (targetIndicator)
        {
            m_targetIndicatorInstance = Instantiate(targetIndicator) as UITargetIndicator;
            m_targetIndicatorInstance.ship = this;
        }

        if (invulnerableEffect)
        {
            m_invulnerableEffectInstance = Instantiate(invulnerableEffect, transform.position, transform.rotation) as GameObject;
            m_invulnerableEffectInstance.transform.parent = transform;
            m_invulnerableEffectInstance.SetActiveRecursively(false);
        }

        if (bulletTimeEffect)
        {
            m_bulletTimeEffectInstance = Instantiate(bulletTimeEffect, transform.position, transform.rotation) as GameObject;
            m_bulletTimeEffectInstance.transform.parent = transform;
            m_bulletTimeEffectInstance.SetActiveRecursively(false);
        }

        // Effects are created under the ship, and the webbed effect under the model, before
        // MoveToOrbit below can enable any of them.
        foreach (ThrustBoostLevel boostLevel in thrustBoostLevels)
        {
            boostLevel.CreateEffect(transform);
        }

        selectOrbitTargetEffect.CreateEffect(transform);
        reverseOrbitEffect.CreateEffect(transform);
        boosterSlowEffect.CreateEffect(transform);
        boosterSpeedEffect.CreateEffect(transform);
        webbedEffect.CreateEffect(modelTransform);

        wormHoleEnterEffect.PreloadEffect();
        wormHoleExitEffect.PreloadEffect();

        // History is built before passengers are added, since AddPassenger snaps them along it.
        if (positionHistoryNodeCount > 0)
        {
            m_positionHistory = new PositionHistoryNode[positionHistoryNodeCount];
            for (int i = 0; i < m_positionHistory.Length; ++i)
            {
                m_positionHistory[i] = new PositionHistoryNode();
            }
            m_positionHistory[0].position = transform.position;
            m_positionHistory[0].rotation = transform.rotation;
            m_positionHistory[0].distance = 0.0f;
            m_positionHistoryCurrentIndex = 0;
        }

        // Passenger capacity depends on the active mode manager: taxi uses maxPassengers, rescue
        // the total bunny count, and gobble (with a cargo prefab) fills maxPassengers with cargo.
        // With no manager the array stays null.
        if (TaxiManager.Instance)
        {
            m_passengers = new ShipPassenger[maxPassengers];
        }
        else if (RescueManager.Instance)
        {
            m_passengers = new ShipPassenger[RescueManager.Instance.TotalBunnyCount];
        }
        else if (GobbleManager.Instance && cargoPrefab)
        {
            int passengerCount = maxPassengers;
            m_passengers = new ShipPassenger[passengerCount];

            for (int i = 0; i < passengerCount; ++i)
            {
                ShipPassenger passenger = Instantiate(cargoPrefab, transform.position, Quaternion.identity) as ShipPassenger;
                AddPassenger(passenger);
            }
        }

        // Gives a forward velocity first so the first dock and direction resolve from the facing;
        // a ship without a target gets initialSpeed instead and stays Idle.
        m_rigidbody.velocity = speedMax * transform.forward;

        if (initialOrbitTarget)
        {
            MoveToOrbit(initialOrbitTarget, true, OrbitDirection.Undefined);
        }
        else
        {
            m_rigidbody.velocity = transform.forward * initialSpeed;
        }

        if (bodyAnimation)
        {
            bodyAnimation.Play();
        }

        SetupShipModel();
        AttachHat();

        if (maxSpiderWebs > 0)
        {
            m_spiderWebs = new SpiderWeb[maxSpiderWebs];
        }
    }

    public override void OnCollisionEnter(Collision collision)
    {        
        // OnCollide is raised for every collision, before any handling.
        Collider collider = collision.collider;

        if (OnCollide != null)
        {
            OnCollide(collider);
        }

        // Collisions with other actors are resolved as a pair and skip everything below.
        Actor actor = collider.GetComponent<Actor>();
        if (actor)
        {
            Actor.HandleCollisionPair(this, actor, collision);
            return;
        }
        
        // Any other collision breaks webs from the front until an unbreakable one is first; the
        // loop relies on Break lowering the count.
        while (m_spiderWebCount > 0)
        {
            if (m_spiderWebs[0].unbreakable)
            {
                break;
            }
            m_spiderWebs[0].Break(transform);
        }

        // The first matching component decides the outcome: hazards explode the ship with a
        // reason, passengers are picked up, and anything else plays the collide effect.
        Mine mine = collider.GetComponent<Mine>();
        if (mine)
        {
            Explode("mine", mine.gameObject);
            return;
        }

        Missile missile = collider.GetComponent<Missile>();
        if (missile)
        {
            Explode("missile", missile.gameObject);
            return;
        }

        DeathHazard hazard = collider.GetComponent<DeathHazard>();
        if (hazard)
        {
            Explode("hazard", hazard.gameObject);
            return;
        }

        ActorTailSegment tailSegment = collider.GetComponent<ActorTailSegment>();
        if (tailSegment)
        {
            Explode("enemy", tailSegment.tail.owner.gameObject);
            return;
        }

        ShipPassenger passenger = collider.GetComponent<ShipPassenger>();
        if (passenger)
        {
            AddPassenger(passenger);
            return;
        }

        if (collision.contacts.Length > 0)
        {
            collideEffect.EnableEffect(collision.contacts[0].point, Quaternion.LookRotation(collision.contacts[0].normal));
        }
    }

    public void OnTriggerEnter(Collider other)
    {
        WormHole wormHole = other.GetComponent<WormHole>();
        if (wormHole)
        {
			EnterWormHole(wormHole);
            return;
        }
    }

    public override void OnTriggerStay(Collider other)
    {
        HeatVolume heatVolume = other.GetComponent<HeatVolume>();
        if (heatVolume)
        {
            // Heat is applied as a per-second rate scaled by the physics step; only the first
            // matching volume type is handled per call.
            ApplyHeat(heatVolume.heat * Time.fixedDeltaTime, heatVolume.gameObject);
            return;
        }
        
        ElectricFence electricFence = other.GetComponent<ElectricFence>();
        if (electricFence && electricFence.Active)
        {
            Zap(electricFence.gameObject);
            return;
        }

        LaserFence laserFence = other.GetComponent<LaserFence>();
        if (laserFence)
        {
            Scorch(laserFence.gameObject);
            return;
        }
    }

    /// <summary>
    /// Turns the velocity relative to the target into angular speed: tangent component / radius,
    /// divided by the bullet-time factor. E.g. tangent speed 8 on a radius of 4 gives 2 rad/s.
    /// shipRight (z, 0, -x) is perpendicular to the direction to the centre.
    /// </summary>
    private void EnterOrbit(OrbitTarget orbitTarget)
    {
        m_orbitTarget = orbitTarget;
        SetState(State.InOrbit);

        if (m_targetIndicatorInstance)
        {
            m_targetIndicatorInstance.Hide();
        }

        if (m_orbitRingInstance)
        {
            m_orbitRingInstance.transform.position = m_orbitTarget.transform.position;
            // The ring uses the target's distance without the offset and is parented to the target
            // so it follows it.
            m_orbitRingInstance.transform.localScale = new Vector3(m_orbitTarget.distance, 1.0f, m_orbitTarget.distance);
            m_orbitRingInstance.transform.parent = m_orbitTarget.transform;
        }

        Vector3 shipVelocity = m_rigidbody.velocity;
        if (m_orbitTarget.rigidbody)
        {
            shipVelocity -= m_orbitTarget.rigidbody.velocity;
        }

        Vector3 shipVector = m_orbitTarget.transform.position - transform.position;
        shipVector.Normalize();
        float timeScale = 1.0f;

        if (isPlayer)
        {
            timeScale *= GameManager.Instance.CurrentBulletTimeScaleInv;
        }

        float orbitDistance = m_orbitTarget.distance + orbitDistanceOffset;
        Vector3 shipRight = new Vector3(shipVector.z, 0.0f, -shipVector.x);
        m_orbitAngleSpeed = Vector3.Dot(shipVelocity, shipRight) / orbitDistance / timeScale;

        m_orbitAngleBoostSpeed = 0.0f;

        Booster booster = m_orbitTarget.GetComponent<Booster>();
        if (booster)
        {
            // Booster speed is converted to angular speed, e.g. speed 5 on a radius of 5 adds 1
            // rad/s.
            m_orbitAngleBoostSpeed = booster.speed / orbitDistance;
        }

        TriggerBoosterEffect();

        if (OnEnterOrbit != null)
        {
            OnEnterOrbit(m_orbitTarget);
        }
    }

    private void UpdateInOrbit()
    {
        // A deactivated target sends the ship to the nearest node target; with none available, a
        // vulnerable ship implodes.
        if (!m_orbitTarget.gameObject.active)
        {
            AINavGraph.OrbitTargetNode orbitTargetNode = AINavGraph.Instance.FindClosestOrbitTargetNode(transform.position);

            if (orbitTargetNode != null)
            {
                MoveToOrbit(orbitTargetNode.orbitTarget, true, OrbitDirection.Undefined);
            }
            else if (!Invulnerable)
            {
                Debug.LogError("Ship: Current orbit target has been deactivated, but could not find another orbit target to move to!");
                Implode();
            }

            return;
        }

        float time = Time.fixedDeltaTime;

        if (isPlayer)
        {
            time *= GameManager.Instance.CurrentBulletTimeScaleInv;
        }

        // Basic Setup
        Vector3 forward = transform.position - m_orbitTarget.transform.position;
        // Flattened so the orbit stays in the XZ plane.
        forward.y = 0.0f;
        float distance = forward.magnitude;
        forward *= 1.0f / distance;

        float invulnerableMultiplier = 1.0f;

        if (Invulnerable)
        {
            invulnerableMultiplier = invulnerableSpeedMultiplier;
        }

        float orbitDistance = m_orbitTarget.distance + orbitDistanceOffset;
        // Floor of 1 unit per second of tangent speed, expressed as angular speed.
        float minOrbitAngleSpeed = 1.0f / orbitDistance;
        float actualOrbitDrag = orbitDrag - orbitDragReductionPerPassenger * m_passengerCount;

        float orbitTangentMax = speedMax * invulnerableMultiplier;
        // E.g. speedMax 10 on a radius of 5 gives 2 rad/s, raised or lowered by the booster
        // depending on direction.
        float orbitAngleSpeedTarget = orbitTangentMax / orbitDistance;

        float angularAcceleration = orbitAcceleration / orbitDistance;

        // Counterclockwise aims for a positive speed: below the target it accelerates (using
        // orbitDeceleration while still turning the wrong way), and above it drag pulls it down
        // without undershooting. The clockwise branch mirrors this with negated values.
        if (m_orbitDirection == OrbitDirection.CounterClockwise)
        {
            orbitAngleSpeedTarget = Mathf.Max(minOrbitAngleSpeed, orbitAngleSpeedTarget + m_orbitAngleBoostSpeed);

            if (m_orbitAngleSpeed < orbitAngleSpeedTarget)
            {
                if (m_orbitAngleSpeed < 0.0f)
                {
                    angularAcceleration = orbitDeceleration / orbitDistance;
                }

                angularAcceleration *= invulnerableMultiplier;

                m_orbitAngleSpeed = Mathf.Min(orbitAngleSpeedTarget, m_orbitAngleSpeed + angularAcceleration * time);
            }
            else
            {
                angularAcceleration = actualOrbitDrag / orbitDistance;
                angularAcceleration *= invulnerableMultiplier;

                m_orbitAngleSpeed = Mathf.Max(orbitAngleSpeedTarget, m_orbitAngleSpeed - angularAcceleration * time);
            }
        }
        else
        {
            orbitAngleSpeedTarget = Mathf.Max(minOrbitAngleSpeed, orbitAngleSpeedTarget - m_orbitAngleBoostSpeed);

            if (m_orbitAngleSpeed > -orbitAngleSpeedTarget)
            {
                if (m_orbitAngleSpeed > 0.0f)
                {
                    angularAcceleration = orbitDeceleration / orbitDistance;
                }

                angularAcceleration *= invulnerableMultiplier;

                m_orbitAngleSpeed = Mathf.Max(-orbitAngleSpeedTarget, m_orbitAngleSpeed - angularAcceleration * time);
            }
            else
            {
                angularAcceleration = actualOrbitDrag / orbitDistance;
                angularAcceleration *= invulnerableMultiplier;

                m_orbitAngleSpeed = Mathf.Min(-orbitAngleSpeedTarget, m_orbitAngleSpeed + angularAcceleration * time);
            }
        }

        // The angle is advanced in the XZ plane; a positive speed increases it.
        float angle = Mathf.Atan2(forward.z, forward.x);
        float deltaAngle = m_orbitAngleSpeed * time;

        angle += deltaAngle;

        forward.z = Mathf.Sin(angle);
        forward.x = Mathf.Cos(angle);

        float headingFilter = this.headingFilter;

        // Faces along the tangent with a look-ahead; clockwise adds π for the opposite tangent.
        // While still turning against the chosen direction, the look-ahead is dropped and the
        // faster reversing filter is used.
        float headingAngle = -angle - m_orbitAngleSpeed * headingLookAheadTime;
        if (m_orbitDirection == OrbitDirection.Clockwise)
        {
            if (m_orbitAngleSpeed > 0.0f)
            {
                headingAngle = -angle;
                headingFilter = reversingHeadingFilter;
            }

            headingAngle += Mathf.PI;
        }
        else
        {
            if (m_orbitAngleSpeed < 0.0f)
            {
                headingAngle = -angle;
                headingFilter = reversingHeadingFilter;
            }
        }

        Quaternion desireHeading = Quaternion.AngleAxis(headingAngle * Mathf.Rad2Deg, Vector3.up);
        // Quaternion.Lerp clamps its factor to 1, so large filter * time values snap.
        Quaternion interpHeading = Quaternion.Lerp(transform.rotation, desireHeading, headingFilter * time);

        // The radius is eased toward the orbit distance, e.g. 6 toward 5 with filter 5 at 0.02 s
        // gives 5.9.
        float radius = Mathf.Lerp(distance, orbitDistance, orbitDistanceFilter * time);
        Vector3 posTarget = m_orbitTarget.transform.position + forward * radius;
        if (m_orbitTarget.rigidbody)
        {
            posTarget += m_orbitTarget.rigidbody.velocity * Time.fixedDeltaTime;
        }

        // Velocity is set to exactly what reaches posTarget in one physics step.
        Vector3 movement = (posTarget - transform.position) / Time.fixedDeltaTime;        
        m_rigidbody.AddForce(movement - m_rigidbody.velocity, ForceMode.VelocityChange);
        m_rigidbody.rotation = interpHeading;

        float maxSpeed = speedCap / orbitDistance;
        // Roll scales with angular speed relative to speedCap / radius, capped at full
        // turningRollMax and signed by the orbit direction.
        m_turnRollAngleTarget = turningRollMax * Mathf.Min(1.0f, Mathf.Abs(m_orbitAngleSpeed / maxSpeed)) * (int)m_orbitDirection;

        if (m_orbitRingInstance)
        {
            m_orbitRingInstance.transform.rotation = Quaternion.AngleAxis((90.0f - angle * Mathf.Rad2Deg), Vector3.up);
            m_orbitRingInstance.SetActiveRecursively(true);
        }

        // Check for queued orbit target
        if (m_nextOrbitTarget && Mathf.Abs(m_orbitAngleSpeed) > minSafeOrbitExitSpeed && GetOrbitDirection(m_orbitAngleSpeed) == m_orbitDirection)
        {
            MoveToOrbit(m_nextOrbitTarget, true, m_nextOrbitDirection);
        }
        else
        {
            UpdatePassengerDropOff();
        }
    }

    /// <summary>
    /// Flies toward the dock with three velocity changes per step (thrust along the dock direction,
    /// drag above speedMax, grip against sideways drift) and enters orbit on arrival. While webbed,
    /// it only turns.
    /// </summary>
    private void UpdateMovingToOrbit()
    {
        if (m_autoRetargetCooldown > 0.0f)
        {
            m_autoRetargetCooldown -= Time.fixedDeltaTime;
        }

        float timeScale = isPlayer ? GameManager.Instance.CurrentBulletTimeScaleInv : 1.0f;
        float deltaTime = Time.fixedDeltaTime * timeScale;

        Vector3 dockDirection = m_orbitTargetDockPosition - transform.position;

        // Update orbit target
        if (m_spiderWebCount == 0)
        {
            // Dynamic targets are re-aimed every step, static ones every 0.5 s while far away;
            // close in, the dock stays fixed.
            if (m_orbitTarget.isDynamic ||
                (dockDirection.magnitude > trajectoryCalculateDistanceMin
                && m_autoRetargetCooldown <= 0.0f))
            {
                m_orbitTargetDockPosition = CalculateOrbitTargetDockPosition(m_orbitTarget, m_desiredOrbitDirection);

                CalculateOrbitDirection();

                dockDirection = m_orbitTargetDockPosition - transform.position;
                m_autoRetargetCooldown = 0.5f;
            }
        }

        // Webbed ships only turn toward the dock and roll; no thrust or arrival check runs.
        if (m_spiderWebCount > 0)
        {
            Vector3 dockDir = dockDirection.normalized;
            Quaternion dockRot = Quaternion.LookRotation(dockDir);
            rigidbody.rotation = Quaternion.Lerp(transform.rotation, dockRot, headingFilter * deltaTime);

            Vector3 rightDir = Vector3.Cross(Vector3.up, dockDir).normalized;
            float lateralSpeed = Vector3.Dot(rightDir, m_rigidbody.velocity);
            m_turnRollAngleTarget = turningRollMax * Mathf.Clamp(lateralSpeed / turningRollLateralSpeedMax, -1.0f, 1.0f);

            m_gripRatioModifier = 1.0f;
        }
        else if (dockDirection.sqrMagnitude <= orbitDockDistance * orbitDockDistance)
        {
            EnterOrbit(m_orbitTarget);
        }
        else
        {
            Vector3 dockDir = dockDirection.normalized;
            // Velocities are divided by timeScale to get speeds at normal time during the player's
            // bullet time.
            float dockSpeed = Vector3.Dot(dockDir, m_rigidbody.velocity) / timeScale;
            float speed = m_rigidbody.velocity.magnitude / timeScale;

            Vector3 rightDir = Vector3.Cross(Vector3.up, dockDir).normalized;
            float lateralSpeed = Vector3.Dot(rightDir, m_rigidbody.velocity) / timeScale;
            
            float invulnerableMultiplier = 1.0f;
            if (Invulnerable)
            {
                invulnerableMultiplier *= invulnerableSpeedMultiplier;
            }

            float actualAcceleration = acceleration;
            // Deceleration is used when moving away from the dock.
            if (dockSpeed < 0.0f)
            {
                actualAcceleration = deceleration;
            }
            actualAcceleration *= invulnerableMultiplier;

            float tangentSpeedMax = speedMax * invulnerableMultiplier;

            // E.g. acceleration 5 at 0.02 s gives 0.1; with dock speed 9.95 and max 10, only 0.05
            // is added, and it never goes negative.
            float acceleratedTangentSpeed = Mathf.Max(0.0f, Mathf.Min(actualAcceleration * deltaTime, tangentSpeedMax - dockSpeed));

            Vector3 tangentMovement = dockDir * acceleratedTangentSpeed;

            float actualDrag = drag - dragReductionPerPassenger * m_passengerCount;
            // Drag only removes speed above the cap, e.g. speed 14, max 10, drag 5 at 0.02 s gives
            // -0.1.
            float dragSpeed = -Mathf.Max(0.0f, Mathf.Min(actualDrag * deltaTime, speed - tangentSpeedMax));

            Vector3 dragMovement = m_rigidbody.velocity.normalized * dragSpeed;

            // E.g. speed 10 of cap 20 gives a ratio of 0.5, and grip lerps 15..45 to 30,
            // cancelling 0.6 sideways per 0.02 s step.
            float gripRatio = Mathf.Min(1.0f, speed / speedCap) * m_gripRatioModifier;
            float gripMag = Mathf.Lerp(gripMin, gripMax, gripRatio) * timeScale;
            float lateralSpeedClamp = gripMag * deltaTime * -Mathf.Sign(lateralSpeed);

            Vector3 gripMovement = rightDir * lateralSpeedClamp;

            Vector3 movement = tangentMovement + dragMovement + gripMovement;
            m_rigidbody.AddForce(movement, ForceMode.VelocityChange);

            Quaternion heading = Quaternion.LookRotation(dockDir);            
            rigidbody.rotation = Quaternion.Lerp(transform.rotation, heading, headingFilter * deltaTime);

            m_turnRollAngleTarget = turningRollMax * Mathf.Clamp(lateralSpeed / turningRollLateralSpeedMax, -1.0f, 1.0f);
            m_gripRatioModifier = 1.0f;
        }
    }

	protected override void FixedUpdate()
	{
        base.FixedUpdate();
        // Movement runs first, then history, passengers, cooldowns, timers and animation, so
        // passengers follow this step's position.
        m_stateTimer += Time.fixedDeltaTime;

        // Exponential smoothing of speed at a rate of 5 per second.
        m_filteredSpeed = Mathf.Lerp(m_filteredSpeed, rigidbody.velocity.magnitude, 5.0f * Time.fixedDeltaTime);

        switch (m_state)
        {
            case State.InOrbit:
                UpdateInOrbit();
                break;

            case State.MovingToOrbit:
                UpdateMovingToOrbit();
                break;
        }

        if (m_positionHistory != null)
        {
            float deltaPosition = (transform.position - m_positionHistory[m_positionHistoryCurrentIndex].position).magnitude;

            // A node is added after moving at least positionHistoryNodeDistance, overwriting the
            // oldest slot.
            if (deltaPosition >= positionHistoryNodeDistance)
            {
                m_positionHistoryCurrentIndex = (m_positionHistoryCurrentIndex + 1) % m_positionHistory.Length;

                m_positionHistory[m_positionHistoryCurrentIndex].position = transform.position;
                m_positionHistory[m_positionHistoryCurrentIndex].rotation = transform.rotation;
                m_positionHistory[m_positionHistoryCurrentIndex].distance = deltaPosition;
            }
        }

        m_passengerDynamicOffset = Mathf.Lerp(m_passengerDynamicOffset, 0.0f, passengerDynamicOffsetFilter * Time.fixedDeltaTime);
        UpdatePassengerTransforms(false);

        if (m_selectOrbitCooldown > 0.0f)
        {
            // The selection cooldown runs at the bullet-time-adjusted rate.
            m_selectOrbitCooldown -= Time.fixedDeltaTime * GameManager.Instance.CurrentBulletTimeScaleInv;
        }

        if (m_invulnerableTime > 0.0f)
        {
            // A warning plays when the whole-second count drops to 2 or below, i.e. crossing 3, 2
            // and 1 seconds; e.g. 3.01 to 2.99 triggers one.
            int invulnerableTimeWhole = (int)m_invulnerableTime;

            m_invulnerableTime -= Time.fixedDeltaTime;

            if (m_invulnerableTime <= 0.0f)
            {
                if (m_invulnerableEffectInstance)
                {
                    m_invulnerableEffectInstance.SetActiveRecursively(false);
                }
                m_invulnerableTime = 0.0f;
                m_rigidbody.mass = m_defaultMass;
            }
            else
            {
                int timeRemainingWhole = (int)m_invulnerableTime;

                if (timeRemainingWhole < invulnerableTimeWhole)
                {
                    if (timeRemainingWhole <= 2)
                    {
                        m_invulnerableEffectInstance.animation.Play("FXShipInvulnerability_Warning");

                        if (invulnerableTimoutSound && GameManager.Instance)
                        {
                            GameManager.Instance.PlaySound(invulnerableTimoutSound);
                        }
                    }
                }
            }
        }

        if (m_bulletTime > 0.0f)
        {
            m_bulletTime -= Time.fixedDeltaTime;

            if (m_bulletTime <= 0.0f)
            {
                if (m_bulletTimeEffectInstance)
                {
                    m_bulletTimeEffectInstance.SetActiveRecursively(false);
                }

                // Reverses the velocity scaling that ApplyBulletTime applied to a flying ship.
                if (m_state == State.MovingToOrbit)
                {
                   m_rigidbody.velocity *= GameManager.Instance.bulletTimeScale;
                }

                GameManager.Instance.DisableBulletTime();
            }
        }

        if(bodyAnimation)
        {
            // Switches to the scream clip once fear reaches the ratio of fearMax; otherwise the
            // idle clip plays faster with speed.
            if(Fear >= fearMax * bodyAnimationScreamFearRatio)
            {
                if(!bodyAnimation[bodyScreamAnimationClip.name].enabled)
                {
                    bodyAnimation.CrossFade(bodyScreamAnimationClip.name);
                }
            }
            else
            {
                if(!bodyAnimation[bodyIdleAnimationClip.name].enabled)
                {
                    bodyAnimation.CrossFade(bodyIdleAnimationClip.name);
                }

                // E.g. speed 10 of cap 20 gives lerp(0.25, 1, 0.5) = 0.625.
                float speedRatio = Mathf.Clamp(rigidbody.velocity.magnitude / speedCap, 0.0f, 1.0f);
                float animSpeed = Mathf.Lerp(bodyIdleAnimationSpeedMin, bodyIdleAnimationSpeedMax, speedRatio);
                bodyAnimation[bodyIdleAnimationClip.name].speed = animSpeed;
            }
    }
	}

    void LateUpdate()
    {
        float time = Time.deltaTime;
        if (isPlayer)
        {
            time *= GameManager.Instance.CurrentBulletTimeScaleInv;
        }

        // Roll is smoothed at frame rate, separate from physics, and applied only to the model.
        m_turnRollAngle = Mathf.Lerp(m_turnRollAngle, m_turnRollAngleTarget, time * turnRollFilter);

        float finalTurningRoll = m_turnRollAngle;
        if (m_barrelRolling)
        {
            m_barrelRollTimer += time;
            
            if (m_barrelRollTimer >= barrelRollTime)
            {
                modelTransform.localRotation = Quaternion.identity;
                m_barrelRolling = false;
            }
            else
            {
                    // Eases out over barrelRollTime, e.g. halfway t = 0.5 gives 0.75 * 360 = 270°
                    // on top of the turn roll.
                    float t = 1.0f - m_barrelRollTimer / barrelRollTime;
                    float roll = (1.0f - t * t) * 360.0f * m_barrelRollDirection;
                    finalTurningRoll += roll;
            }
        }

        modelTransform.localRotation = Quaternion.AngleAxis(finalTurningRoll, Vector3.forward);
    }

    void OnDrawGizmos()
    {
        // Draws the current flight line to the dock while flying.
        if (m_state == State.MovingToOrbit)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawLine(transform.position, m_orbitTargetDockPosition);
        }
    }

    void OnDrawGizmosSelected()
    {
        GizmoUtils.SnapTo2D(transform);
    }
};
