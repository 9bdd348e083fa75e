/*
 * Destroy removes this component's whole game object from the scene.
 */
using System;
using UnityEngine;

public class DestroyFunc : MonoBehaviour
{
  public void Destroy()
  {
    UnityEngine.Object.Destroy(base.gameObject);
  }
}
