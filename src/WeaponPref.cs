using UnityEngine;

/// <summary>
/// The weapon the player uses, kept in PlayerPrefs (0, the starting bow, until the shop picks
/// another). Each weapon's stickman is built from its resource name.
/// </summary>
public static class WeaponPref {
    public const string weaponKey = "Weapon";

    public class Weapon {
        public int id;
        public string resourceName;
    }

    public static int GetNextUseWeapon () {
        return PlayerPrefs.GetInt(weaponKey, 0);
    }

    public static Weapon getCurrentActiveWeapon () {
        int id = GetNextUseWeapon();
        return new Weapon {
            id = id,
            resourceName = "Stickman Archer " + id
        };
    }
}
