/*
 * Holds one hint's settings and uses a single PlayerPrefs key, the hint name, for two things: the
 * key's existence marks the hint unlocked, and its value counts how often it was shown.
 */
using UnityEngine;

[System.Serializable]
public class HintData
{
	private const int MaxShowCount = 3;
	
	public bool Unlocked
	{
		get { return PlayerPrefs.HasKey(hintName); }
		set
		{
			if (value)
			{
				// Setting Unlocked to true leaves any existing show count untouched.
				if (!PlayerPrefs.HasKey(hintName))
					PlayerPrefs.SetInt(hintName, 0);
			}
			else
			{
				PlayerPrefs.DeleteKey(hintName);
			}
		}
	}
	
	public void SetShown()
	{
		if (onceOnly)
			PlayerPrefs.SetInt(hintName, int.MaxValue - 1);
		else
			PlayerPrefs.SetInt(hintName, Mathf.Min(MaxShowCount, PlayerPrefs.GetInt(hintName) + 1));
	}
	
	public int GetShowCount()
	{
		return PlayerPrefs.GetInt(hintName, 0);
	}
	
	public string hintName;
	public Material image;
	public string line1;
	public string line2;
	public bool onceOnly;
}
