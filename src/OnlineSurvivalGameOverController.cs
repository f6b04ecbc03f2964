/*
 * Results screen for an online survival match. Start first saves the outcome to stored stats
 * through updatePrefValue, then fills the labels through setValue. Both read
 * OnlineSurvivalSceneController.gameOverInfo and the scene's OnlineSurvivalInfomation, and an
 * unavailabe result leaves both untouched. Replay starts another match with the same kind of stake
 * if the balance still covers it; otherwise it returns to mode selection, as the home button does.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineSurvivalGameOverController : MonoBehaviour {
    public static float totalCoin = 0;

    public Text notiticationText;
    public Text title;
    public Text time;
    public Text playerName;
    public Text playerScore;
    public Text playerHeadshot;
    public Text competitorName;
    public Text competitorScore;
    public Text competitorHeadshot;
    public Text betCoin;

    public Transform betCoinGameObject;

    // Use this for initialization
    void Start (){
        updatePrefValue ();
        setValue ();
    }
    
    public void setValue (){
        FOnSurvival.SurvivalFinishInformation result = OnlineSurvivalSceneController.gameOverInfo;
        OnlineSurvivalInfomation info = OnlineSurvivalSceneController.instance.information;

        // An unavailabe result leaves every label unchanged.
        if (result.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.unavailabe)
            return;

        // The shown coin stays 0 on a loss. A win shows the taxed double stake and a draw the
        // taxed stake: a 1000 bet shows taxedCoin(2000) after a win.
        long coin = 0;

        if (result.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.win){
            notiticationText.text = GameLanguage.getText ("OnlineSurvivalFinishNotificationWin");
            title.text = GameLanguage.getText ("OnlineSurvivalFinishNotificationWin");
            coin = OnlineLoadingCommunicate.taxedCoin (OnlineLoadingCommunicate.betCoin * 2);
        } else if (result.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.draw){
            notiticationText.text = GameLanguage.getText ("OnlineSurvivalFinishNotificationDraw");
            title.text = GameLanguage.getText ("OnlineSurvivalFinishNotificationDraw");
            coin = OnlineLoadingCommunicate.taxedCoin (OnlineLoadingCommunicate.betCoin);
        } else {
            notiticationText.text = GameLanguage.getText ("OnlineSurvivalFinishNotificationLose");
            title.text = GameLanguage.getText ("OnlineSurvivalFinishNotificationLose");
        }

        // The match time is copied from the scene's count-up label text.
        time.text = OnlineSurvivalSceneController.instance.countupView.text.text;
        playerName.text = FOnUsername.getUsername ();
        playerScore.text = result.gameOverType.PlayerScore.ToString ();
        playerHeadshot.text = info.playerHeadshot.ToString ();
        competitorName.text = OnlineLoadingCommunicate.pairedInformation.name;
        competitorScore.text = result.gameOverType.CompetitorScore.ToString ();
        competitorHeadshot.text = info.competitorHeadshot.ToString ();
        betCoin.text = coin.ToString ();
    }

    public void stopTime (){
        // Freezes gameplay time by setting the time scale to zero.
        Time.timeScale = 0;
    }

    public void updatePrefValue (){
        FOnSurvival.SurvivalFinishInformation result = OnlineSurvivalSceneController.gameOverInfo;
        OnlineSurvivalInfomation info = OnlineSurvivalSceneController.instance.information;
        // A NaN reading counts as 0 seconds.
        float time = OnlineSurvivalSceneController.instance.countupView.currentTime;
        if (float.IsNaN (time))
            time = 0;

        // An unavailable result is no result, so nothing is saved.
        if (result.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.unavailabe)
            return;
        if (result.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.draw){
            FOnUserPref.SurvivalScore.setDraw (FOnUserPref.SurvivalScore.getDraw () + 1);
        } else if (result.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.win){
            FOnUserPref.SurvivalScore.setWin (FOnUserPref.SurvivalScore.getWin () + 1);
        } else {
            // Any result other than draw or win counts as a loss here.
            FOnUserPref.SurvivalScore.setLose (FOnUserPref.SurvivalScore.getLose () + 1);
        }
        // Kills and headshots add this match's totals to the stored sums, and the best time only
        // ever rises.
        FOnUserPref.SurvivalScore.setKills (FOnUserPref.SurvivalScore.getKills () + info.playerKill);
        FOnUserPref.SurvivalScore.setHeadshots (FOnUserPref.SurvivalScore.getHeadshots () + info.playerHeadshot);
        if (time > FOnUserPref.SurvivalScore.getBestTime ()){
            FOnUserPref.SurvivalScore.setBestTime (time);
        }
        
        // Survival win streak: a win adds one, a loss resets it to 0 and a draw leaves it as it
        // is. A streak of 3 stays 3 after a draw and drops to 0 after a loss. The best streak
        // follows the current one upward.
        if (result.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.win){
            FOnUserPref.SurvivalScore.setMultiWin (FOnUserPref.SurvivalScore.getMultiWin () +1);
        } else if (result.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.lose){
            FOnUserPref.SurvivalScore.setMultiWin (0);
        }
        if (FOnUserPref.SurvivalScore.getMultiWin () > FOnUserPref.SurvivalScore.getBestMultiWin ()){
            FOnUserPref.SurvivalScore.setBestMultiWin (FOnUserPref.SurvivalScore.getMultiWin ());
        }


        // The same streak rule is applied again to FOnUserPref's own counters, which are kept
        // apart from SurvivalScore's.
        if (result.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.win){
            FOnUserPref.setMultiWin (FOnUserPref.getMultiWin () + 1);
        } else if (result.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.lose){
            FOnUserPref.setMultiWin (0);
        }
        if (FOnUserPref.getMultiWin () > FOnUserPref.getBestMultiWin ()){
            FOnUserPref.setBestMultiWin (FOnUserPref.getMultiWin ());
        }
    }

    public void replayButton (){
        long coin = GamePref.getCoin ();
        // A single bet replays at 1000 if the balance covers it. A larger previous stake counts as
        // all-in and replays with the whole balance when that is at least 5000: a previous stake
        // of 6000 with a balance of 5200 bets 5200.
        if (OnlineLoadingCommunicate.betCoin == 1000 && coin >= 1000){
            OnlineLoadingCommunicate.betCoin = 1000;
            OnlineSceneManager.loadLoading ();
        } else if (OnlineLoadingCommunicate.betCoin > 1000 && coin >= 5000){
            OnlineLoadingCommunicate.betCoin = coin;
            OnlineSceneManager.loadLoading ();
        } else {
            // Every other case returns to mode selection, such as an all-in stake with only 4000
            // coins left.
            OnlineSceneManager.loadSelectMode ();
        }
    }

    public void homeButton (){
        OnlineSceneManager.loadSelectMode ();
    }

    public void shareButton () {

    }
}
