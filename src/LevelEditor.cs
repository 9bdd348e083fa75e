/*
 * Holds a list of named prefabs and a spawn-point prefab for editing a level. On start it freezes
 * game time and physics stepping.
 */
using UnityEngine;

[System.Serializable]
public class LevelEditorPrefab
{
	public string displayName;
	public GameObject prefab;
}
 
public class LevelEditor : MonoBehaviour
{
	public LevelEditorPrefab[] prefabs;
	public GameObject playerSpawnPointPrefab;
	
	void Start()
	{
		Time.timeScale = 0.0f;			// pause
		Time.fixedDeltaTime = 0.0f; 	// don't run physics
		
		string levelName = PlayerPrefs.GetString( "levelToEdit" );
	}
	
	void Update()
	{
	}
	
	void OnGUI()
	{
	}
}
