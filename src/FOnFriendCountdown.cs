/*
 * Connects a friend-match countdown game to the online gameplay controller. StartGame reports the
 * start delay and countdown length through onStart, and fills the caller's ref delegates so that
 * local scores are sent to the controller. It also registers wrappers on the controller's score
 * and game-over lists, so opponent scores and the game result reach the caller's callbacks. Both
 * registrations are removed when the game finishes, when the player exits or when release is
 * called.
 */
using System;
using System.Collections.Generic;
using socketplugin;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class FOnFriendCountdown {
    public class PlayerAddScoreInformation {
        public int score;
        public byte scoreID;
    }

    public class PlayerItemInformation {
        public byte itemID;
        public float health;
    }

    public class PlayerHealthInformation{
        public float currentHealth;
        public byte healthChangeType;
    }

    public class CountdownStartInformation {
        public float latency;
        public float duration;
    }

    public class CountdownFinishInformation {
        public OnlineFriendCommunicateGameplayController.GameOverInformation gameOverType;
    }

    public static void StartGame(
        object receiveObject,
        Action<CountdownStartInformation> onStart, 
        //玩家调用的事件
        ref Action<PlayerAddScoreInformation> playerTotalScore,
        ref Action<PlayerHealthInformation> playerHealth,
        ref Action<PlayerItemInformation> playerItem,
        //对手调用的事件
        Action<PlayerAddScoreInformation> competitorTotalScore,
        Action<PlayerHealthInformation> competitorHealth,
        Action<PlayerItemInformation> competitorItem,
        //游戏结束
        Action<CountdownFinishInformation> onFinish,
        //玩家退出
        ref Action playerExit,
        //对手退出
        Action competitorExit,
        //游戏触发下的所有事件结束，无论对手和玩家是否获胜
        ref Action release) {

        // Time since pairing, clamped so it is never negative.
        float pairedLatency = Mathf.Max(Time.realtimeSinceStartup - OnlineFriendLoadingCommunicate.pairedInformation.pairedRealTime, 0);

        // Latency is lagTime plus the time since pairing, minus the standard load delay, floored
        // at zero; e.g. 0.3 + 2.0 - 1.5 gives 0.8, while a sum below the standard delay gives 0.
        onStart(new CountdownStartInformation {
            latency = 
                Mathf.Max((float) OnlineFriendLoadingCommunicate.pairedInformation.lagTime + pairedLatency - OnlineFriendLoadingCommunicate.loadSceneDelayStandardTime, 0),
            duration = FOnCoreStat.CoreStats.getDurationCountdown()
        });

        playerTotalScore = (info) => {
            //score
            OnlineFriendCommunicateGameplayController.i.PutScore(info.score, info.scoreID);
        };
        // Health and item changes are given empty handlers, so invoking them does nothing.
        playerHealth = (info) => {
        };
        playerItem = (info) => {
        };

        // Wraps the controller's (score, scoreID) pair into PlayerAddScoreInformation for the
        // opponent callback.
        OCAction<int, byte> receiveScore = new OCAction<int, byte>{action = (score, scoreID) => {
            competitorTotalScore(new PlayerAddScoreInformation {
                score = score,
                scoreID = scoreID
            });
        }, obj = receiveObject};
        OnlineFriendCommunicateGameplayController.i.onDoneGetScore.Add(receiveScore);

        OCAction<OnlineFriendCommunicateGameplayController.GameOverInformation> receiveFinish = new OCAction<OnlineFriendCommunicateGameplayController.GameOverInformation>{action = (gameOverType) => {
            onFinish(new CountdownFinishInformation {
                gameOverType = gameOverType
            });
        }, obj = receiveObject};
        OnlineFriendCommunicateGameplayController.i.onGameOver.Add(receiveFinish);

        // Shared by the finish path, playerExit and release, so whichever ends the game first
        // detaches both listeners.
        Action releaseConnection = () => {
            OnlineFriendCommunicateGameplayController.i.onGameOver.Remove(receiveFinish);
            OnlineFriendCommunicateGameplayController.i.onDoneGetScore.Remove(receiveScore);
        };
        // Appended after onFinish in the same delegate, so the finish callback runs before the
        // listeners are detached.
        receiveFinish.action += type => releaseConnection();
        playerExit = () => {
            releaseConnection();
        };
        release = () => {
            releaseConnection();
        };
    }
}
