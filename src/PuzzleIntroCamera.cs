/*
 * Flies the camera for a level intro: it starts above the goal, waits, glides along a straight
 * two-point path to a spot above the ship's starting orbit target (or the ship), waits again and
 * then reports Finished. Progress is a 0 to 1 ratio along the iTween path that speeds up to a top
 * speed and brakes to stop at the end. With a pivot set, the yaw follows the heading from pivot to
 * camera plus 90 degrees.
 */
using UnityEngine;
using System.Collections;

public class PuzzleIntroCamera : MonoBehaviour
{
    public static PuzzleIntroCamera Instance = null;
    
    public Transform pivot;
    
    public float height = 20.0f;
    public float initialWaitTime = 1.0f;
    public float finishWaitTime = 1.0f;
    
    public float moveTime = 4.0f;
    public float accelerationTime = 1.0f;
    
    /// <summary>
    /// Other code can poll this; Finished has no case in Update, so the camera stays put once it is
    /// reached.
    /// </summary>
    public bool Finished { get { return m_state == State.Finished; } }
    
    /// <summary>
    /// The timer is reset because Starting and Finishing measure their waits from the moment they
    /// are entered.
    /// </summary>
    void SetState( State state )
    {
        m_state = state;
        m_stateTimer = 0.0f;
    }

    void Awake()
    {
        Instance = this;
    }
    
    void Start()
    {
		PuzzleGoal goal = FindObjectOfType( typeof(PuzzleGoal) ) as PuzzleGoal;
		if ( goal )
		{
			Vector3 startPos = goal.transform.position;
			startPos.y = height;
			transform.position = startPos;
		}
		
		Vector3 offset = new Vector3( 0.0f, height, 0.0f );
        Vector3 destination;
		// Ship.Instance must be set before this runs, or the lookup fails.
		if ( Ship.Instance.initialOrbitTarget )
        {
			destination = Ship.Instance.initialOrbitTarget.transform.position;
        }
        else
        {
			destination = Ship.Instance.transform.position;
		}
		destination += offset;
        

        ArrayList arrayList = new ArrayList();
        arrayList.Add( transform.position );
        arrayList.Add( destination );
        m_waypoints = arrayList.ToArray( typeof(Vector3) ) as Vector3[];
        
        float pathLength = iTween.PathLength( m_waypoints );
        float moveSpeed = pathLength / moveTime;
        
        m_ratio = 0.0f;
        m_ratioSpeed = 0.0f;
        // This reduces to 1 / moveTime: with the default 4 seconds the top speed is 0.25 of the
        // path per second, and with accelerationTime 1 the acceleration is 0.25 per second
        // squared.
        m_ratioSpeedMax = moveSpeed / pathLength;
        m_ratioAcceleration = m_ratioSpeedMax / accelerationTime;
        
        SetState( State.Starting );
    }
    
    void Update()
    {
        if ( pivot )
        {
			Vector3 dir = (transform.position - pivot.position).normalized;
			float tAngle = Mathf.Atan2( dir.x, dir.z );
            Vector3 angles = transform.eulerAngles;
			angles.y = tAngle * Mathf.Rad2Deg + 90.0f;
            transform.eulerAngles = angles;
        }
        
        switch ( m_state )
        {
            case State.Starting:
            {
                m_stateTimer += Time.deltaTime;
                if ( m_stateTimer >= initialWaitTime )
                {
                    SetState( State.Moving );
                }
                break;
            }
            case State.Moving:
            {
                float timeToStop = m_ratioSpeed / m_ratioAcceleration;
                // This works out to v²/2a: at top speed 0.25 with acceleration 0.25 it is 0.125,
                // so braking starts once the ratio passes 0.875.
                float distToStop = m_ratioSpeed * timeToStop + 0.5f * -m_ratioAcceleration * timeToStop * timeToStop;
                if ( m_ratio < 1.0f - distToStop )
                {
                    //  Speed up.
                    m_ratioSpeed = Mathf.Min( m_ratioSpeedMax, m_ratioSpeed + m_ratioAcceleration * Time.deltaTime );
                }
                else
                {
                    //  Slow down.
                    m_ratioSpeed = Mathf.Max( 0.01f, m_ratioSpeed - m_ratioAcceleration * Time.deltaTime );
                }
                
                // Braking never drops below 0.01 per second, so the ratio keeps growing and always
                // reaches 1, where the clamp pins the camera exactly at the destination.
                m_ratio += m_ratioSpeed * Time.deltaTime;
                if ( m_ratio >= 1.0f )
                {
                    m_ratio = 1.0f;
                    SetState( State.Finishing);
                    
                    if ( animation )
                    {
                        animation.Play();
                    }
                }
                
                iTween.PutOnPath( transform, m_waypoints, m_ratio );
                
                break;
            }
            case State.Finishing:
            {
                m_stateTimer += Time.deltaTime;
                if ( m_stateTimer >= finishWaitTime )
                {
                    SetState( State.Finished );
                }
                break;
            }
        }
    }

    private enum State
	{
        Starting = 0,
        Moving = 1,
        Finishing = 2,
        Finished = 3
    }
    
    State m_state;
    
    Vector3[] m_waypoints;
    
    float m_ratio;
    float m_ratioSpeed;
    float m_ratioSpeedMax;
    float m_ratioAcceleration;
    
    float m_stateTimer;
}
