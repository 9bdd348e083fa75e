/*
 * Activates this game object together with all of its children.
 */
using UnityEngine;

public class ActivateFunc : MonoBehaviour
{
  public void Activate()
  {
    base.gameObject.SetActiveRecursively(true);
  }
}
