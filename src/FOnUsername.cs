using UnityEngine;

/// <summary>
/// The player's name, kept in PlayerPrefs, and the country code the start fills from the
/// machine's region (empty until then).
/// </summary>
public static class FOnUsername {
    const string usernameKey = "OnlineUsername";

    public static string countryID = string.Empty;

    public static string getUsername () {
        return PlayerPrefs.GetString(usernameKey, string.Empty);
    }

    public static void setUsername (string username) {
        PlayerPrefs.SetString(usernameKey, username);
        PlayerPrefs.Save();
    }
}
