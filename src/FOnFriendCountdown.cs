using System.Collections.Generic;
using UnityEngine;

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
    }

    public class CountdownFinishInformation {
        public OnlineFriendCommunicateGameplayController.GameOverInformation gameOverType;
    }

    public static void StartGame (object receiveObject, 
            System.Action<CountdownStartInformation> onStart, ref System.Action<PlayerAddScoreInformation> playerTotalScore, 
            ref System.Action<PlayerHealthInformation> playerHealth, 
            ref System.Action<PlayerItemInformation> playerItem,
            
            System.Action<PlayerAddScoreInformation> competitorTotalScore, 
            System.Action<PlayerHealthInformation> competitorHealth, 
            System.Action<PlayerItemInformation> competitorItem, 
            
            System.Action<CountdownFinishInformation> onFinish, 

            ref System.Action playerExit, 
            System.Action competitorExit,
            ref System.Action release) {

        float pairedLatency = Mathf.Max(Time.realtimeSinceStartup - OnlineFriendLoadingCommunicate.pairedInformation.pairedRealTime, 0);

        onStart(new CountdownStartInformation(){
                latency = 
                    Mathf.Max((float) OnlineFriendLoadingCommunicate.pairedInformation.lagTime + pairedLatency - OnlineFriendLoadingCommunicate.loadSceneDelayStandardTime, 0)
            });

        playerTotalScore += (PlayerAddScoreInformation info)=>{
            OnlineFriendCommunicateGameplayController.i.PutScore(info.score, info.scoreID);
        };

        playerHealth += (PlayerHealthInformation info)=>{
            OnlineFriendCommunicateGameplayController.i.Behit(info.healthChangeType, info.currentHealth);
        };

        playerItem += (PlayerItemInformation info)=>{
            OnlineFriendCommunicateGameplayController.i.Usingitem(info.itemID, info.health);
        };

        var receiveScore = new OCAction<int, byte>{
            obj = receiveObject,
            action = (int score, byte scoreID)=>{
                competitorTotalScore(new PlayerAddScoreInformation(){score=score, scoreID=scoreID});
            }
        };
        OnlineFriendCommunicateGameplayController.i.onDoneGetScore.Add(receiveScore);

        var receiveEnemyBeHit = new OCAction<double, byte>{
            obj = receiveObject,
            action = (double health, byte damageType)=>{
                competitorHealth(new PlayerHealthInformation(){currentHealth = (float) health, healthChangeType = damageType});
            }
        };
        OnlineFriendCommunicateGameplayController.i.onDoneBeHit.Add(receiveEnemyBeHit);

        var receiveEnemeUseItem = new OCAction<byte, double>{
            obj = receiveObject,
            action = (byte itemID, double health)=>{
                competitorItem(new PlayerItemInformation(){itemID=itemID, health=(float) health});
            }
        };
        OnlineFriendCommunicateGameplayController.i.onDoneUsingItemSupportEnemy.Add(receiveEnemeUseItem);

        var receiveFinish = new OCAction<OnlineFriendCommunicateGameplayController.GameOverInformation>{
            obj = receiveObject,
            action = (OnlineFriendCommunicateGameplayController.GameOverInformation gameOverType)=>{
                onFinish(new CountdownFinishInformation(){gameOverType = gameOverType});
            }
        };
        OnlineFriendCommunicateGameplayController.i.onGameOver.Add(receiveFinish);



        System.Action releaseConnection = () => {
            OnlineFriendCommunicateGameplayController.i.onDoneGetScore.Remove(receiveScore);
            OnlineFriendCommunicateGameplayController.i.onDoneBeHit.Remove(receiveEnemyBeHit);
            OnlineFriendCommunicateGameplayController.i.onDoneUsingItemSupportEnemy.Remove(receiveEnemeUseItem);
            OnlineFriendCommunicateGameplayController.i.onGameOver.Remove(receiveFinish);
        };

        receiveFinish.action += (OnlineFriendCommunicateGameplayController.GameOverInformation gameOverType)=>{
            releaseConnection();
        };

        playerExit += ()=>{
            releaseConnection();
        };

        release += ()=>{
            releaseConnection();
        };
    }
}
