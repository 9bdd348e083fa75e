/*
 * Setting Text copies the same string to every listed TextMesh.
 */
using UnityEngine;

public class MultiText : MonoBehaviour
{
  public TextMesh[] textMeshes;

  public string Text
  {
    set
    {
      foreach (TextMesh textMesh in this.textMeshes)
        textMesh.text = value;
    }
  }
}
