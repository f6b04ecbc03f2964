/*
 * Links one online survival match between local gameplay and FOnSurvival. Start builds handlers
 * for the competitor's score, health, items and exit, and for game end, then passes them to
 * FOnSurvival.StartGame together with fields given by ref. Local gameplay calls playerTotalScore,
 * playerHealth and playerItem; these forward through those fields and play the player's own UI
 * effects. Competitor events update the scene's score view and OnlineSurvivalInfomation.i. Game
 * end settles coins and achievements before handing the result to the scene controller, and
 * playerExit runs the exit chain at most once, including when called from OnDestroy.
 */
using UnityEngine;

public class OnlineSurvivalCommunicate : MonoBehaviour {
    public static OnlineSurvivalCommunicate instance;

    /// <summary>
    /// This field, like _playerExit, _playerHealth and _playerEffect, is passed by ref to
    /// StartGame, which can replace it; the public methods invoke whatever the field holds
    /// afterwards.
    /// </summary>
    System.Action<FOnSurvival.PlayerAddScoreInformation> _playerTotalScore;
    private System.Action _playerExit = () => { };

    public FOnSurvival.SurvivalStartInformation startInformation;
    public System.Action<FOnSurvival.PlayerHealthInformation> _playerHealth;
    public System.Action<FOnSurvival.PlayerItemInformation> _playerEffect;
    [System.NonSerialized] public FOnSurvival.SurvivalFinishInformation gameOverInfo;

    /// <summary>
    /// Guard so the exit chain runs at most once, whether it is triggered by a call or by
    /// OnDestroy.
    /// </summary>
    bool exit = false;
    // Use this for initialization
	void Start () {
        instance = this;
        // Resets the competitor's score for the new match, since competitorTotalScore only ever
        // raises it; OnlineSurvivalInfomation must already have been constructed so that i is set.
        OnlineSurvivalInfomation.i.competitorScore = 0;
		// Starts as a no-op and is passed by ref. The lambdas capture the variable itself, so they
		// call whatever StartGame leaves in it.
		System.Action release = () => {};

        System.Action<FOnSurvival.SurvivalStartInformation> start = (info) => {
            startInformation = info;
            OnlineSurvivalSceneController.instance.scoreView.initContent ();
        };

        _playerTotalScore = (info) => {
        };
        System.Action<FOnSurvival.PlayerAddScoreInformation> competitorTotalScore = (info) => {
            // Keeps the highest score reported so far: reports of 300 and then 250 leave 300
            // shown.
            OnlineSurvivalInfomation.i.competitorScore = Mathf.Max (OnlineSurvivalInfomation.i.competitorScore, info.score);
            OnlineSurvivalSceneController.instance.scoreView.setCompetitorScore (OnlineSurvivalInfomation.i.competitorScore);

            // A scoreID of 1 counts as a competitor headshot.
            if (info.scoreID == 1)
                OnlineSurvivalInfomation.i.competitorHeadshot++;
        };
        _playerHealth = delegate (FOnSurvival.PlayerHealthInformation healthInfo) {
        };
        _playerEffect = delegate (FOnSurvival.PlayerItemInformation effectType) {
        };

        System.Action<FOnSurvival.SurvivalFinishInformation> gameOver = (info) => {
            // A win pays out through rewardCoin and a draw refunds through refundCoin; any other
            // result calls neither.
            if (info.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.win) {
                OnlineLoadingCommunicate.rewardCoin ();
            } else if (info.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.draw) {
                OnlineLoadingCommunicate.refundCoin ();
            }
            ArchievementList.instance.addPlayMultiplayerModeAchievement (1);
            if (info.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.win) {
                ArchievementList.instance.addWinMultiplayerModeAchievement (1);
                ArchievementList.instance.addWinSurvivalAchievement(1);
            }
            // All-in stakes are at least 5000 coins, so this threshold separates them from the
            // 1000-coin single bet.
            if (OnlineLoadingCommunicate.betCoin >= 5000)
                ArchievementList.instance.addOnlinePlayAllinAchievement (1);
            release.Invoke ();

            OnlineSurvivalSceneController.instance.gameOver (info);
        };
        _playerExit = delegate () {
        };
        System.Action competitorExit = delegate {
            release.Invoke ();
            OnlineSurvivalSceneController.instance.backButton ();
        };

        System.Action<FOnSurvival.PlayerHealthInformation> competitorHealth = (health) => {
            OnlineSurvivalSceneController.instance.scoreView.competitorHealth.setHealth ( health.currentHealth);
            if (health.currentHealth == 0)
                OnlineSurvivalSceneController.instance.scoreView.competitorEffects.triggerDie ();
        };
        System.Action<FOnSurvival.PlayerItemInformation> competitorEffect = (effect) => {
            // Item messages carry the health after the item, which is applied before the effect
            // plays. IDs 0 to 3 map to heal, superdamage, shield and freeze, and any other ID
            // plays no effect.
            OnlineSurvivalSceneController.instance.scoreView.competitorHealth.setHealth ( effect.health);
            if (effect.itemID == 0)
                OnlineSurvivalSceneController.instance.scoreView.competitorEffects.triggerHealth ();
            else if (effect.itemID == 1)
                OnlineSurvivalSceneController.instance.scoreView.competitorEffects.triggerSuperdamage ();
            else if (effect.itemID == 2)
                OnlineSurvivalSceneController.instance.scoreView.competitorEffects.triggerShield ();
            else if (effect.itemID == 3)
                OnlineSurvivalSceneController.instance.scoreView.competitorEffects.triggerFreeze ();
        };
        FOnSurvival.StartGame (this, start, ref _playerTotalScore, ref _playerHealth, ref _playerEffect, competitorTotalScore, competitorHealth, competitorEffect, gameOver, ref _playerExit, competitorExit, ref release);
        // Appended after StartGame returns, so the exit chain also runs the release that StartGame
        // assigned.
        _playerExit += release;
    }
    public void playerExit (){
        if (exit)
            return;
        exit = true;
        _playerExit.Invoke ();
    }
    public void playerTotalScore (int score, byte scoreID){
        _playerTotalScore.Invoke (new FOnSurvival.PlayerAddScoreInformation (){
            score = score,
            scoreID = scoreID
        });
    }
    public void playerHealth (float health, byte healthChangeType){
        // The local health bar is updated before the value is forwarded, and zero health plays the
        // player's death effect.
        OnlineSurvivalSceneController.instance.scoreView.playerHealth.setHealth ( health);
        _playerHealth.Invoke (new FOnSurvival.PlayerHealthInformation (){
            currentHealth = health,
            healthChangeType = healthChangeType
        });

        if (health == 0)
            OnlineSurvivalSceneController.instance.scoreView.playerEffects.triggerDie ();
    }
    public void playerItem (byte itemID, float health){
        _playerEffect.Invoke (new FOnSurvival.PlayerItemInformation (){
            itemID = itemID,
            health = health
        });
        if (itemID == 0)
            OnlineSurvivalSceneController.instance.scoreView.playerEffects.triggerHealth ();
        else if (itemID == 1)
            OnlineSurvivalSceneController.instance.scoreView.playerEffects.triggerSuperdamage ();
        else if (itemID == 2)
            OnlineSurvivalSceneController.instance.scoreView.playerEffects.triggerShield ();
        else if (itemID == 3)
            OnlineSurvivalSceneController.instance.scoreView.playerEffects.triggerFreeze ();
    }
    /// <summary>
    /// Leaving the scene counts as exiting, unless playerExit already ran.
    /// </summary>
    private void OnDestroy (){
        playerExit ();
    }
}
