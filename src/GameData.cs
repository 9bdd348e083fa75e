/*
 * Holds inspector-filled arrays of game modes, hints, ship models, hats and keys, and answers
 * lookups over them by linear search in array order. Level lookups walk modes, then chapters, then
 * levels, so that nesting order decides a level's running number and its successor. The chosen
 * ship model and hat are stored by name in PlayerPrefs under "shipModelName" and "hatName". The
 * getters fall back to the first array entry, and the cycle methods step to the next unlocked
 * entry. Unlocking a hat raises OnHatUnlocked with the number of hats unlocked after the change.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameData : MonoBehaviour
{
	/// <summary>
	/// unlockedCount is the total of unlocked hats counted by UnlockHat after it has unlocked the
	/// named one.
	/// </summary>
	public delegate void OnHatUnlockedDelegate(string hatName, int unlockedCount);

	public GameModeData[] gameModes;
	public HintData[] hints;
	public ShipModel[] shipModels;
	public HatData[] hats;
	public KeyData[] keys;

	/// <summary>
	/// Invoked by UnlockHat, even when the name matched no hat.
	/// </summary>
	public OnHatUnlockedDelegate OnHatUnlocked;

	/// <summary>
	/// Recounted on every read by scanning shipModels; nothing is cached.
	/// </summary>
	public int NumUnlockedShips
	{ 
		get {
			int unlocked = 0;
			foreach(ShipModel shipmodel in shipModels){
				if(shipmodel.Unlocked){
					unlocked++;
				}
			}
			return unlocked;
		}
		
	}

	public int NumUnlockedHats
	{ 
		get {
			int unlocked = 0;
			foreach(HatData hat in hats){
				if(hat.Unlocked){
					unlocked++;
				}
			}
			return unlocked;
		}
		
	}

	/// <summary>
	/// Returns the first mode whose name matches exactly, or null when none does.
	/// </summary>
	public GameModeData GetGameMode(string gameModeName)
	{
		foreach (GameModeData gameMode in gameModes)
		{
			if (gameMode.gameModeName == gameModeName)
			{
				return gameMode;
			}
		}

		return null;
	}
	/// <summary>
	/// levelIndex is 1-based and runs across every chapter of a game mode, restarting at 1 for each
	/// mode. With chapters of 3 and 4 levels, the second level of the second chapter gives 5. On a
	/// miss it keeps the last count: one more than the level total of the final mode, or 0 when
	/// there are no modes.
	/// </summary>
	public LevelData GetLevel(string sceneName, out int levelIndex)
	{
		levelIndex = 0;
		foreach (GameModeData gameMode in gameModes)
		{
			levelIndex = 1;
			foreach (ChapterData chapter in gameMode.chapters)
			{
				foreach (LevelData level in chapter.levels)
				{
					if (level.sceneName == sceneName)
					{
						return level;
					}
					
					++levelIndex;
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// Matches Application.loadedLevelName and returns the first hit. On a miss both out values are
	/// null and the result is false.
	/// </summary>
	public bool GetCurrentLevel(out GameModeData currentGameModeData, out LevelData currentLevelData)
	{
		// Figure out which level is currently being played
		string currentScene = Application.loadedLevelName;
		foreach (GameModeData gameModeData in gameModes)
		{
			foreach (ChapterData chapterData in gameModeData.chapters)
			{
				foreach (LevelData levelData in chapterData.levels)
				{
					if (levelData.sceneName == currentScene)
					{
						// Return out of the function - this is the data!
						currentGameModeData = gameModeData;
						currentLevelData = levelData;
						return true;
					}
				}
			}
		}

		// No levels found that match the current scene
		currentGameModeData = null;
		currentLevelData = null;
		return false;
	}

	/// <summary>
	/// Looks for the successor only inside the chapter that holds the current scene. The last level
	/// of a chapter yields null rather than the first level of the next chapter.
	/// </summary>
	public LevelData GetNextLevel()
	{
		// Figure out which level is currently being played, and find the next one!
		string currentScene = Application.loadedLevelName;
		foreach (GameModeData gameModeData in gameModes)
		{
			foreach (ChapterData chapterData in gameModeData.chapters)
			{
				bool foundCurrentLevel = false;
				foreach (LevelData levelData in chapterData.levels)
				{
					if (foundCurrentLevel)
					{
						// Return the next level!
						return levelData;
					}
					
					if (levelData.sceneName == currentScene)
					{
						foundCurrentLevel = true; // Just return the next level!
					}
				}
				
				// Ends the search at the chapter containing the scene, so later chapters are never
				// scanned.
				if (foundCurrentLevel) return null; // This is the last level in the chapter...
			}
		}

		return null; // No levels found that match the current scene
	}
	
	/// <summary>
	/// Creates a PlayerPrefs int of 0 for each name that has no key yet. Existing values are left
	/// alone, so calling this again does not reset them.
	/// </summary>
	public void UnlockHints(string[] hintNames)
	{
		// Check hints to see if any are unlocked
		foreach (string hintName in hintNames)
		{
			if (!PlayerPrefs.HasKey(hintName))
			{
				PlayerPrefs.SetInt(hintName, 0);
			}
		}
	}
	
	/// <summary>
	/// When a non-empty name list is given, only hints named in it are eligible, whatever their
	/// Unlocked flag. Otherwise every unlocked hint is eligible. Among the eligible hints, only
	/// those with the lowest show count are kept for a random pick.
	/// </summary>
	public HintData GetNextHint(string[] inclusiveHintNames)
	{
		// Iterate on the set of always enabled hints to find the best one to show...
		bool inclusive = inclusiveHintNames != null && inclusiveHintNames.Length > 0;
		List<HintData> eligibleHints = new List<HintData>();
		
		int lowestShowCount = int.MaxValue;
		foreach (HintData hint in hints)
		{
			// So, is this an eligible hint to show?
			bool isEligible = false;
			if (inclusive)
			{
				foreach (string hintName in inclusiveHintNames)
				{
					// Force-enable the hint...
					if (hint.hintName == hintName)
					{
						isEligible = true;
						break;
					}
				}
			}
			else if (hint.Unlocked)
			{
				isEligible = true;
			}
			
			// So, is this an eligible hint?
			if (isEligible)
			{
				int showCount = hint.GetShowCount();
				if (showCount < lowestShowCount)
				{
					eligibleHints.Clear();
					eligibleHints.Add(hint);
					lowestShowCount = showCount;
				}
				else if (showCount == lowestShowCount && lowestShowCount > 0)
				{
					eligibleHints.Add(hint);
				}
			}
		}
		
		// Return our hint!
		if (eligibleHints.Count > 0)
		{
			// The int overload of Random.Range excludes its upper bound, so the index stays in
			// range.
			return eligibleHints[Random.Range(0, eligibleHints.Count)];
		}
		else
		{
			return null;
		}
	}
	
	// Set, unlock, and retrieve ship models...
	public void SetCurrentShipModel(string shipModelName)
	{
		// The name is checked against shipModels first, so an unknown name is logged and never
		// saved.
		bool shipModelFound = false;
		foreach (ShipModel shipModel in shipModels)
		{
			if (shipModel.shipModelName == shipModelName)
			{
				shipModelFound = true;
			}
		}
		
		if (!shipModelFound)
		{
			Debug.LogError("Could not set current shipModel: " + shipModelName + ", it doesn't exist!");
			return;
		}
	
		PlayerPrefs.SetString("shipModelName", shipModelName);
	}
	
	public void UnlockShipModel(string shipModelName)
	{
		foreach (ShipModel shipModel in shipModels)
		{
			if (shipModel.shipModelName == shipModelName)
			{
				shipModel.Unlocked = true;
				return;
			}
		}
		
		Debug.LogError("Could not unlock shipModel: " + shipModelName + ", it doesn't exist!");
		return;
	}
	
	public bool IsShipModelUnlocked(string shipModelName)
	{
		foreach (ShipModel shipModel in shipModels)
		{
			if (shipModel.shipModelName == shipModelName)
			{
				return shipModel.Unlocked;
			}
		}
		
		Debug.LogError("Could find shipModel: " + shipModelName);
		return false;
	}
	
	/// <summary>
	/// If the saved name is empty or matches no model, shipModels[0] is returned whether or not it
	/// is unlocked.
	/// </summary>
	public ShipModel GetCurrentShipModel()
	{
		string currentShipModelName = PlayerPrefs.GetString("shipModelName");
		if (!string.IsNullOrEmpty(currentShipModelName))
		{
			foreach (ShipModel shipModel in shipModels)
			{
				if (shipModel.shipModelName == currentShipModelName)
				{
					return shipModel;
				}
			}	
		}
		
		if (shipModels.Length > 0)
		{
			return shipModels[0];
		}
		return null;
	}
	
	/// <summary>
	/// Example: A unlocked, B locked, C unlocked. Current A gives C; current C finds nothing after
	/// it and falls back to A. With no unlocked model it returns null and leaves the saved name as
	/// it was.
	/// </summary>
	public ShipModel CycleShipModel()
	{
		if (shipModels.Length == 0)
		{
			return null;
		}
		
		string currentShipModelName = PlayerPrefs.GetString("shipModelName");
		bool useNextShipModel = false;
		ShipModel nextShipModel = null;
		
		if (!string.IsNullOrEmpty(currentShipModelName))
		{
			foreach (ShipModel shipModel in shipModels)
			{
				if (useNextShipModel && shipModel.Unlocked == true)
				{
					nextShipModel = shipModel;
					break;
				}
				
				if (shipModel.shipModelName == currentShipModelName)
				{
					useNextShipModel = true;
				}
			}	
		}
		
		// Give us the first one if we don't have it yet!
		if (nextShipModel == null)
		{
			foreach (ShipModel shipModel in shipModels)
			{
				if (shipModel.Unlocked == true)
				{
					nextShipModel = shipModel;
					break;
				}
			}
		}
		
		if (nextShipModel != null)
		{
			PlayerPrefs.SetString("shipModelName", nextShipModel.shipModelName);
		}
		return nextShipModel;
	}

	// Set, unlock, and retrieve hats!
	public void SetCurrentHat(string hatName)
	{
		bool hatFound = false;
		foreach (HatData hat in hats)
		{
			if (hat.hatName == hatName)
			{
				hatFound = true;
			}
		}
		
		if (!hatFound)
		{
			Debug.LogError("Could not set current hat: " + hatName + ", it doesn't exist!");
			return;
		}
	
		PlayerPrefs.SetString("hatName", hatName);
	}
	
	/// <summary>
	/// Only the first hat with a matching name is unlocked. The count includes every hat unlocked
	/// once that change is made.
	/// </summary>
	public void UnlockHat(string hatName)
	{
		bool hatFound = false;
		int numUnlockedHats = 0;
		foreach (HatData hat in hats)
		{
			if (!hatFound && hat.hatName == hatName)
			{
				hatFound = true;
				hat.Unlocked = true;
			}
			
			if (hat.Unlocked)
			{
				++numUnlockedHats;
			}
		}
		
		// Log an error if we couldn't find the hat!
		if (!hatFound)
		{
			Debug.LogError("Could not unlock hat: " + hatName + ", it doesn't exist!");
		}
		
		// Notify anyone listening that a hat has been unlocked
		if (OnHatUnlocked != null)
		{
			OnHatUnlocked(hatName, numUnlockedHats);
		}
	}
	
	public bool IsHatUnlocked(string hatName)
	{
		foreach (HatData hat in hats)
		{
			if (hat.hatName == hatName)
			{
				return hat.Unlocked;
			}
		}
		
		Debug.LogError("Could find hat: " + hatName);
		return false;
	}
	
	/// <summary>
	/// Same fallback as GetCurrentShipModel: hats[0] is returned regardless of its Unlocked flag.
	/// </summary>
	public HatData GetCurrentHat()
	{
		string currentHatName = PlayerPrefs.GetString("hatName");
		if (!string.IsNullOrEmpty(currentHatName))
		{
			foreach (HatData hat in hats)
			{
				if (hat.hatName == currentHatName)
				{
					return hat;
				}
			}
		}
		
		if (hats.Length > 0)
		{
			return hats[0];
		}
		return null;
	}
	
	/// <summary>
	/// Same stepping as CycleShipModel: the next unlocked hat after the saved one, or else the
	/// first unlocked hat.
	/// </summary>
	public HatData CycleHat()
	{
		if (hats.Length == 0)
		{
			return null;
		}
		
		string currentHatName = PlayerPrefs.GetString("hatName");
		bool useNextHat = false;
		HatData nextHat = null;
		
		if (!string.IsNullOrEmpty(currentHatName))
		{
			foreach (HatData hat in hats)
			{
				if (useNextHat == true && hat.Unlocked == true)
				{
					nextHat = hat;
					break;
				}
				
				if (hat.hatName == currentHatName)
				{
					useNextHat = true;
				}
			}	
		}
		
		// Give us the first one if we don't have it yet!
		if (nextHat == null)
		{
			foreach (HatData hat in hats)
			{
				if (hat.Unlocked == true)
				{
					nextHat = hat;
					break;
				}
			}
		}
		
		if (nextHat != null)
		{
			PlayerPrefs.SetString("hatName", nextHat.hatName);
		}
		return nextHat;
	}
}
