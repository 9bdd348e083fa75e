/*
 * Deactivates this game object together with all of its children.
 */
using UnityEngine;

public class DeactivateFunc : MonoBehaviour
{
  public void Deactivate()
  {
    base.gameObject.SetActiveRecursively(false);
  }
}
