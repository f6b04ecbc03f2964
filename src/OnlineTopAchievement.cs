using UnityEngine;

/// <summary>
/// The reward for one rank of yesterday's top players, loaded as "OnlineTopAchievement" plus the
/// rank (1 to 5).
/// </summary>
public class OnlineTopAchievement : ScriptableObject {
    public int bonusCoin;

    public int getBonusCoin () {
        return bonusCoin;
    }
}
