/*
 * Handles connection, login, matchmaking and ranking traffic with ShareNetWork.center. It follows
 * the gameplay controller's pattern: listener callbacks queue delegates, and Update runs them to
 * notify subscribers. It also owns the connection heartbeat. Every incoming message, whether here
 * or in the gameplay controller, queues an update of LastConnectedTime, and IsConnecting reports
 * whether one arrived within the last 20 real-time seconds. initialized becomes true only once
 * doneconnect's queued delegate runs.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using socketplugin;
using UnityEngine;

public class OnlineCommunicateLoginController : MonoBehaviour, connectListener, loginListenner, seachmatchListener,
    rewardedrankListener, rankingListener

{
    private static OnlineCommunicateLoginController _i = null;

    /// <summary>
    /// The lazy singleton registers only for ranking and rewarded-rank messages here. For the
    /// connect, login and search-match replies, the component passes itself as the listener in each
    /// call instead.
    /// </summary>
    public static OnlineCommunicateLoginController i
    {
        get
        {
            if (_i == null)
            {
                _i = new GameObject("OnlineCommunicateLoginController").AddComponent<OnlineCommunicateLoginController>();
                ShareNetWork.session.itsMessenger.setRankListener(_i);
                ShareNetWork.session.itsMessenger.setRewardedRankListener(_i);
                DontDestroyOnLoad(_i.gameObject);
            }

            return _i;
        }
    }

    public ConcurrentQueue<System.Action> ExecuteOnMainThread = new ConcurrentQueue<System.Action>();
    //on complete action
    public List<OCAction> onDoneLogin = new List<OCAction>();
    /// <summary>
    /// These are plain Actions rather than OCAction entries, so they run without any owner check.
    /// </summary>
    public List<System.Action<FOnFindCompetitor.PairedInformation>> onDoneSearchMatch = new List<System.Action<FOnFindCompetitor.PairedInformation>>();
    public List<OCAction> onDoneRanking = new List<OCAction>();
    public List<OCAction<byte>> onDoneRewarded = new List<OCAction<byte>>();

    private string _modeldevice;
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

    void RankCount()
    {
        Debug.Log("Rank Count:" + ShareNetWork.liranking.Count);
    }

    /// <summary>
    /// This flag stops InitializeConnect from calling the server again only after the connect reply
    /// has been processed. Repeated calls made before that reply all go through.
    /// </summary>
    [System.NonSerialized] public bool initialized;

    public void InitializeConnect()
    {
        if (initialized)
            return;

        ShareNetWork.center.callinitialize(this);
    }

    /// <summary>
    /// Set directly in donelogin rather than through the queue. LogOut uses it to skip the server
    /// call when not logged in.
    /// </summary>
    public bool inLogin;

    public void Login(FOnLogin.PlayerInformation info)
    {
        ShareNetWork.center.calllogin(this, modeldevice, info.name, info.weaponID, info.hatID,
            info.winRate, info.winStreak, info.countryCode);
    }

    public void LogOut()
    {
        if (!inLogin)
            return;
        ShareNetWork.center.calllogout(modeldevice);
        inLogin = false;
    }

    public void joinSearchMatch(byte matchType, long coins, int winrate, int winstreak, int weaponid, int hatid)
    {
        ShareNetWork.center.calljoinmatch(this, modeldevice, matchType, winrate, winstreak, coins, weaponid, hatid);
    }

    public void leaveseachmatch(byte id)
    {
        ShareNetWork.center.callleavematch(modeldevice, id);
    }

    public void updateUserName(string username)
    {
        ShareNetWork.center.changename(username, modeldevice);
    }

    // Update is called once per frame
    void Update()
    {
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
    /// Static, so it belongs to the class rather than the singleton instance. Because it starts at
    /// 0, IsConnecting returns true for the first 20 seconds after startup even before any message
    /// arrives.
    /// </summary>
    private static float LastConnectedTime = 0;

    public static bool IsConnecting()
    {
        // Uses unscaled real time, so pausing timeScale does not affect it. Example: if the last
        // message arrived at 100 s, this stays true until 120 s.
        return (Time.realtimeSinceStartup - LastConnectedTime) < 20;
    }

    public void doneconnect()
    {
        Reconnected();
        ExecuteOnMainThread.Enqueue(delegate
        {
            initialized = true;
        });
    }

    public void donelogin()
    {
        inLogin = true;
        Reconnected();
        ExecuteOnMainThread.Enqueue(delegate
        {
            foreach (OCAction action in onDoneLogin.ToArray())
            {
                action.Invoke();
            }
        });

    }
    /// <summary>
    /// The reply is turned into PairedInformation on the main thread. pairedRealTime records when
    /// that happened, and FOnCountdown later measures loading delay from it.
    /// </summary>
    public void doneseachmatch(string country, string name, int weaponid, int hatid, int winrate, int winstreak, double lagTime)
    {
        Reconnected();

        ExecuteOnMainThread.Enqueue(delegate
        {
            FOnFindCompetitor.PairedInformation info = new FOnFindCompetitor.PairedInformation
            {
                countryCode = country,
                name = name,
                weaponID = weaponid,
                hatID = hatid,
                winRate = winrate,
                winStreak = winstreak,
                pairedRealTime = Time.realtimeSinceStartup,
                lagTime = lagTime / 1000
            };

            foreach (System.Action<FOnFindCompetitor.PairedInformation> action in onDoneSearchMatch.ToArray())
            {
                action.Invoke(info);
            }
        });
    }

    public void doneranking()
    {
        Reconnected();
        ExecuteOnMainThread.Enqueue(delegate {
            foreach (OCAction action in onDoneRanking.ToArray())
            {
                action.Invoke();
            }
        });
    }

    public void donerewardedrank(byte id)
    {
        Reconnected();
        ExecuteOnMainThread.Enqueue(delegate {
            foreach (OCAction<byte> action in onDoneRewarded.ToArray())
            {
                action.Invoke(id);
            }
        });
    }

    private void _Reconnected()
    {
        // Queued rather than assigned directly, because Unity's Time API is meant to be read on
        // the main thread and this is reached from listener callbacks.
        ExecuteOnMainThread.Enqueue(delegate
        {
            LastConnectedTime = Time.realtimeSinceStartup;
        });
    }

    /// <summary>
    /// Static entry point used by both controllers. Heartbeats that arrive before the singleton
    /// exists are dropped.
    /// </summary>
    public static void Reconnected()
    {
        if (_i != null)
        {
            _i._Reconnected();
        }
    }
}
