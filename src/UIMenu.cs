/*
 * Draws an immediate-mode GUI button per scene name in columns of maxRows, 60 pixels apart, plus a
 * bottom-right button for the title scene.
 */
using UnityEngine;

public class UIMenu : MonoBehaviour
{
	public string[] levels;
	
	public int maxRows = 6;
	
	void Start()
	{
		Time.timeScale = 1.0f;
	}

	void OnGUI()
	{
		Rect gui = new Rect(10, 10, 140, 40);

		int rowCount = 0;

		foreach (string level in levels)
		{
			if (GUI.Button(gui, level)) {
				Application.LoadLevel(level);
				return;
			}
			
			// With maxRows 6, the seventh button starts a new column 160 pixels right, back at the
			// top.
			if (++rowCount >= maxRows)
			{
				rowCount = 0;
				gui.x += 160;
				gui.y = 10;
			}
			else
			{
				gui.y += 60;
			}
			
		}
		
		if (GUI.Button(new Rect(Screen.width - 110, Screen.height - 70, 100, 60), "title")) {
			Application.LoadLevel("title");
		}
	}

}
