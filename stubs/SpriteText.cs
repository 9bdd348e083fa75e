// Stand-in for EZ GUI's SpriteText component (a third-party text plug-in): a plain replacement
// written for this project. It draws nothing; the text it shows is kept for the host to read.
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public string text = "";

	public string Text
	{
		get { return text; }
		set { text = value ?? ""; }
	}
}
