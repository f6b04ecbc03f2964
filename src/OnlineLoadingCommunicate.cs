/*
 * Holds matchmaking state and the coin stake across scene loads. Start replaces any earlier
 * instance after cancelling its search, builds the player's search info and calls findCompetitor.
 * On pairing, the bet is capped to the coins owned and deducted, the scene for the mode is loaded
 * and this object is destroyed. Failure returns to mode selection. rewardCoin and refundCoin share
 * one flag, so only one payout happens per search.
 */
using UnityEngine;

public class OnlineLoadingCommunicate : MonoBehaviour
{
    public static byte mode;
    public static class GameMode { public const byte countdown = 1, survival = 2; }
    public static long betCoin;
    public static FOnFindCompetitor.PairedInformation pairedInformation;
    public static FOnFindCompetitor.FindCompetitorInformation playerInfo;

    public static OnlineLoadingCommunicate i;
    System.Action _cancelFind = () => { };

    public static float loadSceneDelayStandardTime = 0.2f;

    void Start()
    {
        if (i != null)
        {
            i.cancelFind();
            Destroy(i.gameObject);
        }

        i = this;
        DontDestroyOnLoad(gameObject);

        rewarded = false;

        // Win rate is a rounded percentage over both modes: 3 wins and 1 loss give 75, and no
        // games give 0.
        int winNumber = FOnUserPref.CountdownScore.getWin() + FOnUserPref.SurvivalScore.getWin();
        int loseNumber = FOnUserPref.CountdownScore.getLose() + FOnUserPref.SurvivalScore.getLose();

        playerInfo = new FOnFindCompetitor.FindCompetitorInformation()
        {
            coins = betCoin,
            matchType = mode,
            winrate = (winNumber + loseNumber) > 0 ? Mathf.RoundToInt((float)(100 * winNumber) / (winNumber + loseNumber)) : 0,
            winstreak = FOnUserPref.getMultiWin(),
            weaponid = WeaponPref.GetNextUseWeapon(),
            hatid = ShopArmorList.GetNextUseArmor()
        };

        System.Action release = () => { };

        System.Action<FOnFindCompetitor.PairedInformation> onSuccess = (FOnFindCompetitor.PairedInformation info) =>
        {
            release();
            pairedInformation = info;

            betCoin = UniversalFunc.Min(betCoin, GamePref.getCoin());
            GamePref.addCoin(-betCoin);

            if (mode == GameMode.countdown)
                OnlineSceneManager.loadCountdown();
            else
                OnlineSceneManager.loadSurvival();
            CoinController.UpdateUIAll(0, 0.6f);

            Destroy(gameObject);
        };

        System.Action onFailed = () =>
        {
            release();
            OnlineSceneManager.loadSelectMode();
        };

        // findCompetitor fills both delegates by reference, and release is appended so cancelling
        // also releases.
        FOnFindCompetitor.findCompetitor(playerInfo, onSuccess, onFailed, ref _cancelFind, ref release);
        _cancelFind += release;
    }

    static bool rewarded = false;

    public static void rewardCoin()
    {
        if (rewarded)
            return;
        rewarded = true;
        // Pays double the bet minus 5%, floored: a bet of 100 returns 190, while refundCoin
        // returns 95.
        GamePref.addCoin(taxedCoin(betCoin*2));
        CoinController.UpdateUIAll(0, 0.6f);
    }

    public static long taxedCoin(long betCoin)
    {
        return UniversalFunc.FloorToLong(betCoin * 0.95f);
    }

    public static void refundCoin()
    {
        if (rewarded)
            return;
        rewarded = true;
        GamePref.addCoin(taxedCoin(betCoin));
        CoinController.UpdateUIAll(0, 0.6f);
    }

    /// <summary>
    /// Runs once, since the delegate is cleared after the call; the object then stays for 10
    /// seconds before it is destroyed.
    /// </summary>
    public void cancelFind()
    {
        //cancel always return back to server. Even it cancel too late (match found, but new game has loaded)

        if (_cancelFind != null)
        {
            _cancelFind();
            _cancelFind = null;
            
            //10 seconds to return to server
            Destroy(gameObject, 10);
        }
    }
}
