/*
 * Each frame, sets every animation state on this object to speed.
 */
using UnityEngine;

public class AnimationSpeed : MonoBehaviour
{
  public float speed = 0.5f;

  private void Update()
  {
    foreach (AnimationState animationState in animation)
    {
      animationState.speed = speed;
    }
  }
}
