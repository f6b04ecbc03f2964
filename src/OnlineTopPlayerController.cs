/*
 * Shows the online leaderboard: it requests top-player data and displays any list returned at
 * once. When fresh data arrives by callback, it stores it, rebuilds the arranger and animates the
 * player's rank change.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using static FOnTopPlayer;

public class OnlineTopPlayerController : MonoBehaviour
{

    public Transform panel;
    public OnlineTopPlayerArranger arranger;

    Animator anim;

    void Awake()
    {
        anim = GetComponent<Animator>();
    }

    void Start()
    {
        panel.gameObject.SetActive(true);
        StartCoroutine(InitInfo());
    }

    IEnumerator CountTopPlayer()
    {
        yield return new WaitForSecondsRealtime(1f);
        StartCoroutine(CountTopPlayer());
    }


    IEnumerator InitInfo()
    {
        yield return new WaitForEndOfFrame();
        // The callback calls release once and replaces it with a no-op, so OnDestroy does not call
        // it again; OnDestroy covers the case where the callback never came.
        var list = FOnTopPlayer.requestTopPlayerInformation(this, (info) =>
        {
            release();
            release = () => { };
            StartCoroutine(updateContent(info));
        }, ref release);
        if (list != null && list.playersInformation != null)
        {
            arranger.setView(list);
            anim.SetBool("show", true);
        }
    }

    Action release = () => { };

    IEnumerator updateContent(FOnTopPlayer.PlayerList info)
    {
        yield return new WaitForEndOfFrame();
        // Empty lists are ignored and the shown view is kept.
        if (info.playersInformation.Length != 0)
        {
            FOnTopPlayer.setPlayerList(info);
            // Old index and rank are read before setView replaces playersInformation; the rank
            // lookup clamps the index into the old list.
            int oldPlayerPos = arranger.playersInformation != null ? arranger.playersInformation.playerIndex : -1;
            int oldRank = arranger.playersInformation == null ? -1 : arranger.playersInformation.playersInformation[Mathf.Clamp(arranger.playersInformation.playerIndex, 0, arranger.playersInformation.playersInformation.Length - 1)].rank;
            arranger.setView(info);
            anim.SetBool("show", true);
            // Animates only with more than one entry and both indices known, using the new rank
            // when the old one is unknown.
            if (info.playersInformation.Length > 1 && info.playerIndex >= 0 && oldPlayerPos >= 0)
            {
                arranger.AnimateArrange(info.playerIndex, oldRank >= 0 ? oldRank : info.playersInformation[info.playerIndex].rank, oldPlayerPos, 155f, 0);
            }
        }
    }

    public void RenameButton()
    {
        OnlineCommunicateLoginController.i.LogOut();
        OnlineSelectNameController.forceRename = true;
        OnlineSceneManager.loadSelectMode();
    }

    private void OnDestroy()
    {
        release();
    }
}
