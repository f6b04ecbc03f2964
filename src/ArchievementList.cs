/*
 * Adds to achievement counters kept in PlayerPrefs under "Achievement" plus the achievement name.
 * Each public method names one counter and passes its count to add.
 */
using UnityEngine;

/// <summary>
/// Progress counters of the online achievements, kept in PlayerPrefs.
/// </summary>
public class ArchievementList {
    public static readonly ArchievementList instance = new ArchievementList();

    public void addPlayMultiplayerModeAchievement (int count) { add("PlayMultiplayerMode", count); }
    public void addWinMultiplayerModeAchievement (int count) { add("WinMultiplayerMode", count); }
    public void addWinCountdownAchievement (int count) { add("WinCountdown", count); }
    public void addWinSurvivalAchievement (int count) { add("WinSurvival", count); }
    public void addOnlinePlayAllinAchievement (int count) { add("OnlinePlayAllin", count); }

    /// <summary>
    /// A missing key reads as 0, so the first call stores count. Two calls with 1 give 2, and a
    /// negative count lowers the total. Each call saves at once.
    /// </summary>
    void add (string achievement, int count) {
        string key = "Achievement" + achievement;
        PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + count);
        PlayerPrefs.Save();
    }
}
