/*
 * Connects the survival match to FOnFriendSurvival. Start builds the handlers for competitor
 * events (score, health, item, exit and game over), which update the scene's score view and shared
 * statistics. It passes the player-side delegates and release by ref, so whatever StartGame
 * assigns to them is what the public player methods later invoke. playerTotalScore, playerHealth
 * and playerItem send local events through those delegates, and the last two also drive the local
 * score view. playerExit runs once, including from OnDestroy. OnlineFriendSurvivalInfomation must
 * be constructed before Start, because Start writes into its static instance.
 */
using UnityEngine;
using System.Linq;

public class OnlineFriendSurvivalCommunicate : MonoBehaviour
{
    public static OnlineFriendSurvivalCommunicate instance;

    /// <summary>
    /// Starts as a no-op so playerExit can be invoked even before Start assigns it.
    /// </summary>
    System.Action _playerExit = () => { };
    /// <summary>
    /// Null until Start runs, so playerTotalScore must not be called earlier.
    /// </summary>
    System.Action<FOnFriendSurvival.PlayerAddScoreInformation> _playerTotalScore;
    public FOnFriendSurvival.SurvivalStartInformation startInformation;
    public System.Action<FOnFriendSurvival.PlayerHealthInformation> _playerHealth;
    public System.Action<FOnFriendSurvival.PlayerItemInformation> _playerEffect;

    [System.NonSerialized] public FOnFriendSurvival.SurvivalFinishInformation gameOverInfo;

    /// <summary>
    /// Makes playerExit run its delegate once.
    /// </summary>
    bool exit;

    private void Start()
    {
        instance = this;
        // Resets the competitor's score, so the Mathf.Max in competitorScore starts from zero for
        // this match.
        OnlineFriendSurvivalInfomation.i.competitorScore = 0;

        // The gameOverCommand and competitorExit lambdas capture this variable, not its value, so
        // they call whatever StartGame assigns to it through ref.
        System.Action release = () => { };

        System.Action<FOnFriendSurvival.SurvivalStartInformation> inform = (FOnFriendSurvival.SurvivalStartInformation info) =>
        {
            startInformation = info;
            OnlineFriendSurvivalSceneController.instance.scoreView.initContent();
        };

        // This handler and the empty ones for health, effect and exit are placeholders; StartGame
        // receives them by ref and may overwrite them.
        _playerTotalScore = (FOnFriendSurvival.PlayerAddScoreInformation info) =>
        {

        };

        System.Action<FOnFriendSurvival.PlayerAddScoreInformation> competitorScore = (FOnFriendSurvival.PlayerAddScoreInformation info) =>
        {
            // Keeps the highest score reported. If 15 is followed by 12, the view still shows 15.
            // A scoreID of 1 also adds to the competitor's headshot count.
            OnlineFriendSurvivalInfomation.i.competitorScore = Mathf.Max(OnlineFriendSurvivalInfomation.i.competitorScore, info.score);
            OnlineFriendSurvivalSceneController.instance.scoreView.setCompetitorScore(OnlineFriendSurvivalInfomation.i.competitorScore);

            if (info.scoreID == 1)
            {
                OnlineFriendSurvivalInfomation.i.competitorHeadshot++;
            }
        };

        _playerHealth = (FOnFriendSurvival.PlayerHealthInformation healthInfo) =>
        {

        };

        _playerEffect = (FOnFriendSurvival.PlayerItemInformation effectType) =>
        {

        };

        System.Action<FOnFriendSurvival.SurvivalFinishInformation> gameOverCommand = (FOnFriendSurvival.SurvivalFinishInformation info) =>
        {
            // Release runs before the scene shows the result.
            release();
            OnlineFriendSurvivalSceneController.instance.gameOver(info);
        };

        _playerExit = () =>
        {

        };

        System.Action competitorExit = () =>
        {
            release();
            // A competitor leaving makes this side leave as well, after releasing.
            OnlineFriendSurvivalSceneController.instance.backButton();
        };

        System.Action<FOnFriendSurvival.PlayerHealthInformation> competitorHealth = (FOnFriendSurvival.PlayerHealthInformation health) =>
        {
            OnlineFriendSurvivalSceneController.instance.scoreView.competitorHealth.setHealth(health.currentHealth);
            // Exact comparison: only a health of exactly 0 plays the die effect.
            if (health.currentHealth == 0)
            {
                OnlineFriendSurvivalSceneController.instance.scoreView.competitorEffects.triggerDie();
            }
        };

        System.Action<FOnFriendSurvival.PlayerItemInformation> competitorItem = (FOnFriendSurvival.PlayerItemInformation effect) =>
        {
            // Health is updated for every item event. IDs 0–3 also play an effect, and any other
            // ID changes only the health bar.
            OnlineFriendSurvivalSceneController.instance.scoreView.competitorHealth.setHealth(effect.health);
            if (effect.itemID == 0)
            {
                OnlineFriendSurvivalSceneController.instance.scoreView.competitorEffects.triggerHealth();
            }
            else if (effect.itemID == 1)
            {
                OnlineFriendSurvivalSceneController.instance.scoreView.competitorEffects.triggerSuperdamage();
            }
            else if (effect.itemID == 2)
            {
                OnlineFriendSurvivalSceneController.instance.scoreView.competitorEffects.triggerShield();
            }
            else if (effect.itemID == 3)
            {
                OnlineFriendSurvivalSceneController.instance.scoreView.competitorEffects.triggerFreeze();
            }
        };

        FOnFriendSurvival.StartGame(
            this,
            inform,
            ref _playerTotalScore,
            ref _playerHealth,
            ref _playerEffect,
            competitorScore,
            competitorHealth,
            competitorItem,
            gameOverCommand,
            ref _playerExit,
            competitorExit,
            ref release);

        // The += combines the delegate release holds now, after StartGame, so a later reassignment
        // of release does not reach _playerExit, unlike the capturing lambdas. Release runs after
        // whatever StartGame put into _playerExit.
        _playerExit += release;
    }

