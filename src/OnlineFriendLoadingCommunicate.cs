using UnityEngine;

public class OnlineFriendLoadingCommunicate : MonoBehaviour
{
    public static FOnFriendJoinRoom.PairedInformation pairedInformation;

    public static OnlineFriendLoadingCommunicate i;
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

        int winNumber = FOnUserPref.CountdownScore.getWin() + FOnUserPref.SurvivalScore.getWin();
        int loseNumber = FOnUserPref.CountdownScore.getLose() + FOnUserPref.SurvivalScore.getLose();

        // The match scenes share their views with the staked matches, which read the player and
        // the opponent from OnlineLoadingCommunicate. A friend match stakes no coins.
        OnlineLoadingCommunicate.playerInfo = new FOnFindCompetitor.FindCompetitorInformation()
        {
            coins = 0,
            matchType = OnlineLoadingCommunicate.mode,
            winrate = (winNumber + loseNumber) > 0 ? Mathf.RoundToInt((float)(100 * winNumber) / (winNumber + loseNumber)) : 0,
            winstreak = FOnUserPref.getMultiWin(),
            weaponid = WeaponPref.GetNextUseWeapon(),
            hatid = ShopArmorList.GetNextUseArmor()
        };

        System.Action<FOnFriendJoinRoom.PairedInformation> onJoined = (FOnFriendJoinRoom.PairedInformation info) =>
        {
            // The pairing time is taken on arrival, as OnlineCommunicateLoginController does for
            // a searched match; the match's start latency is measured from it.
            info.pairedRealTime = Time.realtimeSinceStartup;
            pairedInformation = info;
            OnlineLoadingCommunicate.pairedInformation = new FOnFindCompetitor.PairedInformation()
            {
                countryCode = info.FriendCountryCode,
                name = info.FriendName,
                weaponID = info.weaponID,
                hatID = info.hatID,
                pairedRealTime = info.pairedRealTime,
                lagTime = info.lagTime
            };

            if (OnlineLoadingCommunicate.mode == OnlineLoadingCommunicate.GameMode.countdown)
                OnlineSceneManager.loadFriendPlayCountdown();
            else
                OnlineSceneManager.loadFriendPlaySurvival();

            Destroy(gameObject);
        };

        System.Action onNotFoundFriend = () =>
        {
            OnlineSceneManager.loadFriendPlay();
        };

        FOnFriendJoinRoom.Join(new FOnFriendJoinRoom.JoinInformation(), onJoined, onNotFoundFriend, ref _cancelFind);
    }

    public void cancelFind()
    {
        // Runs once, even when the friend has already joined and the match scene is loading.
        if (_cancelFind != null)
        {
            _cancelFind();
            _cancelFind = null;
            Destroy(gameObject, 10);
        }
    }
}
