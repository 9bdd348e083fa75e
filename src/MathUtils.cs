public class MathUtils
{
  public const float PI2 = 6.2831855f;

  /// <summary>
  /// Wraps the angle into [-π, π]. For example, 4 becomes about -2.28.
  /// </summary>
  public static float NormalizeAngle(float angle)
  {
    while (angle > 3.1415927f)
      angle -= PI2;
    while (angle < -3.1415927f)
      angle += PI2;
    return angle;
  }
}
