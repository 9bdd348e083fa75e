using UnityEngine;

/// <summary>
/// A web line between two orbit targets, spun and walked by an OrbSpider. Setup places the web
/// object at the start point, where the line from the start target towards the end target
/// crosses the start target's orbit distance, and endPoint at the matching point of the end
/// target. The spun part catches the player ship when the ship comes within catchRadius of it.
/// A caught ship is held by an elastic pull back to where it was caught, and tears the web once
/// pulled more than breakDistance away, unless the web is unbreakable. A web also breaks when
/// either target is deactivated. A broken web is no longer Active and is destroyed as soon as no
/// spider holds it, so a spider on it can still read its ends and fall.
/// </summary>
public class SpiderWeb : MonoBehaviour
{
	public enum Direction
	{
		StartToEnd,
		EndToStart
	}

	public Transform endPoint;
	/// <summary>
	/// Optional model of the line, a child stretched along its local Z over the spun part.
	/// </summary>
	public Transform lineModel;
	public OrbitTarget startOrbitTarget;
	public bool unbreakable = false;
	public float catchRadius = 0.5f;
	public float breakDistance = 2f;
	public float elasticity = 20f;
	public float damping = 5f;

	private OrbitTarget m_endOrbitTarget;
	private float m_totalLineLength;
	private Direction m_spinDirection = Direction.StartToEnd;
	private float m_spinProgress;
	private bool m_broken;
	private OrbSpider m_spider;
	private Ship m_ship;
	private Vector3 m_catchPosition;
	private bool m_shipTouching;

	public OrbitTarget EndOrbitTarget
	{
		get { return m_endOrbitTarget; }
	}

	public bool Active
	{
		get { return !m_broken; }
	}

	public bool Completed
	{
		get { return m_spinProgress >= 1f; }
	}

	public float TotalLineLength
	{
		get { return m_totalLineLength; }
	}

	public Direction SpinDirection
	{
		get { return m_spinDirection; }
	}

	/// <summary>
	/// The spun fraction of the line, 0 to 1, counted from the end the spinning started at.
	/// </summary>
	public float SpinProgress
	{
		get { return m_spinProgress; }
		set
		{
			m_spinProgress = value;
			UpdateLineModel();
		}
	}

	public void Setup(OrbitTarget start, OrbitTarget end)
	{
		startOrbitTarget = start;
		m_endOrbitTarget = end;
		Vector3 direction = (end.transform.position - start.transform.position).normalized;
		Vector3 startPosition = start.transform.position + direction * start.distance;
		Vector3 endPosition = end.transform.position - direction * end.distance;
		transform.position = startPosition;
		transform.rotation = Quaternion.LookRotation(direction);
		endPoint.position = endPosition;
		m_totalLineLength = Vector3.Distance(startPosition, endPosition);
		SpinProgress = 0f;
	}

	/// <summary>
	/// Refused while the web is broken or another spider holds it.
	/// </summary>
	public bool SetSpider(OrbSpider spider)
	{
		if (m_broken || (m_spider && m_spider != spider))
		{
			return false;
		}
		m_spider = spider;
		return true;
	}

	public void ReleaseSpider(OrbSpider spider)
	{
		if (m_spider == spider)
		{
			m_spider = null;
		}
		if (m_broken && !m_spider)
		{
			Destroy(gameObject);
		}
	}

	public void StartSpinning(Direction direction)
	{
		m_spinDirection = direction;
		SpinProgress = 0f;
	}

	public void GetPositionAndRotationForProgress(float progress, Direction direction, out Vector3 position, out Quaternion rotation)
	{
		Vector3 from = transform.position;
		Vector3 to = endPoint.position;
		if (direction == Direction.EndToStart)
		{
			from = endPoint.position;
			to = transform.position;
		}
		position = Vector3.Lerp(from, to, progress);
		rotation = Quaternion.LookRotation(to - from);
	}

	/// <summary>
	/// Breaks the web whoever the breaker is: a held ship is let go, and the web is destroyed
	/// once no spider holds it.
	/// </summary>
	public void Break(Transform breaker)
	{
		m_broken = true;
		ReleaseShip();
		if (!m_spider)
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Lets the held ship go; the ship drops the web from its list in DetachSpiderWeb.
	/// </summary>
	public void ReleaseShip()
	{
		Ship ship = m_ship;
		m_ship = null;
		if (ship)
		{
			ship.DetachSpiderWeb(this);
		}
	}

	private void GetSpunLine(out Vector3 from, out Vector3 to)
	{
		Quaternion rotation;
		GetPositionAndRotationForProgress(0f, m_spinDirection, out from, out rotation);
		GetPositionAndRotationForProgress(m_spinProgress, m_spinDirection, out to, out rotation);
	}

	private float DistanceToSpunLine(Vector3 position)
	{
		Vector3 from;
		Vector3 to;
		GetSpunLine(out from, out to);
		Vector3 line = to - from;
		float t = Mathf.Clamp(Vector3.Dot(position - from, line) / line.sqrMagnitude, 0f, 1f);
		return Vector3.Distance(position, from + line * t);
	}

	private void UpdateLineModel()
	{
		if (lineModel)
		{
			Vector3 from;
			Vector3 to;
			GetSpunLine(out from, out to);
			lineModel.position = (from + to) * 0.5f;
			Vector3 scale = lineModel.localScale;
			scale.z = Vector3.Distance(from, to);
			lineModel.localScale = scale;
		}
	}

	/// <summary>
	/// Catches the player ship when it comes within catchRadius of the spun part; it is caught
	/// on the step it arrives, not while it stays, so a released ship is not caught again at once.
	/// </summary>
	private void CatchShip()
	{
		Ship ship = Ship.Instance;
		if (!ship)
		{
			return;
		}
		bool touching = m_spinProgress > 0f && DistanceToSpunLine(ship.transform.position) <= catchRadius;
		if (touching && !m_shipTouching && ship.AttachSpiderWeb(this))
		{
			m_ship = ship;
			m_catchPosition = ship.transform.position;
		}
		m_shipTouching = touching;
	}

	/// <summary>
	/// Pulls the ship back towards the catch point and damps its speed. Stretched further than
	/// breakDistance, a breakable web tears.
	/// </summary>
	private void HoldShip()
	{
		Vector3 stretch = m_ship.transform.position - m_catchPosition;
		if (!unbreakable && stretch.magnitude > breakDistance)
		{
			Break(m_ship.transform);
			return;
		}
		Rigidbody body = m_ship.rigidbody;
		Vector3 velocityChange = (-stretch * elasticity - body.velocity * damping) * Time.fixedDeltaTime;
		body.AddForce(velocityChange, ForceMode.VelocityChange);
	}

	private void FixedUpdate()
	{
		if (m_broken)
		{
			return;
		}
		if (!startOrbitTarget.gameObject.active || !m_endOrbitTarget.gameObject.active)
		{
			Break(null);
			return;
		}
		if (m_ship)
		{
			HoldShip();
		}
		else
		{
			CatchShip();
		}
	}
}
