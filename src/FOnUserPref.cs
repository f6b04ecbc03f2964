/*
 * Reads and writes the player's online statistics as PlayerPrefs entries, each saved as soon as it
 * is set. Top-level keys hold the overall win streak and its best. CountdownScore and
 * SurvivalScore build their keys by adding the same stat names to their own prefix, so the two
 * modes never share an entry. Survival also keeps a best time as a float. A getter returns 0 while
 * its key has never been written.
 */
using UnityEngine;

/// <summary>
/// The player's online statistics, kept in PlayerPrefs: the overall win streak and one set of
/// counters for each match mode.
/// </summary>
public static class FOnUserPref {
    /// <summary>
    /// "OnlineMultiWin" is a separate entry from each mode's "OnlineCountdownMultiWin" or
    /// "OnlineSurvivalMultiWin".
    /// </summary>
    public static int getMultiWin () { return PlayerPrefs.GetInt("OnlineMultiWin", 0); }
    public static void setMultiWin (int value) { set("OnlineMultiWin", value); }
    public static int getBestMultiWin () { return PlayerPrefs.GetInt("OnlineBestMultiWin", 0); }
    /// <summary>
    /// The value is stored as given; nothing here checks it against the current best.
    /// </summary>
    public static void setBestMultiWin (int value) { set("OnlineBestMultiWin", value); }

    /// <summary>
    /// The nested score classes call this private setter too, so every integer write here is saved
    /// immediately.
    /// </summary>
    static void set (string key, int value) {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    public static class CountdownScore {
        /// <summary>
        /// Keys are the prefix plus the stat, so getWin reads "OnlineCountdownWin".
        /// </summary>
        const string prefix = "OnlineCountdown";

        public static int getWin () { return PlayerPrefs.GetInt(prefix + "Win", 0); }
        public static void setWin (int value) { set(prefix + "Win", value); }
        public static int getDraw () { return PlayerPrefs.GetInt(prefix + "Draw", 0); }
        public static void setDraw (int value) { set(prefix + "Draw", value); }
        public static int getLose () { return PlayerPrefs.GetInt(prefix + "Lose", 0); }
        public static void setLose (int value) { set(prefix + "Lose", value); }
        public static int getKills () { return PlayerPrefs.GetInt(prefix + "Kills", 0); }
        public static void setKills (int value) { set(prefix + "Kills", value); }
        public static int getHeadshots () { return PlayerPrefs.GetInt(prefix + "Headshots", 0); }
        public static void setHeadshots (int value) { set(prefix + "Headshots", value); }
        public static int getMultiWin () { return PlayerPrefs.GetInt(prefix + "MultiWin", 0); }
        public static void setMultiWin (int value) { set(prefix + "MultiWin", value); }
        public static int getBestMultiWin () { return PlayerPrefs.GetInt(prefix + "BestMultiWin", 0); }
        public static void setBestMultiWin (int value) { set(prefix + "BestMultiWin", value); }
        /// <summary>
        /// A countdown match keeps a best score, while survival keeps a best time instead.
        /// </summary>
        public static int getBestScore () { return PlayerPrefs.GetInt(prefix + "BestScore", 0); }
        public static void setBestScore (int value) { set(prefix + "BestScore", value); }
    }

    public static class SurvivalScore {
        /// <summary>
        /// The same stat names under this prefix give keys such as "OnlineSurvivalKills".
        /// </summary>
        const string prefix = "OnlineSurvival";

        public static int getWin () { return PlayerPrefs.GetInt(prefix + "Win", 0); }
        public static void setWin (int value) { set(prefix + "Win", value); }
        public static int getDraw () { return PlayerPrefs.GetInt(prefix + "Draw", 0); }
        public static void setDraw (int value) { set(prefix + "Draw", value); }
        public static int getLose () { return PlayerPrefs.GetInt(prefix + "Lose", 0); }
        public static void setLose (int value) { set(prefix + "Lose", value); }
        public static int getKills () { return PlayerPrefs.GetInt(prefix + "Kills", 0); }
        public static void setKills (int value) { set(prefix + "Kills", value); }
        public static int getHeadshots () { return PlayerPrefs.GetInt(prefix + "Headshots", 0); }
        public static void setHeadshots (int value) { set(prefix + "Headshots", value); }
        public static int getMultiWin () { return PlayerPrefs.GetInt(prefix + "MultiWin", 0); }
        public static void setMultiWin (int value) { set(prefix + "MultiWin", value); }
        public static int getBestMultiWin () { return PlayerPrefs.GetInt(prefix + "BestMultiWin", 0); }
        public static void setBestMultiWin (int value) { set(prefix + "BestMultiWin", value); }

        public static float getBestTime () { return PlayerPrefs.GetFloat(prefix + "BestTime", 0); }
        /// <summary>
        /// This is a float entry written with SetFloat, so it bypasses the int setter and saves on
        /// its own.
        /// </summary>
        public static void setBestTime (float value) {
            PlayerPrefs.SetFloat(prefix + "BestTime", value);
            PlayerPrefs.Save();
        }
    }
}
