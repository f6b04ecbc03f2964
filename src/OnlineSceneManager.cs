/*
 * Scene-loading helpers for the online flows; each one loads a single scene by name. The
 * select-mode, loading, countdown and survival loads call SceneManager.freeMemory first. The
 * friend-play loads skip that call.
 */
using UnityEngine;

public static class OnlineSceneManager
{
    public static void loadSelectMode()
    {
        SceneManager.freeMemory();
        // UnityEngine's SceneManager is written out in full because the short name SceneManager
        // refers to the game's own class.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Select Play Mode");
    }

    public static void loadLoading()
    {
        SceneManager.freeMemory();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Loading");
    }

    public static void loadCountdown()
    {
        SceneManager.freeMemory();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Countdown");
    }

    public static void loadSurvival()
    {
        SceneManager.freeMemory();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Survival");
    }

    public static void loadFriendPlay()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("Living Room");
    }

    public static void loadJoinFriend()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("Friend Loading");
    }

    public static void loadFriendPlayCountdown()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("Friend Countdown");
    }

    public static void loadFriendPlaySurvival()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("Friend Survival");
    }
}
