/*
 * Logs the player in when the scene starts, or goes straight to the signed-in menu if the login
 * controller is already logged in. On success it shows the mode selector, top players, record,
 * achievement and create-room controls. release holds a cleanup callback that FOnLogin.Login can
 * set through its ref parameter. It is run and reset on success, on the 20-second timeout and on
 * destroy, so each stored cleanup runs at most once.
 */
using UnityEngine;
using System;

public class OnlineLoginUIController : MonoBehaviour
{
    public OnlineSelectModeController selectModeView;
    public OnlinePlayerRecordController playerRecord;
    public OnlineTopPlayerController topPlayer;

    public Transform achievementButton;

    public Transform createRoomButton;

    public static FOnLogin.LoginSuccess successInfo;
    public static FOnLogin.PlayerInformation loginInformation;

    public Transform LostConnectionView;

    System.Action release = delegate { };

    void Start()
    {
        StartCoroutine(UniGOFunc.delayCoroutineRealtime(delegate
        {
            lostConnection();
        }, 20.0f));

        if (OnlineCommunicateLoginController.i.inLogin)
        {
            loginSuccess();
        }
        else
        {
            int total_win = FOnUserPref.CountdownScore.getWin() + FOnUserPref.SurvivalScore.getWin();
            int total_lose = FOnUserPref.CountdownScore.getLose() + FOnUserPref.SurvivalScore.getLose();

            // Win rate is a percentage of wins and losses combined: 3 wins and 1 loss give 75.
            // With no games the division is 0/0, which gives NaN and is replaced by 0.
            float winRatio = (float)(100 * total_win) / (total_win + total_lose);
            if (float.IsNaN(winRatio))
            {
                winRatio = 0;
            }

            FOnLogin.PlayerInformation info = new FOnLogin.PlayerInformation()
            {
                name = FOnUsername.getUsername(),
                countryCode = FOnUsername.countryID,
                weaponID = WeaponPref.GetNextUseWeapon(),
                hatID = ShopArmorList.GetNextUseArmor(),
                winRate = Mathf.RoundToInt(winRatio),
                winStreak = FOnUserPref.getMultiWin(),
            };

            Action<FOnLogin.LoginSuccess> onLoginSuccess = delegate (FOnLogin.LoginSuccess successInfo)
            {
                // Unity's overloaded == is true here once the component has been destroyed, so a
                // reply that arrives after the scene is gone is ignored.
                if (this == null)
                {
                    return;
                }

                release.Invoke();
                release = delegate { };

                OnlineLoginUIController.successInfo = successInfo;
                loginSuccess();
            };

            OnlineLoginUIController.loginInformation = info;
            FOnLogin.Login(this, info, onLoginSuccess, ref release);
        }
    }

    public void loginSuccess()
    {
        // Deactivating this object also stops its coroutines, including the 20-second timeout.
        gameObject.SetActive(false);
        selectModeView.show();

        topPlayer.gameObject.SetActive(true);
        playerRecord.gameObject.SetActive(true);
        achievementButton.gameObject.SetActive(true);

        createRoomButton.gameObject.SetActive(true);
    }

    void lostConnection()
    {
        StopAllCoroutines();

        gameObject.SetActive(false);
        LostConnectionView.gameObject.SetActive(true);


        release.Invoke();
        release = delegate { };
    }

    void OnDestroy()
    {
        release.Invoke();
        release = delegate { };
    }
}