    public void playerExit()
    {
        if (exit)
        {
            return;
        }

        exit = true;
        _playerExit();
    }

    public void playerTotalScore(int score, byte scoreID)
    {
        _playerTotalScore(new FOnFriendSurvival.PlayerAddScoreInformation()
        {
            score = score,
            scoreID = scoreID
        });
    }

    public void playerHealth(float health, byte healthChangeType)
    {
        // The local bar is updated first, then the value is sent, and the die effect plays only at
        // exactly 0.
        OnlineFriendSurvivalSceneController.instance.scoreView.playerHealth.setHealth(health);
        _playerHealth(new FOnFriendSurvival.PlayerHealthInformation() { currentHealth = health, healthChangeType = healthChangeType });
        if (health == 0)
        {
            OnlineFriendSurvivalSceneController.instance.scoreView.playerEffects.triggerDie();
        }
    }

    public void playerItem(byte itemID, float health)
    {
        // The item is sent first, then the same ID-to-effect mapping as the competitor handler
        // plays locally.
        _playerEffect(new FOnFriendSurvival.PlayerItemInformation() { itemID = itemID, health = health });

        if (itemID == 0)
        {
            OnlineFriendSurvivalSceneController.instance.scoreView.playerEffects.triggerHealth();
        }
        else if (itemID == 1)
        {
            OnlineFriendSurvivalSceneController.instance.scoreView.playerEffects.triggerSuperdamage();
        }
        else if (itemID == 2)
        {
            OnlineFriendSurvivalSceneController.instance.scoreView.playerEffects.triggerShield();
        }
        else if (itemID == 3)
        {
            OnlineFriendSurvivalSceneController.instance.scoreView.playerEffects.triggerFreeze();
        }
    }


    private void OnDestroy()
    {
        // Leaving through destruction still sends the exit; the exit flag prevents a second send.
        playerExit();
    }
}

public class OnlineFriendSurvivalInfomation
{
    public static OnlineFriendSurvivalInfomation i;
    public int playerScore;
    public int playerKill;
    public int playerHeadshot;
    public int competitorScore;
    public int competitorHeadshot;

    public OnlineFriendSurvivalInfomation()
    {
        // Each new instance replaces i, so i always refers to the most recently constructed one.
        OnlineFriendSurvivalInfomation.i = this;
    }
}
