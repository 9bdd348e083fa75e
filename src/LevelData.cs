/*
 * Serializable per-level settings whose progress lives in PlayerPrefs, with the best time under
 * levelName and the unlock flag under levelName plus "_unlocked". The rating is derived from the
 * stored time against goldTime and silverTime.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelData
{
    public string levelName;
    public string sceneName;
    public string[] hintNames;
    public bool allowRandomHints;
    public int starsToUnlock;

    public bool Unlocked {
        get {
            return starsToUnlock == 0 || PlayerPrefs.GetInt(levelName + "_unlocked") == 1;
        }
        set {
            // A level needing zero stars is always unlocked by the getter, so nothing is written
            // for it.
            if (starsToUnlock > 0) {
                PlayerPrefs.SetInt(levelName + "_unlocked", value ? 1 : 0);
            }
        }
    }

    public float goldTime = 30;
    public float silverTime = 60;

    public bool CanUnlock() {
        // Compares against a shared "starCount" entry, which reads as 0 when absent.
        return PlayerPrefs.GetInt("starCount") >= starsToUnlock;
    }

    public void SetTime(float time) {
        var oldTime = PlayerPrefs.GetFloat(levelName);
        // 0 is what GetFloat returns for a missing key, so the first time is always stored; after
        // that only a faster time replaces it.
        if (oldTime == 0) {
            PlayerPrefs.SetFloat(levelName, time);
        } else if (time < oldTime) {
            PlayerPrefs.SetFloat(levelName, time);
        }

        // Every finished time is posted, even when it is not a new best.
        SocialManager.Instance.PostTime(levelName, time);
    }

    public bool HasLeaderboard() {
        return SocialManager.Instance.HasLeaderboard(levelName);
    }

    public float GetTime() {
        return PlayerPrefs.GetFloat(levelName);
    }

    public string GetTimeString() {
        return StringFormatUtils.FormatTime(GetTime());
    }

    public int GetRating() {
        var time = PlayerPrefs.GetFloat(levelName);
        if (time > 0) {
            // With the defaults 30 and 60, a time of 30 gives 3 and 45 gives 2. A time of 60 gives
            // 1, because the silver check is strict.
            if (time <= goldTime) {
                return 3;
            }
            if (time < silverTime) {
                return 2;
            }
            return 1;
        }
        return 0;
    }
}
