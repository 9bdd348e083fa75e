// Stand-in for the iTween plug-in (a third-party tweening library): a plain replacement written for
// this project, with the simple (target, value, time) calls the game makes. A tween is a component
// on its target that does its work over the following frames, on game time, easing out.
using UnityEngine;

public class iTween : MonoBehaviour
{
	enum Kind
	{
		Scale,
		Punch
	}

	Kind m_kind;
	Vector3 m_from;
	Vector3 m_to;
	float m_duration;
	float m_elapsed;
	bool m_stopped;

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		Launch(target, Kind.Scale, target.transform.localScale, scale, time);
	}

	/// <summary>Jumps to the given scale and tweens back to the current one.</summary>
	public static void ScaleFrom(GameObject target, Vector3 scale, float time)
	{
		Vector3 current = target.transform.localScale;
		target.transform.localScale = scale;
		Launch(target, Kind.Scale, scale, current, time);
	}

	/// <summary>Shakes the scale by amount, dying away to the current scale.</summary>
	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Kind.Punch, target.transform.localScale, amount, time);
	}

	static void Launch(GameObject target, Kind kind, Vector3 from, Vector3 to, float time)
	{
		foreach (iTween running in target.GetComponents<iTween>())
		{
			if (running.m_kind == Kind.Scale && !running.m_stopped)
			{
				running.m_stopped = true;
				Destroy(running);
			}
		}
		iTween tween = target.AddComponent<iTween>();
		tween.m_kind = kind;
		tween.m_from = from;
		tween.m_to = to;
		tween.m_duration = time;
	}

	void Update()
	{
		if (m_stopped)
		{
			return;
		}
		m_elapsed += Time.deltaTime;
		float t = m_duration > 0 ? Mathf.Clamp01(m_elapsed / m_duration) : 1;
		if (m_kind == Kind.Scale)
		{
			float eased = t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
			transform.localScale = m_from + (m_to - m_from) * eased;
		}
		else
		{
			transform.localScale = m_from + m_to * (Mathf.Sin(t * Mathf.PI * 4) * (1 - t));
		}
		if (t >= 1)
		{
			m_stopped = true;
			Destroy(this);
		}
	}

	/// <summary>The path through the points is a Catmull-Rom spline whose ends are extended by
	/// mirroring the neighbouring point.</summary>
	static Vector3[] ControlPoints(Vector3[] path)
	{
		Vector3[] points = new Vector3[path.Length + 2];
		System.Array.Copy(path, 0, points, 1, path.Length);
		points[0] = path[0] + (path[0] - path[1]);
		points[points.Length - 1] = path[path.Length - 1] + (path[path.Length - 1] - path[path.Length - 2]);
		return points;
	}

	static Vector3 Interpolate(Vector3[] pts, float t)
	{
		int sections = pts.Length - 3;
		int current = Mathf.Min(Mathf.FloorToInt(t * sections), sections - 1);
		float u = t * sections - current;
		Vector3 a = pts[current], b = pts[current + 1], c = pts[current + 2], d = pts[current + 3];
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
	}

	public static float PathLength(Vector3[] path)
	{
		Vector3[] pts = ControlPoints(path);
		float length = 0;
		Vector3 previous = Interpolate(pts, 0);
		int samples = path.Length * 20;
		for (int i = 1; i <= samples; i++)
		{
			Vector3 next = Interpolate(pts, (float)i / samples);
			length += Vector3.Distance(previous, next);
			previous = next;
		}
		return length;
	}

	public static void PutOnPath(Transform target, Vector3[] path, float percent)
	{
		target.position = Interpolate(ControlPoints(path), Mathf.Clamp01(percent));
	}
}
