/*
 * Bridges the socket messenger and gameplay code for friend matches. Outgoing calls send score,
 * item, hit and chat updates tagged with this device's identifier. Each incoming messenger
 * callback marks the connection as reconnected and queues a dispatch, which Update runs on the
 * main thread to invoke every handler in the matching public list. Handlers subscribe by adding
 * OCAction entries to these lists and remove them themselves. Win/lose results become local and
 * competitor scores by comparing the reported device identifier with this device's.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using socketplugin;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OnlineFriendCommunicateGameplayController : MonoBehaviour, getscoreListener, usingitemsupportenemyListener, behitListener, gameoverListener, unavailabletableListener, chatListener {
    /// <summary>
    /// Lazily creates the single instance on a new GameObject, registers it as all six messenger
    /// listeners, and keeps it across scene loads, so ShareNetWork.session must exist by the first
    /// access. Unity's == also reports a destroyed component as null, which would make a new
    /// instance be created and registered.
    /// </summary>
    public static OnlineFriendCommunicateGameplayController i {
        get {
            if (_i == null) {
                _i = new GameObject("OnlineFriendCommunicateGameplayController").AddComponent<OnlineFriendCommunicateGameplayController>();
                ShareNetWork.session.itsMessenger.setScoreListener(_i);
                ShareNetWork.session.itsMessenger.setUsingitemEnemyListener(_i);
                ShareNetWork.session.itsMessenger.setbehitListener(_i);
                ShareNetWork.session.itsMessenger.setGameoverListener(_i);
                ShareNetWork.session.itsMessenger.setChatListener(_i);
                ShareNetWork.session.itsMessenger.setUnvaliableListener(_i);
                DontDestroyOnLoad(_i.gameObject);
            }
            return _i;
        }
    }
    private static OnlineFriendCommunicateGameplayController _i;

    public enum GameOverType {
        win,
        lose,
        draw,
        unavailabe
    }
    public class GameOverInformation {
        public GameOverType Type;
        public int PlayerScore, CompetitorScore;
    }

    public List<OCAction<int, byte>> onDoneGetScore = new List<OCAction<int, byte>>();
    public List<OCAction<byte, double>> onDoneUsingItemSupportEnemy = new List<OCAction<byte, double>>();
    public List<OCAction<double, byte>> onDoneBeHit = new List<OCAction<double, byte>>();
    public List<OCAction<GameOverInformation>> onGameOver = new List<OCAction<GameOverInformation>>();
    public List<OCAction<string>> onDoneChat = new List<OCAction<string>>();

    private string _modeldevice;
    /// <summary>
    /// Caches the device identifier on first read; it is sent with each outgoing call and compared
    /// with the winner's identifier in donewinlose.
    /// </summary>
    private string modeldevice {
        get {
            if (_modeldevice == null) {
                _modeldevice = SystemInfo.deviceUniqueIdentifier;
            }
            return _modeldevice;
        }
    }

    /// <summary>
    /// Thread-safe queue filled by the messenger callbacks; Update is its only consumer.
    /// </summary>
    public ConcurrentQueue<Action> ExecuteOnMainThread = new ConcurrentQueue<Action>();

    void Start () {
    }
    public void PutScore (int score, byte idscore) {
        ShareNetWork.center.callputscore(modeldevice, score, idscore);
    }
    public void Usingitem (byte item, double health) {
        ShareNetWork.center.callusingitem(modeldevice, item, health);
    }
    public void Behit (byte idDamage, double health) {
        ShareNetWork.center.callbehit(modeldevice, idDamage, health);
    }

    public void Chat (string text) {
        ShareNetWork.center.callchat(modeldevice, text);
    }

    void Update () {
        // Drains the queue each frame, including actions enqueued while draining. A failed
        // TryDequeue leaves method null, which is skipped.
        while (ExecuteOnMainThread.Count > 0) {
            ExecuteOnMainThread.TryDequeue(out Action method);
            if (method != null)
                method();
        }
    }

    public void donegetscore (int score, byte idscore) {
        OnlineCommunicateLoginController.Reconnected();
        ExecuteOnMainThread.Enqueue(() => {
            // Loops over a copy of the list so a handler can remove its own entry, as
            // FOnFriendSurvival's finish release does, without breaking the loop.
            foreach (OCAction<int, byte> action in onDoneGetScore.ToArray()) {
                action.Invoke(score, idscore);
            }
        });
    }
    public void doneusingitemsupportenemy (byte item, double health) {
        OnlineCommunicateLoginController.Reconnected();
        ExecuteOnMainThread.Enqueue(() => {
            foreach (OCAction<byte, double> action in onDoneUsingItemSupportEnemy.ToArray()) {
                action.Invoke(item, health);
            }
        });
    }
    public void donebehit (double health, byte iddamage) {
        OnlineCommunicateLoginController.Reconnected();
        ExecuteOnMainThread.Enqueue(() => {
            foreach (OCAction<double, byte> action in onDoneBeHit.ToArray()) {
                action.Invoke(health, iddamage);
            }
        });
    }

    public void donewinlose (string deviceID, int player1, int player2) {
        OnlineCommunicateLoginController.Reconnected();
        ExecuteOnMainThread.Enqueue(() => {
            // The reported identifier is the winner's, and the winner is given the larger of the
            // two scores. For example, scores 12 and 30 with this device winning give PlayerScore
            // 30 and CompetitorScore 12; with this device losing the two are swapped.
            bool playerWon = modeldevice.Equals(deviceID);
            int min = Mathf.Min(player1, player2), max = Mathf.Max(player1, player2);
            foreach (OCAction<GameOverInformation> action in onGameOver.ToArray()) {
                action.Invoke(new GameOverInformation {
                    Type = playerWon ? GameOverType.win : GameOverType.lose,
                    PlayerScore = playerWon ? max : min,
                    CompetitorScore = playerWon ? min : max
                });
            }
        });
    }
    public void donedraw (int player1, int player2) {
        OnlineCommunicateLoginController.Reconnected();
        ExecuteOnMainThread.Enqueue(() => {
            // For a draw the scores pass through in the order received, with player1 as
            // PlayerScore.
            foreach (OCAction<GameOverInformation> action in onGameOver.ToArray()) {
                action.Invoke(new GameOverInformation {
                    Type = GameOverType.draw,
                    PlayerScore = player1,
                    CompetitorScore = player2
                });
            }
        });
    }
    public void doneunavailable () {
        OnlineCommunicateLoginController.Reconnected();
        // An unavailable table ends the game for each onGameOver handler, with both scores at 0.
        ExecuteOnMainThread.Enqueue(() => {
            foreach (OCAction<GameOverInformation> action in onGameOver.ToArray()) {
                action.Invoke(new GameOverInformation {
                    Type = GameOverType.unavailabe,
                    PlayerScore = 0,
                    CompetitorScore = 0
                });
            }
        });
    }
    public void donechat (string str) {
        OnlineCommunicateLoginController.Reconnected();
        ExecuteOnMainThread.Enqueue(() => {
            foreach (OCAction<string> action in onDoneChat.ToArray()) {
                action.Invoke(str);
            }
        });
    }
}
