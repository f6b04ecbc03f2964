/*
 * Session-level entry points that connect game code to the two network controllers. Each one wraps
 * the caller's callbacks in subscribers, adds those to a controller list, and hands back, through
 * ref parameters, delegates for sending and for releasing. Releasing removes the subscribers
 * again. Because the controllers are persistent singletons, a subscriber keeps receiving events
 * until it is released.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using socketplugin;

public static class FOnChat
{
    public class ChatStartInformation
    {
        
    }
    
    public class ChatMessage
    {
        public string message;
    }

    /// <summary>
    /// Messages are received only while ReceiveObject is non-null. pushMessage and release
    /// overwrite whatever the caller's variables held, and release must be called to detach the
    /// subscriber from onDoneChat.
    /// </summary>
    public static void StartRoom(
        object ReceiveObject,
        ChatStartInformation startInfo, 
        Action<ChatMessage> receiveMessage, 
        ref Action<ChatMessage> pushMessage, 
        ref Action release)
    {
        OCAction<string> onReceiveMessage = new OCAction<string>()
        {
            obj = ReceiveObject,
            action = new Action<string>(delegate(string str)
            {
                receiveMessage.Invoke(new ChatMessage()
                {
                    message = str
                });
            })
        };

        pushMessage = delegate(ChatMessage message) { OnlineCommunicateGameplayController.i.Chat(message.message); };
        
        release = delegate
        {
              OnlineCommunicateGameplayController.i.onDoneChat.Remove(onReceiveMessage);

        };
        
        OnlineCommunicateGameplayController.i.onDoneChat.Add(onReceiveMessage);
        
    }
}

public static class FOnCountdown
{
    public class PlayerAddScoreInformation
    {
        public int score;
        public byte scoreID;
    }

    public class PlayerItemInformation
    {
        public byte itemID;
        public float health;
    }

    public class PlayerHealthInformation
    {
        public float currentHealth;
        public byte healthChangeType;
    }

    public class CountdownStartInformation
    {
        public float latency;
    }

    public class CountdownFinishInformation
    {
        public OnlineCommunicateGameplayController.GameOverInformation gameOverType;
    }

    /// <summary>
    /// Sends the start latency, then wires three outgoing streams and four incoming streams to the
    /// gameplay controller. It also returns teardown delegates through playerExit and release.
    /// </summary>
    public static void StartGame(
        object receiveObject,
        Action<CountdownStartInformation> onStart, //start action  
        ref Action<PlayerAddScoreInformation> playerTotalScore,//push score
        ref Action<PlayerHealthInformation> playerHealth,//push health
        ref Action<PlayerItemInformation> playerItem,//push item
        Action<PlayerAddScoreInformation> competitorTotalScore,//receive score
        Action<PlayerHealthInformation> competitorHealth,//receive health
        Action<PlayerItemInformation> competitorItem,//receive item
        Action<CountdownFinishInformation> onFinish,
        ref Action playerExit,
        Action competitorExit,
        ref Action release
        )
    {
        // The real seconds that have passed since the pairing reply was processed, clamped at
        // zero.
        float latency = Mathf.Max(Time.realtimeSinceStartup - OnlineLoadingCommunicate.pairedInformation.pairedRealTime, 0);
        onStart.Invoke(new CountdownStartInformation
        {
            latency  = Mathf.Max((float)OnlineLoadingCommunicate.pairedInformation.lagTime + latency - OnlineLoadingCommunicate.loadSceneDelayStandardTime, 0)
        });

        // Uses += so the caller's existing handlers are kept and the network send runs after them.
        playerTotalScore += delegate(PlayerAddScoreInformation info)
        {
            OnlineCommunicateGameplayController.i.PutScore(info.score, info.scoreID);
        };
        playerHealth += delegate(PlayerHealthInformation info)
        {
            // The healthChangeType byte goes out as the damage ID argument of Behit.
            OnlineCommunicateGameplayController.i.Behit(info.healthChangeType, info.currentHealth);
        };
        playerItem += delegate(PlayerItemInformation info)
        {
            OnlineCommunicateGameplayController.i.Usingitem(info.itemID, info.health);
        };
            
        // Competitor events arrive in the controller's raw parameter form and are rebuilt into the
        // Information types. Health arrives as a double and is narrowed to float.
        OCAction<int, byte> receiveScore = new OCAction<int, byte>()
        {
            obj = receiveObject,
            action = new Action<int, byte>(delegate(int score, byte scoreID)
            {
                competitorTotalScore.Invoke(new PlayerAddScoreInformation()
                {
                    score = score,
                    scoreID = scoreID
                    
                });
            })

        };
        OnlineCommunicateGameplayController.i.onDoneGetScore.Add(receiveScore);
        
        OCAction<double, byte> receiveEnemyBeHit = new OCAction<double, byte>()
        {
            obj = receiveObject,
            action = new Action<double, byte>(delegate(double health, byte damageType)
            {
                competitorHealth.Invoke(new PlayerHealthInformation()
                {
                    currentHealth = (float)health,
                    healthChangeType = damageType
                });
            })

        };
        OnlineCommunicateGameplayController.i.onDoneBeHit.Add(receiveEnemyBeHit);
        OCAction<byte, double> receiveEnemeUseItem = new OCAction<byte, double>()
        {
            obj = receiveObject,
            action = new Action<byte, double>(delegate(byte itemID, double health)
            {
                competitorItem.Invoke(new PlayerItemInformation()
                {
                    itemID = itemID,
                    health = (float)health
                });
            })
        };
        OnlineCommunicateGameplayController.i.onDoneUsingItemSupportEnemy.Add(receiveEnemeUseItem);

        OCAction<OnlineCommunicateGameplayController.GameOverInformation> receiveFinish = new OCAction<OnlineCommunicateGameplayController.GameOverInformation>()
        {
            obj = receiveObject,
            action = new Action<OnlineCommunicateGameplayController.GameOverInformation>(
                delegate(OnlineCommunicateGameplayController.GameOverInformation gameOverType)
                {
                    onFinish.Invoke(new CountdownFinishInformation()
                    {
                        gameOverType = gameOverType
                    });
                })
        };
        OnlineCommunicateGameplayController.i.onGameOver.Add(receiveFinish);

        // Shared teardown. List.Remove on an entry that is already gone just returns false, so
        // running this from finish, exit and release in any combination has no further effect.
        Action releaseConnection = (
            delegate
            {
                OnlineCommunicateGameplayController.i.onDoneGetScore.Remove(receiveScore);
                OnlineCommunicateGameplayController.i.onDoneBeHit.Remove(receiveEnemyBeHit);
                OnlineCommunicateGameplayController.i.onDoneUsingItemSupportEnemy.Remove(receiveEnemeUseItem);
                OnlineCommunicateGameplayController.i.onGameOver.Remove(receiveFinish);
            });
        
        // Appended after onFinish, so all four subscribers detach right after the first game-over
        // is delivered. The controller's ToArray snapshot keeps this removal from disturbing the
        // dispatch loop in progress.
        receiveFinish.action += delegate
        {
            releaseConnection();
        };

        // playerExit and release are extended with += here, whereas FOnChat overwrites its ref
        // parameters.
        playerExit += () =>
        {
            releaseConnection();
        };
        
        release += () =>
        {
            releaseConnection();
        };
    }
}

public static class FOnFindCompetitor
{
    public class FindCompetitorInformation
    {
        public byte matchType;
        public long coins;
        public int winrate;
        public int winstreak;
        public int weaponid;
        public int hatid;

    }

    public class PairedInformation
    {
        public string countryCode;
        public string name;
        public int weaponID;
        public int hatID;
        public int winRate;
        public int winStreak;
        public float pairedRealTime;
        public double lagTime;
    }

    /// <summary>
    /// success is a plain Action, so pairing results reach onPaired without any owner check.
    /// cancelFind only tells the server to leave the queue for this matchType; release is what
    /// removes the subscriber.
    /// </summary>
    public static void findCompetitor(
        FindCompetitorInformation info, 
        Action<PairedInformation> onPaired, 
        Action onNotFoundCompetitor, 
        ref Action cancelFind,
        ref Action release)
    {
        Action<PairedInformation> success = delegate(PairedInformation pairedInfo)
        {
            onPaired.Invoke(pairedInfo);
        };
        cancelFind = delegate
        {
            OnlineCommunicateLoginController.i.leaveseachmatch(info.matchType);
        };
        
        release = delegate
        {
            OnlineCommunicateLoginController.i.onDoneSearchMatch.Remove(success);
        };
            
        OnlineCommunicateLoginController.i.onDoneSearchMatch.Add(success);
        OnlineCommunicateLoginController.i.joinSearchMatch(
            info.matchType, info.coins, info.winrate, info.winstreak, info.weaponid, info.hatid);
    }
}

public static class FOnLogin
{
    public class LoginSuccess
    {
    }

    public class PlayerInformation
    {
        public string countryCode;
        public string name;
        public int weaponID;
        public int hatID;
        public int winRate;
        public int winStreak;
    }

    /// <summary>
    /// While registered, success fires on every later donelogin, not just the reply to this
    /// request, until release is called.
    /// </summary>
    public static void Login(
        object receiveObject,
        PlayerInformation info, 
        Action<LoginSuccess> onLoginSuccess, 
        ref Action release)
    {
        OCAction success = new OCAction()
        {
            obj = receiveObject,
            action = new Action(delegate {
            onLoginSuccess.Invoke(new LoginSuccess());
        })};
        OnlineCommunicateLoginController.i.onDoneLogin.Add(success);
        
        OnlineCommunicateLoginController.i.Login(info);

        release = delegate
        {
            OnlineCommunicateLoginController.i.onDoneLogin.Remove(success);
        };

    }
}
