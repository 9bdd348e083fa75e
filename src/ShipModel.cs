/*
 * Unity component describing a selectable ship model. It stores the unlock state as the
 * PlayerPrefs key "ship_" plus the model name, and the shown state as 1 under the bare name.
 */
using UnityEngine;

public class ShipModel : MonoBehaviour
{
	public bool Unlocked
	{
		get { return PlayerPrefs.HasKey("ship_" + shipModelName); }
		set
		{
			string key = "ship_" + shipModelName;
			
			if (value)
			{
				if (!PlayerPrefs.HasKey(key))
					PlayerPrefs.SetInt(key, 0);
			}
			else
			{
				PlayerPrefs.DeleteKey(key);
			}
		}
	}
	
	public bool Shown
	{
		get { return PlayerPrefs.GetInt(shipModelName) == 1; }
		set { PlayerPrefs.SetInt(shipModelName, value ? 1 : 0); }
	}
	
	public string shipModelName;
	public Material image;
}
