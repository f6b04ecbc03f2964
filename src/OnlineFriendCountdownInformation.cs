/*
 * Holds per-match counters for the countdown mode. Each construction replaces the static i, so the
 * newest instance is the one read and written elsewhere.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using socketplugin;

public class OnlineFriendCountdownInformation {
    public static OnlineFriendCountdownInformation i;
    public int playerScore;
    public int playerKill;
    public int playerHeadshot;
    public int competitorScore;
    public int competitorHeadshot;

    public OnlineFriendCountdownInformation () {
        i = this;
    }
}
