/*
 * Editor-time snapping helpers that place a transform on the ground plane or relative to
 * OrbitTarget objects in the scene. FindClosestOrbitTarget, both SnapToClosest methods and
 * SnapTo2D do nothing while the game is playing. The SnapToClosest methods first find the nearest
 * orbit target in range, then place the transform either on that target's orbit ring or at its
 * center. When no target is in range, they flatten the transform with SnapTo2D instead. Position
 * and rotation are written only when they differ from the new value.
 */
using System;
using UnityEngine;

public class GizmoUtils
{
  public static OrbitTarget FindClosestOrbitTarget(Transform transform, float distanceMax, bool shipsMustOrbit, bool ignoreInvisible)
  {
    if (Application.isPlaying)
      return null;
    OrbitTarget closestTarget = null;
    float closestDistance = distanceMax;
    OrbitTarget[] orbitTargets = UnityEngine.Object.FindObjectsOfType(typeof (OrbitTarget)) as OrbitTarget[];
    foreach (OrbitTarget orbitTarget in orbitTargets)
    {
      if (ignoreInvisible && orbitTarget.invisible || orbitTarget.disallowOrbit && shipsMustOrbit)
        continue;
      // Scores by distance to the orbit ring rather than to the center: a target 12 away with
      // orbit distance 10 scores 2, and a point inside the ring scores negative.
      float distance = (orbitTarget.transform.position - transform.position).magnitude - orbitTarget.distance;
      if (distance < closestDistance)
      {
        closestDistance = distance;
        closestTarget = orbitTarget;
      }
    }
    return closestTarget;
  }

  public static void SnapToOrbitTarget(Transform transform, OrbitTarget orbitTarget, Vector3 position, float orbitOffset, bool alignDirection, bool ignoreOrbitDistance)
  {
    Vector3 direction = position - orbitTarget.transform.position;
    direction.y = 0.0f;
    direction.Normalize();
    // Example: orbit distance 10 and offset 2 give radius 12; with ignoreOrbitDistance the radius
    // is just 2.
    float radius = ignoreOrbitDistance ? orbitOffset : orbitTarget.distance + orbitOffset;
    Vector3 snappedPosition = orbitTarget.transform.position + direction * radius;
    // Moves under 0.01 units are skipped, leaving a nearly snapped transform untouched.
    if (Vector3.Distance(transform.position, snappedPosition) > 0.01f)
      transform.position = snappedPosition;
    if (!alignDirection)
      return;
    // Faces the transform outward along the horizontal line from the target's center.
    Quaternion quaternion = Quaternion.LookRotation(direction);
    if (!(transform.rotation != quaternion))
      return;
    transform.rotation = quaternion;
  }

  public static OrbitTarget SnapToClosestOrbitTarget(Transform transform, OrbitTarget lastOrbitTarget, float distanceMax, float orbitOffset, bool alignDirection, bool ignoreOrbitDistance, bool shipsMustOrbit)
  {
    if (Application.isPlaying)
      return lastOrbitTarget;
    OrbitTarget targetOrbitTarget = GizmoUtils.FindClosestOrbitTarget(transform, distanceMax, shipsMustOrbit, true);
    if (targetOrbitTarget)
    {
      GizmoUtils.SnapToOrbitTarget(transform, targetOrbitTarget, transform.position, orbitOffset, alignDirection, ignoreOrbitDistance);
    }
    else
    {
      GizmoUtils.SnapTo2D(transform);
      // With no target in range, the previous target is still returned.
      targetOrbitTarget = lastOrbitTarget;
    }
    return targetOrbitTarget;
  }

  public static OrbitTarget SnapToClosestOrbitCenter(Transform transform, OrbitTarget lastOrbitTarget, float distanceMax, bool shipsMustOrbit)
  {
    if (Application.isPlaying)
      return lastOrbitTarget;
    OrbitTarget targetOrbitTarget = GizmoUtils.FindClosestOrbitTarget(transform, distanceMax, shipsMustOrbit, true);
    if (targetOrbitTarget)
    {
      if (transform.position != targetOrbitTarget.transform.position)
        transform.position = targetOrbitTarget.transform.position;
      Quaternion quaternion = Quaternion.Euler(0.0f, transform.eulerAngles.y, 0.0f);
      if (transform.rotation != quaternion)
        transform.rotation = quaternion;
    }
    else
      GizmoUtils.SnapTo2D(transform);
    // Returns null when nothing is in range, unlike SnapToClosestOrbitTarget, which keeps the last
    // target.
    return targetOrbitTarget;
  }

  public static void SnapTo2D(Transform transform)
  {
    if (Application.isPlaying)
      return;
    Vector3 position = transform.position;
    position.y = 0.0f;
    if (transform.position != position)
      transform.position = position;
    Quaternion quaternion = Quaternion.Euler(0.0f, transform.eulerAngles.y, 0.0f);
    if (!(transform.rotation != quaternion))
      return;
    transform.rotation = quaternion;
  }

  public static void MarkDirty<T>(T thing) where T : Component
  {
  }
}
