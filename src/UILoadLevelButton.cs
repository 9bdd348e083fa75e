/*
 * Loads the scene named by level when this object's collider is clicked.
 */
using UnityEngine;

public class UILoadLevelButton : MonoBehaviour
{
	public string level;

	void OnMouseDown()
	{
		Application.LoadLevel(level);
	}
}
