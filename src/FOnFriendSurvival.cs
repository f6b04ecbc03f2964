/*
 * Connects a survival match's local events to the network controller, and the competitor's network
 * events back to the caller's handlers. StartGame first reports a start latency. It then appends
 * senders to the caller's player delegates and registers four receivers in the controller's lists,
 * each tagged with receiveObject. All receivers are removed together by one shared release action,
 * run on a finish result, a player exit or the caller's release delegate.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using socketplugin;

public static class FOnFriendSurvival {
    public class PlayerAddScoreInformation {
        public int score;
        public byte scoreID;
    }
    public class PlayerItemInformation {
        public byte itemID;
        public float health;
    }
    public class PlayerHealthInformation {
        public float currentHealth;
        public byte healthChangeType;
    }

    public class SurvivalStartInformation {
        public float latency;
    }
    public class SurvivalFinishInformation {
        public OnlineFriendCommunicateGameplayController.GameOverInformation gameOverType;
    }
    
    //开始游戏
    public static void StartGame(
        object receiveObject, 
        Action<SurvivalStartInformation> onStart,
        //玩家调用的事件
        ref Action<PlayerAddScoreInformation> playerTotalScore,
        ref Action<PlayerHealthInformation> playerHealth,
        ref Action<PlayerItemInformation> playerItem,
        //对手调用的事件
        Action<PlayerAddScoreInformation> competitorTotalScore,
        Action<PlayerHealthInformation> competitorHealth,
        Action<PlayerItemInformation> competitorItem,
        //游戏结束
        Action<SurvivalFinishInformation> onFinish,
        //游戏中断
        ref Action playerExit,
        Action competitorExit,
        //所有事件执行完成
        ref Action release) {

        // Seconds elapsed since pairing, clamped at 0 so a pairing time later than now cannot
        // yield a negative delay.
        float diff = Mathf.Max(Time.realtimeSinceStartup - OnlineFriendLoadingCommunicate.pairedInformation.pairedRealTime, 0);

        // Latency is lag plus elapsed time minus the standard scene-load delay, floored at 0. For
        // example, lagTime 0.2, diff 3.5 and a standard delay of 3 give 0.7, while a load faster
        // than the standard gives 0.
        onStart(new SurvivalStartInformation {
            latency = Mathf.Max((float) OnlineFriendLoadingCommunicate.pairedInformation.lagTime + diff - OnlineFriendLoadingCommunicate.loadSceneDelayStandardTime, 0)
        });

        // The ref parameters let the caller keep these delegates: += adds to whatever the caller
        // already assigned, and each later invocation by the caller sends the value through the
        // controller.
        playerTotalScore += (info) => {
            OnlineFriendCommunicateGameplayController.i.PutScore(info.score, info.scoreID);
        };

        playerHealth += (info) => {
            OnlineFriendCommunicateGameplayController.i.Behit(info.healthChangeType, info.currentHealth);
        }; 

        playerItem += (info) => {
            OnlineFriendCommunicateGameplayController.i.Usingitem(info.itemID, info.health);
        };
        
        // Each receiver carries receiveObject in obj alongside its action, and turns the
        // controller's raw arguments into the information objects the competitor handlers take.
        OCAction<int, byte> receiveScore = new OCAction<int, byte>{obj = receiveObject, action = (score, scoreID) => {
            competitorTotalScore(new PlayerAddScoreInformation {
                score = score, 
                scoreID = scoreID
            });
        }};
        OnlineFriendCommunicateGameplayController.i.onDoneGetScore.Add(receiveScore);
        
        // The health arrives as a double and is narrowed to float for PlayerHealthInformation.
        OCAction<double, byte> receiveEnemyBeHit = new OCAction<double, byte>{obj = receiveObject, action = (health, damageType) => {
            competitorHealth(new PlayerHealthInformation {
                currentHealth = (float) health,
                healthChangeType = damageType
            });
        }}; 
        OnlineFriendCommunicateGameplayController.i.onDoneBeHit.Add(receiveEnemyBeHit);

        OCAction<byte, double> receiveEnemeUseItem = new OCAction<byte, double>{obj = receiveObject, action = (itemID, health) => {
            competitorItem(new PlayerItemInformation {
                itemID = itemID,
                health = (float) health
            });
        }};
        OnlineFriendCommunicateGameplayController.i.onDoneUsingItemSupportEnemy.Add(receiveEnemeUseItem); 

        OCAction<OnlineFriendCommunicateGameplayController.GameOverInformation> receiveFinish = new OCAction<OnlineFriendCommunicateGameplayController.GameOverInformation>{obj = receiveObject, action = gameOverType => {
            onFinish(new SurvivalFinishInformation {
                gameOverType = gameOverType
            });
        }};
        OnlineFriendCommunicateGameplayController.i.onGameOver.Add(receiveFinish);

        // Removes the four receivers registered above, so no competitor handler fires once the
        // match has been released.
        Action releaseConnection = () => {
            OnlineFriendCommunicateGameplayController.i.onDoneGetScore.Remove(receiveScore);
            OnlineFriendCommunicateGameplayController.i.onDoneBeHit.Remove(receiveEnemyBeHit);
            OnlineFriendCommunicateGameplayController.i.onDoneUsingItemSupportEnemy.Remove(receiveEnemeUseItem);
            OnlineFriendCommunicateGameplayController.i.onGameOver.Remove(receiveFinish);
        };

        // Chains releaseConnection after onFinish in the finish receiver's action, so a finish
        // result unregisters the receivers after the caller has handled it. The controller loops
        // over a copy of its list, so removing entries during dispatch does not disturb the loop.
        receiveFinish.action += type => releaseConnection();
        playerExit += () => {
            releaseConnection();
        };
        // Also exposes the release through the caller's ref delegate, letting the caller
        // unregister without an exit or a finish.
        release += () => releaseConnection();
    }
}
