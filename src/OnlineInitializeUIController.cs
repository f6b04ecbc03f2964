/*
 * Holds the online menu until setup is done. It waits until a country code is known and the
 * IP/port link is up, then starts or reuses the login controller's connection, hides itself, and
 * opens either the name picker or the login view. A 20-second real-time timer runs alongside; if
 * it fires first, the lost-connection view is shown instead. Both exits call StopAllCoroutines, so
 * only one of them can take effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OnlineInitializeUIController : MonoBehaviour
{
    public OnlineSelectNameController selectNameView;
    public OnlineLoginUIController loginView;
    public OnlineSelectPlayModeSceneController controller;
    public Transform LostConnectionView;

    /// <summary>
    /// The reconnect buttons set this flag. It forces a new InitializeConnect even after an earlier
    /// success and is cleared once that connect completes.
    /// </summary>
    public static bool ForceInitialize = false;

    void Start()
    {
        StartCoroutine(UniGOFunc.delayCoroutineRealtime(delegate
        {
            lostConnection();
        }, 20.0f));

        StartCoroutine(waitForCountry(delegate
        {
            if (ForceInitialize)
            {
                OnlineCommunicateLoginController.i.initialized = false;
            }
            
            if (OnlineCommunicateLoginController.i.initialized)
            {
                toLogin();
            }
            else
            {
                OnlineCommunicateLoginController.i.InitializeConnect();

                StartCoroutine(waitForInitialize(delegate
                {
                    ForceInitialize = false;
                    toLogin();
                }));
            }
        }));
    }

    IEnumerator waitForCountry(System.Action action)
    {
        // Both conditions must hold: a non-empty country id and a connected IP/port link. The
        // check runs every 0.1 real-time seconds.
        while (FOnUsername.countryID.Length == 0 || !FOnStatus.IPPortConnected)
        {
            yield return new WaitForSecondsRealtime(0.1f);
        }

        action.Invoke();
    }

    IEnumerator waitForInitialize(System.Action onFinish)
    {
        while (!OnlineCommunicateLoginController.i.initialized)
        {
            // Polls in real time, like the 20 s timeout, so it keeps running while time scale is 0.
            yield return new WaitForSecondsRealtime(0.1f);
        }

        onFinish.Invoke();
    }

    void lostConnection()
    {
        StopAllCoroutines();

        gameObject.SetActive(false);
        LostConnectionView.gameObject.SetActive(true);
    }

    void toLogin()
    {
        StopAllCoroutines();
        gameObject.SetActive(false);
        // A blank or whitespace-only name, or a pending forced rename, opens the name popup before
        // login.
        if (FOnUsername.getUsername().Trim().Length == 0 || OnlineSelectNameController.forceRename)
        {
            // The rename flag is copied before the popup opens. The callback then uses that value
            // to decide whether the new name also goes to the server.
            bool ForceRename = OnlineSelectNameController.forceRename;
            selectNameView.startPopup(delegate (string name)
            {
                FOnUsername.setUsername(name);

                if (ForceRename)
                {
                    OnlineCommunicateLoginController.i.updateUserName(name);
                }

                loginView.gameObject.SetActive(true);
            });
        }
        else
        {
            loginView.gameObject.SetActive(true);
        }
    }
}
