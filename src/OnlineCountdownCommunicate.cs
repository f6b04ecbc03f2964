/*
 * Links the online countdown match to the network session. Start builds the opponent handlers for
 * score, health, items, game over and exit, and passes them to StartGame. StartGame receives the
 * player-side send delegates by ref and can replace them. The public methods then forward local
 * events through those delegates and update the local score view. Game over pays out or refunds
 * the bet, records achievements and hands the result to the scene controller.
 */
using System;
using UnityEngine;

public class OnlineCountdownCommunicate : MonoBehaviour
{
    /// <summary>
    /// Set in Start to the latest instance.
    /// </summary>
    public static OnlineCountdownCommunicate instance;
    /// <summary>
    /// Assigned a no-op in Start so playerTotalScore can be called even if StartGame does not
    /// replace it.
    /// </summary>
    private System.Action<FOnCountdown.PlayerAddScoreInformation> _playerTotalScore;

    public FOnCountdown.CountdownStartInformation startInformation;

    public Action<FOnCountdown.PlayerHealthInformation> _playerHealth;
    public Action<FOnCountdown.PlayerItemInformation> _playerEffect;
    System.Action _playerExit = () => { };
    /// <summary>
    /// Set on the first playerExit call, so the exit path runs only once.
    /// </summary>
    bool exit;
    void Start()
    {
        instance = this;

        // Resets the opponent score for the new match. OnlineCountdownInformation.i must already
        // exist at this point.
        OnlineCountdownInformation.i.competitorScore = 0;
        // Starts as a no-op that StartGame can replace by ref. The lambdas below capture this
        // variable, so they call whatever it holds when they run.
        Action release = () => { };

        Action<FOnCountdown.CountdownStartInformation> _start = (info) =>
        {
            startInformation = info;
            OnlineCountdownSceneController.instance.scoreView.initContent();
        };
        _playerTotalScore = (info) => { };

        Action<FOnCountdown.PlayerAddScoreInformation> _competitorTotalScore = (info) =>
        {
            // Max keeps the shown opponent score from going down. For example, an update of 120
            // followed by a late 90 still shows 120.
            OnlineCountdownInformation.i.competitorScore = Mathf.Max(OnlineCountdownInformation.i.competitorScore, info.score);
            OnlineCountdownSceneController.instance.scoreView.setCompetitorScore(OnlineCountdownInformation.i.competitorScore);

            // A scoreID of 1 is counted as a headshot for the opponent.
            if (info.scoreID == 1) OnlineCountdownInformation.i.competitorHeadshot++;
        };

        _playerHealth = (healthInfo) => { };
        _playerEffect = (effectType) => { };

        Action<FOnCountdown.CountdownFinishInformation> _gameOver = (info) =>
        {
            // A win pays the reward and a draw refunds the bet; any other result pays nothing.
            if (info.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.win)
            {
                OnlineLoadingCommunicate.rewardCoin();
            }
            else if (info.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.draw)
            {
                OnlineLoadingCommunicate.refundCoin();
            }

            ArchievementList.instance.addPlayMultiplayerModeAchievement(1);
            if (info.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.win) { ArchievementList.instance.addWinMultiplayerModeAchievement(1); ArchievementList.instance.addWinCountdownAchievement(1); }
            // Bets of 5000 or more also count toward this achievement.
            if (OnlineLoadingCommunicate.betCoin >= 5000) ArchievementList.instance.addOnlinePlayAllinAchievement(1);


            // Releases the session before handing the result to the scene controller.
            release();
            OnlineCountdownSceneController.instance.gameOver(info);
        };

        _playerExit = () => { };

        // Runs when the session reports an exit: it releases, then takes the same path as the back
        // button.
        Action _exit = () => {
            release();
            OnlineCountdownSceneController.instance.backButton();
        };

        Action<FOnCountdown.PlayerHealthInformation> _competitorHealth = (health) =>
        {
            OnlineCountdownSceneController.instance.scoreView.competitorHealth.setHealth(health.currentHealth);
            // Only an exact health of 0 triggers the death effect.
            if (health.currentHealth == 0)
            {
                OnlineCountdownSceneController.instance.scoreView.competitorEffects.triggerDie();
            }
        };
        Action<FOnCountdown.PlayerItemInformation> _competitorItem = (effect) =>
        {
            OnlineCountdownSceneController.instance.scoreView.competitorHealth.setHealth(effect.health);

            // Item IDs map to effects: 0 to health, 1 to superdamage, 2 to shield and 3 to freeze.
            // Any other ID only updates the health bar.
            if (effect.itemID == 0)
            {
                OnlineCountdownSceneController.instance.scoreView.competitorEffects.triggerHealth();
            }
            else if (effect.itemID == 1)
            {
                OnlineCountdownSceneController.instance.scoreView.competitorEffects.triggerSuperdamage();
            }
            else if (effect.itemID == 2)
            {
                OnlineCountdownSceneController.instance.scoreView.competitorEffects.triggerShield();
            }
            else if (effect.itemID == 3)
            {
                OnlineCountdownSceneController.instance.scoreView.competitorEffects.triggerFreeze();
            }
        };

        FOnCountdown.StartGame(this, _start, ref _playerTotalScore, ref _playerHealth, ref _playerEffect,
            //Callback
            _competitorTotalScore, _competitorHealth, _competitorItem, _gameOver, ref _playerExit, _exit, ref release
        );
        // Appended after StartGame, so whichever exit delegate StartGame set also runs release
        // afterwards.
        _playerExit += release;
    }

    public void playerExit()
    {
        // Later calls return early, so the session is notified only once.
        if (exit)
        {
            return;
        }
        exit = true;
        _playerExit();
    }
    public void playerTotalScore(int score, byte scoreID)
    {
        _playerTotalScore(new FOnCountdown.PlayerAddScoreInformation { score = score, scoreID = scoreID });
    }

    public void playerHealth(float health, byte healthChangeType)
    {
        // The local health bar is updated before the value is sent.
        OnlineCountdownSceneController.instance.scoreView.playerHealth.setHealth(health);
        _playerHealth(new FOnCountdown.PlayerHealthInformation { currentHealth = health, healthChangeType = healthChangeType });

        if (health == 0)
        {
            OnlineCountdownSceneController.instance.scoreView.playerEffects.triggerDie();
        }
    }
    public void playerItem(byte itemID, float health)
    {
        // Sends the item first, then shows the effect on the player's own view, using the same ID
        // mapping as for the opponent.
        _playerEffect(new FOnCountdown.PlayerItemInformation()
        {
            itemID = itemID,
            health = health
        });

        if (itemID == 0)
        {
            OnlineCountdownSceneController.instance.scoreView.playerEffects.triggerHealth();
        }
        else if (itemID == 1)
        {
            OnlineCountdownSceneController.instance.scoreView.playerEffects.triggerSuperdamage();
        }
        else if (itemID == 2)
        {
            OnlineCountdownSceneController.instance.scoreView.playerEffects.triggerShield();
        }
        else if (itemID == 3)
        {
            OnlineCountdownSceneController.instance.scoreView.playerEffects.triggerFreeze();
        }
    }

    void OnDestroy()
    {
        
    }
}
