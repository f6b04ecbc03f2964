using UnityEngine;

/// <summary>
/// The player's coins, best score and hand setting, kept in PlayerPrefs. Coins are stored as a
/// string because PlayerPrefs holds no long; a new player starts with startCoin.
/// </summary>
public static class GamePref {
    const string coinKey = "Coin";
    const string scoreKey = "BestScore";
    const string leftHandKey = "LeftHand";
    const long startCoin = 10000;

    public static long getCoin () {
        return long.Parse(PlayerPrefs.GetString(coinKey, startCoin.ToString()));
    }

    /// <summary>
    /// A negative amount takes coins.
    /// </summary>
    public static void addCoin (long amount) {
        PlayerPrefs.SetString(coinKey, (getCoin() + amount).ToString());
        PlayerPrefs.Save();
    }

    public static int getScore () {
        return PlayerPrefs.GetInt(scoreKey, 0);
    }

    public static bool isLeftHand () {
        return PlayerPrefs.GetInt(leftHandKey, 0) == 1;
    }
}
