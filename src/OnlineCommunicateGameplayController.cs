/*
 * Carries in-match traffic between the socketplugin messenger and game code. Outgoing score, item,
 * hit and chat calls go to ShareNetWork.center, tagged with this device's identifier. Incoming
 * listener callbacks never touch the subscriber lists directly. Each one refreshes the login
 * controller's connection timestamp and queues a delegate, which Update later drains and which
 * then invokes every registered OCAction. Game code subscribes by adding entries to the public
 * lists and unsubscribes by removing them.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;
using socketplugin;


public class OnlineCommunicateGameplayController : MonoBehaviour, socketplugin.getscoreListener, usingitemsupportenemyListener, behitListener, gameoverListener, unavailabletableListener, socketplugin.chatListener
{
    private static OnlineCommunicateGameplayController _i;
    /// <summary>
    /// Created lazily on first access as a persistent GameObject that registers itself for all six
    /// listener roles on the shared messenger. ShareNetWork.session must already exist by then,
    /// because its messenger is dereferenced here.
    /// </summary>
    public static OnlineCommunicateGameplayController i
    {
        get
        {
            if (_i == null)
            {
                _i = new GameObject("OnlineCommunicateGameplayController").AddComponent<OnlineCommunicateGameplayController>();
                ShareNetWork.session.itsMessenger.setScoreListener(_i);
                ShareNetWork.session.itsMessenger.setUsingitemEnemyListener(_i);
                ShareNetWork.session.itsMessenger.setbehitListener(_i);
                ShareNetWork.session.itsMessenger.setGameoverListener(_i);
                ShareNetWork.session.itsMessenger.setChatListener(_i);
                ShareNetWork.session.itsMessenger.setUnvaliableListener(_i);
                // Keeps the component alive across scene loads, so the single set of listener
                // registrations stays pointed at a live object.
                DontDestroyOnLoad(_i.gameObject);
            }

            return _i;
        }
    }

    /// <summary>
    /// Subscriber lists. Each entry fires only while its obj is non-null and stays in the list
    /// until someone removes it.
    /// </summary>
    public List<OCAction<int, byte>> onDoneGetScore = new List<OCAction<int, byte>>();
    public List<OCAction<byte, double>> onDoneUsingItemSupportEnemy = new List<OCAction<byte, double>>();
    public List<OCAction<double, byte>> onDoneBeHit = new List<OCAction<double, byte>>();
    public List<OCAction<GameOverInformation>> onGameOver = new List<OCAction<GameOverInformation>>();
    public List<OCAction<string>> onDoneChat = new List<OCAction<string>>();

    /// <summary>
    /// Hand-off from listener callbacks to Update. The concurrent queue lets enqueueing and
    /// draining happen on different threads.
    /// </summary>
    public ConcurrentQueue<System.Action> ExecuteOnMainThread = new ConcurrentQueue<System.Action>();

    private string _modeldevice;
    /// <summary>
    /// Cached on first read and sent with every outgoing call. donewinlose also compares the
    /// server's winner ID against it.
    /// </summary>
    private string modeldevice
    {
        get
        {
            if (_modeldevice == null)
            {
                _modeldevice = SystemInfo.deviceUniqueIdentifier;
            }

            return _modeldevice;
        }
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    public void PutScore(int score, byte idscore)
    {
        ShareNetWork.center.callputscore(modeldevice, score, idscore);
    }

    public void Usingitem(byte item, double health)
    {
        ShareNetWork.center.callusingitem(modeldevice, item, health);
    }

    public void Behit(byte idDamage, double health)
    {
        ShareNetWork.center.callbehit(modeldevice, idDamage, health);
    }

    public void Chat(string text)
    {
        ShareNetWork.center.callchat(modeldevice, text);
    }

    // Update is called once per frame
    void Update()
    {
        // Keeps looping while anything is queued, so items added during the drain also run in the
        // same frame. If TryDequeue fails, action stays null and is skipped.
        while (ExecuteOnMainThread.Count > 0)
        {
            ExecuteOnMainThread.TryDequeue(out System.Action action);
            if (action != null)
            {
                action?.Invoke();
            }
        }
    }

    /// <summary>
    /// Scores are expressed from this device's point of view, not in server order.
    /// </summary>
    public class GameOverInformation
    {
        public GameOverType Type;
        public int PlayerScore, CompetitorScore;
    }

    public enum GameOverType
    {
        win,
        lose,
        draw,
        unavailabe
    }

    public void donegetscore(int score, byte idscore)
    {
        // Any server message counts as a sign of a live connection and refreshes the timestamp
        // that IsConnecting checks. This does nothing until the login controller exists.
        OnlineCommunicateLoginController.Reconnected();

        ExecuteOnMainThread.Enqueue(delegate
        {
            // ToArray takes a snapshot, so a subscriber can remove itself during dispatch without
            // disturbing the loop.
            foreach (OCAction<int, byte> action in onDoneGetScore.ToArray())
            {
                action.Invoke(score, idscore);
            }
        });
    }

    public void doneusingitemsupportenemy(byte item, double health)
    {
        OnlineCommunicateLoginController.Reconnected();

        ExecuteOnMainThread.Enqueue(delegate
        {
            foreach (OCAction<byte, double> action in onDoneUsingItemSupportEnemy.ToArray())
            {
                action.Invoke(item, health);
            }
        });


    }

    public void donebehit(double health, byte iddamage)
    {
        OnlineCommunicateLoginController.Reconnected();

        ExecuteOnMainThread.Enqueue(delegate
        {
            foreach (OCAction<double, byte> action in onDoneBeHit.ToArray())
            {
                action.Invoke(health, iddamage);
            }
        });
    }

    public void donewinlose(string deviceID, int player1, int player2)
    {
        OnlineCommunicateLoginController.Reconnected();

        ExecuteOnMainThread.Enqueue(delegate
        {
            // The winner is given the higher score regardless of argument order. Example: deviceID
            // matches and the scores are 3 and 7, so the result is win with PlayerScore 7 and
            // CompetitorScore 3. On a mismatch the result is lose with PlayerScore 3 and
            // CompetitorScore 7.
            bool playerWon = modeldevice.Equals(deviceID);
            int lowPlayerScore = Mathf.Min(player1, player2);
            int highPlayerScore = Mathf.Max(player1, player2);
            foreach (OCAction<GameOverInformation> action in onGameOver.ToArray())
            {
                action.Invoke(new GameOverInformation()
                {
                    Type = playerWon ? GameOverType.win : GameOverType.lose,
                    PlayerScore =  playerWon ? highPlayerScore : lowPlayerScore,
                    CompetitorScore = playerWon ? lowPlayerScore : highPlayerScore
                });
            }
        });
    }

    public void donedraw(int player1, int player2)
    {
        OnlineCommunicateLoginController.Reconnected();

        ExecuteOnMainThread.Enqueue(delegate
        {
            // Unlike donewinlose, the scores are passed through in argument order with no min/max
            // step.
            foreach (OCAction<GameOverInformation> action in onGameOver.ToArray())
            {
                action.Invoke(new GameOverInformation()
                {
                    Type = GameOverType.draw,
                    PlayerScore = player1,
                    CompetitorScore = player2
                });
            }
        });
    }

    /// <summary>
    /// A match that cannot continue is reported through the same onGameOver list, as unavailabe
    /// with both scores at zero.
    /// </summary>
    public void doneunavailable()
    {
        OnlineCommunicateLoginController.Reconnected();

        ExecuteOnMainThread.Enqueue(delegate
        {
            foreach (OCAction<GameOverInformation> action in onGameOver.ToArray())
            {
                action.Invoke(new GameOverInformation()
                {
                    Type = GameOverType.unavailabe,
                    PlayerScore = 0,
                    CompetitorScore = 0
                });
            }
        });
    }

    public void donechat(string str)
    {
        OnlineCommunicateLoginController.Reconnected();
        
        ExecuteOnMainThread.Enqueue(delegate
        {
            foreach (OCAction<string> action in onDoneChat.ToArray())
            {
                action.Invoke(str);
            }
        });
    }
}
