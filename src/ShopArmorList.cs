using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The hat the player wears and the end of a weapon trial, kept in PlayerPrefs. A trial puts a
/// weapon in use until trialEndKey's time (UTC ticks); trialOwnedKey keeps the weapon owned before.
/// </summary>
public static class ShopArmorList {
    const string armorKey = "Armor";
    const string trialEndKey = "WeaponTrialEnd";
    const string trialOwnedKey = "WeaponTrialOwned";

    public static int GetNextUseArmor () {
        return PlayerPrefs.GetInt(armorKey, 0);
    }

    /// <summary>
    /// Once a trial's time is over, the owned weapon is back in use and the trial is gone.
    /// </summary>
    public static void UpdateWeaponTrial () {
        if (!PlayerPrefs.HasKey(trialEndKey)) return;
        if (DateTime.UtcNow.Ticks < long.Parse(PlayerPrefs.GetString(trialEndKey), CultureInfo.InvariantCulture)) return;

        PlayerPrefs.SetInt(WeaponPref.weaponKey, PlayerPrefs.GetInt(trialOwnedKey, 0));
        PlayerPrefs.DeleteKey(trialEndKey);
        PlayerPrefs.DeleteKey(trialOwnedKey);
        PlayerPrefs.Save();
    }
}
