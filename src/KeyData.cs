/*
 * Holds one key's settings and counts it as unlocked when a PlayerPrefs key with its name exists.
 * CanUnlock requires every sub-key name to exist, and it returns true for an empty list.
 */
using UnityEngine;

[System.Serializable]
public class KeyData
{
	public bool Unlocked
	{
		get { return PlayerPrefs.HasKey(keyName); }
		set
		{
			if (value)
			{
				if (!PlayerPrefs.HasKey(keyName))
					PlayerPrefs.SetInt(keyName, 0);
			}
			else
			{
				PlayerPrefs.DeleteKey(keyName);
			}
		}
	}

	public bool CanUnlock()
	{
		foreach (string key in subKeys)
		{
			if (!PlayerPrefs.HasKey(key))
				return false;
		}
		
		return true;
	}
	
	public string keyName;
	public GameObject popupPrefab;
	public string[] subKeys;
}
