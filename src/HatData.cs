/*
 * Holds one hat's settings and keeps its unlock and shown flags in PlayerPrefs. It is unlocked
 * when the key "hat_" plus the name exists, and shown when the bare name key holds 1.
 */
using UnityEngine;

[System.Serializable]
public class HatData
{
	public bool Unlocked
	{
		get { return PlayerPrefs.HasKey("hat_" + hatName); }
		set
		{
			string key = "hat_" + hatName;
				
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
		get { return PlayerPrefs.GetInt(hatName) == 1; }
		set { PlayerPrefs.SetInt(hatName, value ? 1 : 0); }
	}

	public string hatName;
	public Material image;
	public GameObject prefab;
	public bool hideInGame;
}
