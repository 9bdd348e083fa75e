/*
 * Draws a background texture and a label with immediate-mode GUI, anchored to the right screen
 * edge: Start adds Screen.width to each x offset once, so x -100 sits 100 pixels left of the edge.
 */
using UnityEngine;

public class UIScoreText : MonoBehaviour
{
	public Texture background;
	public Rect backgroundRect;
	public string text;
	public Rect textRect;
	public GUIStyle textStyle;
	
	private Rect m_absoluteBackgroundRect;
	
	private Rect m_absoluteTextRect;
	
	void Start()
	{
		m_absoluteBackgroundRect = new Rect(Screen.width + backgroundRect.x, backgroundRect.y, backgroundRect.width, backgroundRect.height);
		
		m_absoluteTextRect = new Rect(Screen.width + textRect.x, textRect.y, textRect.width, textRect.height);
	}
	
	void OnGUI()
	{
		GUI.DrawTexture(m_absoluteBackgroundRect, background);
		GUI.Label(m_absoluteTextRect, text, textStyle);
	}
}
