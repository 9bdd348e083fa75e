/*
 * Adds one to the count for each hat unlock reported through the game manager's data, listening
 * only while the achievement is active.
 */
using UnityEngine;

public class Achievement_Hats : Achievement_Count {

    /// <summary>
    /// The hat name and unlocked total are ignored; every unlock event adds exactly one.
    /// </summary>
    void OnHatUnlocked(string hatName, int unlockedCount) {
        Increment();
    }

    protected override void OnActivate() {
        base.OnActivate();
        if (GameManager.Instance) {
            GameManager.Instance.data.OnHatUnlocked += OnHatUnlocked;
        }
    }

    protected override void OnDeactivate() {
        base.OnDeactivate();
        if (GameManager.Instance) {
            GameManager.Instance.data.OnHatUnlocked -= OnHatUnlocked;
        }
    }

}
