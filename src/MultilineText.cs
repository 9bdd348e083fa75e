/*
 * On start, joins the lines array with a newline after each line and assigns the result to a
 * SpriteText on this object, if present.
 */
using UnityEngine;

public class MultilineText : MonoBehaviour
{
  public string[] lines;

  private void Start()
  {
    SpriteText spriteText = base.gameObject.GetComponent(typeof (SpriteText)) as SpriteText;
    if (!spriteText)
      return;
    string str = string.Empty;
    foreach (string line in this.lines)
    {
      str = str + line + '\n';
    }
    spriteText.Text = str;
  }
}
