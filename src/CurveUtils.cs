using UnityEngine;

public class CurveUtils
{
  public static Vector3 Hermite(Vector3 p0, Vector3 m0, Vector3 p1, Vector3 m1, float t)
  {
    float tSquared = t * t;
    float tCubed = tSquared * t;
    return p0 * (2f * tCubed - 3f * tSquared + 1f) + m0 * (tCubed - 2f * tSquared + t) + p1 * (-2f * tCubed + 3f * tSquared) + m1 * (tCubed - tSquared);
  }

  /// <summary>
  /// This is a coarse-to-fine search. It samples `iterations` points from t0, then searches one
  /// step either side of the best sample again, `recursions` more times.
  /// </summary>
  public static float ClosestHermiteTime(Vector3 p0, Vector3 m0, Vector3 p1, Vector3 m1, Vector3 pos, float t0, float t1, int iterations, int recursions)
  {
    float closestSqrDistance = float.MaxValue;
    float closestTime = 0.0f;
    float time = t0;
    float step = (t1 - t0) / iterations;
    for (int index = 0; index < iterations; ++index)
    {
      float sqrMagnitude = (CurveUtils.Hermite(p0, m0, p1, m1, time) - pos).sqrMagnitude;
      if (sqrMagnitude < closestSqrDistance)
      {
        closestSqrDistance = sqrMagnitude;
        closestTime = time;
      }
      time += step;
    }
    // Example: t0=0, t1=1 and 10 iterations give step 0.1. If 0.3 is best, the next pass searches
    // 0.2 to 0.4.
    return recursions <= 0 ? closestTime : CurveUtils.ClosestHermiteTime(p0, m0, p1, m1, pos, closestTime - step, closestTime + step, iterations, recursions - 1);
  }

  /// <summary>
  /// This is the derivative of Hermite with respect to t. It is not normalized.
  /// </summary>
  public static Vector3 HermiteTangent(Vector3 p0, Vector3 m0, Vector3 p1, Vector3 m1, float t)
  {
    float tSquared = t * t;
    return p0 * (6f * tSquared - 6f * t) + m0 * (3f * tSquared - 4f * t + 1f) + p1 * (-6f * tSquared + 6f * t) + m1 * (3f * tSquared - 2f * t);
  }
}
