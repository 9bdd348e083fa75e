/*
 * Spins a transform continuously about a local axis at speed degrees per second, composing the
 * accumulated angle with the rotation captured in Start.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
  private Quaternion m_initialRotation;
  private float m_angle;
  public Vector3 localRotationAxis = Vector3.up;
  public float speed = 90f;

  private void Start()
  {
    this.m_initialRotation = base.transform.localRotation;
  }

  private void Update()
  {
    this.m_angle += this.speed * Time.deltaTime;
    base.transform.localRotation = this.m_initialRotation * Quaternion.AngleAxis(this.m_angle, this.localRotationAxis);
  }
}
