/*
 * A Unity component that describes a game mode as a set of chapters of levels and keeps its
 * unlocked flag in PlayerPrefs under gameModeName. The star totals and both completion checks walk
 * every level of every chapter. Each one uses LevelData.GetRating, which derives a rating from the
 * level's stored best time.
 */
using UnityEngine;

public class GameModeData : MonoBehaviour
{
    public string gameModeName;
    public string displayName;
    public ChapterData[] chapters;
    
    public string unlockKey;

    public bool devLocked;

    public bool Unlocked {
        get {
            // A mode with no unlockKey always counts as unlocked; otherwise any nonzero int stored
            // under gameModeName counts.
            return string.IsNullOrEmpty(unlockKey) || PlayerPrefs.GetInt(gameModeName) != 0;
        }
        set {
            PlayerPrefs.SetInt(gameModeName, value ? 1 : 0);
        }
    }

    public bool CanUnlock() {
        // Only the presence of the unlockKey entry matters here, not its value.
        return string.IsNullOrEmpty(unlockKey) || PlayerPrefs.HasKey(unlockKey);
    }

    public int CalculateStarCount() {
        int stars = 0;
        foreach (ChapterData chapter in chapters) {
            foreach (LevelData level in chapter.levels) {
                stars += level.GetRating();
            }
        }

        return stars;
    }

    public void CalculateStarCountRatio(out int currentStarCount, out int maxStarCount) {
        currentStarCount = 0;
        maxStarCount = 0;

        foreach (ChapterData chapter in chapters) {
            foreach (LevelData level in chapter.levels) {
                currentStarCount += level.GetRating();
                // Each level is worth at most 3 stars, so two chapters of five levels give a
                // maxStarCount of 30.
                maxStarCount += 3;
            }
        }
    }

    public bool TestIfCompletelyPlayed() {
        foreach (ChapterData chapter in chapters) {
            foreach (LevelData level in chapter.levels) {
                // A rating of 0 means no time has been recorded, so that level has not been
                // finished yet.
                if (level.GetRating() == 0) {
                    return false;
                }
            }
        }
        return true;
    }

    public bool TestIfComplete() {
        foreach (ChapterData chapter in chapters) {
            foreach (LevelData level in chapter.levels) {
                // Needs a gold rating on every level. With no levels at all, this loop and the one
                // above both return true.
                if (level.GetRating() < 3) {
                    return false;
                }
            }
        }
        return true;
    }
}
