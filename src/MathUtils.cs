/*
 * Wraps a radian angle into -π..π by adding or subtracting 2π.
 */
using UnityEngine;

public class MathUtils
{
  public const float PI2 = 2f * Mathf.PI;

  public static float NormalizeAngle(float angle)
  {
    while (angle > Mathf.PI)
      angle -= PI2;
    while (angle < -Mathf.PI)
      angle += PI2;
    return angle;
  }
}
