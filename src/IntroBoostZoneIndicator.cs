/*
 * Shows a set of child objects while the player's ship orbits one target in one direction with no
 * next target queued. It also plays a fade-in or fade-out animation as the ship's angle around
 * that target enters or leaves a window centred on boostAngle. Update drives all of this each
 * frame, and two flags make Show/Hide and each animation fire only when the state changes. While
 * the object is selected in the editor, orbitTarget is snapped to the nearest orbit centre.
 */
using UnityEngine;

public class IntroBoostZoneIndicator : MonoBehaviour
{
    public OrbitTarget orbitTarget;
    public OrbitDirection orbitDir = OrbitDirection.Clockwise;
	/// <summary>
	/// In degrees, compared with the ship's angle around the target measured from +x toward +z on
	/// the horizontal plane.
	/// </summary>
	public float boostAngle;
    /// <summary>
    /// Half-width of the zone in degrees; with boostAngle 90 and threshold 30 the zone spans 60 to
    /// 120.
    /// </summary>
    public float boostAngleThreshold = 30.0f;
    float connectionRadius = 2.0f;
    public GameObject[] children;

    bool m_showing;
    bool m_shipInBoostZone;

    void Show()
    {
        foreach (GameObject child in children)
        {
            child.SetActiveRecursively(true);
        }
        m_showing = true;
    }

    void Hide()
    {
        foreach (GameObject child in children)
        {
            child.SetActiveRecursively(false);
        }   
        m_showing = false;
    }

    void Start()
    {
       // Children start hidden until the ship first meets the orbit conditions in Update.
       Hide(); 
    }

    void Update()
    {
        Ship ship = Ship.Instance;
        if (!ship)
            return;

        bool shipInOrbit = ship.InOrbit;
        if (shipInOrbit && ship.CurrentOrbitTarget == orbitTarget && ship.CurrentOrbitDirection == orbitDir && !ship.NextOrbitTarget)
        {
            if (!m_showing)
            {
                Show();
            }

		    // Angle around orbit target
            Vector3 offset = (ship.transform.position - orbitTarget.transform.position);
            // Dropping the height makes the angle depend only on horizontal position.
            offset.y = 0;
            float orbitDistance = offset.magnitude;
            offset *= 1.0f / orbitDistance;
		    float orbitAngle = Mathf.Atan2(offset.z, offset.x); // -PI ... PI

            // DeltaAngle wraps around 360, so a boostAngle of 170 and a ship at -170 differ by 20,
            // which is inside the default 30.
            if (Mathf.Abs(Mathf.DeltaAngle(orbitAngle * Mathf.Rad2Deg, boostAngle)) < boostAngleThreshold)
            {
                if (!m_shipInBoostZone)
                {
                    animation.Play("Intro_BoostZoneFadeIn");
                    m_shipInBoostZone = true;
                }
            }
            else
            {
                if (m_shipInBoostZone)
                {
                    animation.Play("Intro_BoostZoneFadeOut");
                    m_shipInBoostZone = false;
                }
            }
        }
        else
        {
            if (m_showing)
            {
                Hide();
            }
        }
    }

    protected virtual void OnDrawGizmosSelected()
    {
        OrbitTarget nearestOrbit = GizmoUtils.SnapToClosestOrbitCenter(transform, orbitTarget, connectionRadius, false);
        if (nearestOrbit != orbitTarget)
        {
            orbitTarget = nearestOrbit;
            GizmoUtils.MarkDirty(this);
        }
    }
}
