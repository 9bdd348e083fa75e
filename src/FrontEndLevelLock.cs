using UnityEngine;

/// <summary>
/// The lock shown over a level button until the level unlocks; FrontEndScreen_LevelSelection
/// places it under the button's content and destroys it on unlock. It has no members.
/// </summary>
public class FrontEndLevelLock : MonoBehaviour
{
}
