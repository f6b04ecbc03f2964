/*
 * Connects a survival match's local game events to the network controller. StartGame reports the
 * start latency and appends senders to the caller's player delegates, so local score, health and
 * item changes go out through OnlineCommunicateGameplayController.i. It also registers listeners
 * that wrap competitor messages in the info classes for the competitor callbacks. One
 * releaseConnection closure removes all four listeners and is triggered by game over, player exit
 * or the caller's release delegate.
 */
using System;
using UnityEngine;

public static class FOnSurvival {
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
		public OnlineCommunicateGameplayController.GameOverInformation gameOverType;
	}

	/// <summary>
	/// The ref delegates are the caller's own fields; handlers are appended with += so existing
	/// subscribers stay, and later invoking those fields sends data or tears down listeners.
	/// </summary>
	public static void StartGame (
		object receiveObject,
		Action<SurvivalStartInformation> onStart,
		ref Action<PlayerAddScoreInformation> playerTotalScore,
		ref Action<PlayerHealthInformation> playerHealth,
		ref Action<PlayerItemInformation> playerItem,
		Action<PlayerAddScoreInformation> competitorTotalScore,
		Action<PlayerHealthInformation> competitorHealth,
		Action<PlayerItemInformation> competitorItem,
		Action<SurvivalFinishInformation> onFinish,
		ref Action playerExit,
		Action competitorExit,
		ref Action release
	) {
		// Seconds since pairing, clamped at 0; the latency adds lagTime and subtracts the standard
		// delay, clamped at 0 too, e.g. lagTime 0.2, realTime 1.5, standard 1.0 gives 0.7, but
		// standard 3.0 gives 0.
		float realTime = Mathf.Max(Time.realtimeSinceStartup - OnlineLoadingCommunicate.pairedInformation.pairedRealTime, 0);

		// Sync with the other side
		onStart(new SurvivalStartInformation{	latency = Mathf.Max((float)OnlineLoadingCommunicate.pairedInformation.lagTime + realTime -	OnlineLoadingCommunicate.loadSceneDelayStandardTime, 0)});

		// Send data to each other
		playerTotalScore += (info)	=> { OnlineCommunicateGameplayController.i.PutScore(info.score, info.scoreID); };
		// Behit takes the change type first and the health second, the reverse of the field order
		// in PlayerHealthInformation.
		playerHealth += (info)		=> { OnlineCommunicateGameplayController.i.Behit(info.healthChangeType, info.currentHealth); };
		playerItem += (info)		=> { OnlineCommunicateGameplayController.i.Usingitem(info.itemID, info.health); };


		// Receive competitor information
		OCAction<int, byte>							receiveScore				= new OCAction<int, byte>{							obj = receiveObject, action = (score, scoreID)							=>	{ competitorTotalScore.Invoke(new PlayerAddScoreInformation{score = score, scoreID = scoreID});	}};			
		// Each listener is kept in a local so the same instance can be passed to Remove in
		// releaseConnection; receiveObject is stored as its obj.
		OnlineCommunicateGameplayController.i.onDoneGetScore.Add(receiveScore);

		// Health arrives as a double and is narrowed to float for PlayerHealthInformation.
		OCAction<double, byte>						receiveEnemyBeHit			= new OCAction<double, byte>{						obj = receiveObject, action = (health, damageType)						=>	{ competitorHealth.Invoke(new PlayerHealthInformation{currentHealth = (float)health, healthChangeType = damageType});	}};
		OnlineCommunicateGameplayController.i.onDoneBeHit.Add(receiveEnemyBeHit);

		OCAction<byte, double>						receiveEnemeUseItem			= new OCAction<byte, double>{						obj = receiveObject, action = (itemID, health)							=>	{ competitorItem.Invoke(new PlayerItemInformation{itemID = itemID, health = (float)health});		}};
		OnlineCommunicateGameplayController.i.onDoneUsingItemSupportEnemy.Add(receiveEnemeUseItem);


		// Game Over
		OCAction<OnlineCommunicateGameplayController.GameOverInformation>	 receiveFinish = new OCAction<OnlineCommunicateGameplayController.GameOverInformation>{	obj = receiveObject, action = (gameOverType)	=> { onFinish.Invoke(new SurvivalFinishInformation{gameOverType = gameOverType}); }};
		OnlineCommunicateGameplayController.i.onGameOver.Add(receiveFinish);

		// When leaving the game
		Action											releaseConnection				=	() => {
			// Removes exactly the four listeners registered above, so later network messages no
			// longer reach this match's callbacks.
			OnlineCommunicateGameplayController.i.onDoneGetScore.Remove(receiveScore);
			OnlineCommunicateGameplayController.i.onDoneBeHit.Remove(receiveEnemyBeHit);
			OnlineCommunicateGameplayController.i.onDoneUsingItemSupportEnemy.Remove(receiveEnemeUseItem);
			OnlineCommunicateGameplayController.i.onGameOver.Remove(receiveFinish);
		};

		// Appended after registration, so onFinish runs first and the listeners are released
		// afterwards within the same game-over call.
		receiveFinish.action                     += (gameOverType)				=> releaseConnection?.Invoke();
		playerExit                               += ()							=> releaseConnection?.Invoke();
		// Any of these three triggers may run releaseConnection, so it can be called more than
		// once.
		release                                  += ()							=> releaseConnection?.Invoke();
	}
}
