/*
 * Links the countdown match scene to FOnFriendCountdown. Start resets the competitor score, builds
 * handlers that update the competitor side of the score view, and passes them with the player
 * delegates to FOnFriendCountdown.StartGame, which can extend the ref delegates. Gameplay then
 * calls the public player methods, which update the local view and forward each event through
 * those delegates. OnlineFriendCountdownInformation.i and
 * OnlineFriendCountdownSceneController.instance must exist before Start runs.
 */
using System;
using UnityEngine;

public class OnlineFriendCountdownCommunicate : MonoBehaviour {
    public static OnlineFriendCountdownCommunicate instance;

    private Action<FOnFriendCountdown.PlayerAddScoreInformation> _playerTotalScore;
    public  FOnFriendCountdown.CountdownStartInformation startInformation;
    public  Action<FOnFriendCountdown.PlayerHealthInformation> _playerHealth;
    public Action<FOnFriendCountdown.PlayerItemInformation> _playerEffect;
    /// <summary>
    /// Set by the first playerExit so the exit chain runs at most once.
    /// </summary>
    private bool exit = false;

    private Action _playerExit = () => { };

    void Start () {
        instance = this;
        OnlineFriendCountdownInformation.i.competitorScore = 0;
        // Starts as a no-op and is passed by ref to StartGame. onFinish and competitorExit capture
        // this variable rather than its current value, so they call whatever StartGame leaves in
        // it.
        Action release = () => { };
        
        Action<FOnFriendCountdown.CountdownStartInformation> _onStart = (info) => {
            startInformation = info;
            OnlineFriendCountdownSceneController.instance.scoreView.initContent();  
        };

        _playerTotalScore = (info) => {
        }; 
        Action<FOnFriendCountdown.PlayerAddScoreInformation> competitorTotalScore = info => {
            // Keeps the highest score seen, so a late or out-of-order update cannot lower it: a
            // stored 40 and an incoming 35 leave 40 shown.
            OnlineFriendCountdownInformation.i.competitorScore = Mathf.Max(OnlineFriendCountdownInformation.i.competitorScore, info.score);
            OnlineFriendCountdownSceneController.instance.scoreView.setCompetitorScore(OnlineFriendCountdownInformation.i.competitorScore);
            // Score ID 1 counts as a competitor headshot.
            if (info.scoreID == 1) {
                ++OnlineFriendCountdownInformation.i.competitorHeadshot;
            }
        };    
        _playerHealth = healthInfo => {
        };
        _playerEffect = (effectType) => {
        };

        Action<FOnFriendCountdown.CountdownFinishInformation> onFinish = (info) => {
            release();
            OnlineFriendCountdownSceneController.instance.gameOver(info);
        }; 
        _playerExit = () => {
        }; 
        Action competitorExit = () => {
            release();
            OnlineFriendCountdownSceneController.instance.backButton();  
        };

        Action<FOnFriendCountdown.PlayerHealthInformation> competitorHealth = health => {
            OnlineFriendCountdownSceneController.instance.scoreView.competitorHealth.setHealth(health.currentHealth);
            // Only health of exactly 0 plays the death effect; the bar is updated first in every
            // case.
            if (health.currentHealth == 0) OnlineFriendCountdownSceneController.instance.scoreView.competitorEffects.triggerDie();
        };
        Action<FOnFriendCountdown.PlayerItemInformation> competitorItem = effect => {
            // Item IDs 0 to 3 select the health, superdamage, shield and freeze effects; any other
            // ID only updates the health bar.
            OnlineFriendCountdownSceneController.instance.scoreView.competitorHealth.setHealth(effect.health);
            if (effect.itemID == 0) OnlineFriendCountdownSceneController.instance.scoreView.competitorEffects.triggerHealth();
            else if (effect.itemID == 1) OnlineFriendCountdownSceneController.instance.scoreView.competitorEffects.triggerSuperdamage();
            else if (effect.itemID == 2) OnlineFriendCountdownSceneController.instance.scoreView.competitorEffects.triggerShield();
            else if (effect.itemID == 3) OnlineFriendCountdownSceneController.instance.scoreView.competitorEffects.triggerFreeze();
        }; 
        
        FOnFriendCountdown.StartGame(this, _onStart, ref _playerTotalScore, ref _playerHealth, ref _playerEffect, competitorTotalScore, competitorHealth, competitorItem, onFinish, ref _playerExit, competitorExit, ref release);

        // Appended after StartGame, so a player exit runs the exit handlers first and then the
        // release as StartGame left it.
        _playerExit += release;
    }

    public void playerExit () {
        if (exit) return;
        exit = true;
        _playerExit();
    }

    public void playerTotalScore(int score, byte scoreID) {
        _playerTotalScore(new FOnFriendCountdown.PlayerAddScoreInformation {
            score = score,
            scoreID = scoreID
        });
    }

    public void playerHealth(float health, byte healthChangeType) {
        // The local bar is updated before the event is forwarded. The death effect plays
        // afterwards, and only for health of exactly 0.
        OnlineFriendCountdownSceneController.instance.scoreView.playerHealth.setHealth(health);

        _playerHealth(new FOnFriendCountdown.PlayerHealthInformation {
            currentHealth = health,
            healthChangeType = healthChangeType
        });

        if (health == 0) OnlineFriendCountdownSceneController.instance.scoreView.playerEffects.triggerDie();
    }

    public void playerItem (byte itemID, float health) {
        // Forwards first, then plays the local effect using the same ID mapping as competitorItem.
        _playerEffect(new FOnFriendCountdown.PlayerItemInformation {
            itemID = itemID,
            health = health 
        });

        if (itemID == 0) OnlineFriendCountdownSceneController.instance.scoreView.playerEffects.triggerHealth();
        else if (itemID == 1) OnlineFriendCountdownSceneController.instance.scoreView.playerEffects.triggerSuperdamage();
        else if (itemID == 2) OnlineFriendCountdownSceneController.instance.scoreView.playerEffects.triggerShield();
        else if (itemID == 3) OnlineFriendCountdownSceneController.instance.scoreView.playerEffects.triggerFreeze();
    }

    void OnDestroy () {
    }

}
