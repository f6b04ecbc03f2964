/*
 * Fills the countdown game-over screen and records the result in saved stats. Start runs
 * updatePrefValue before setValue. Both read the static game-over result and the scene's match
 * information, and both stop early for an unavailable result, so such a game changes no stats and
 * leaves the screen's texts as they are. The buttons load the join-friend scene or the mode
 * selection scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class OnlineFriendCountdownGameOverController : MonoBehaviour {

    public Text notiticationText;
    public Text title;
    public Text time;
    public Text playerName;
    public Text playerScore;
    public Text playerHeadshot;
    public Text competitorName;
    public Text competitorScore;
    public Text competitorHeadshot;

    public static float totalCoin = 0;
   
    void Start () {
        updatePrefValue();
        setValue(); 
    }

    public void setValue () {
        FOnFriendCountdown.CountdownFinishInformation gameOverInfo = OnlineFriendCountdownSceneController.gameOverInfo;
        OnlineFriendCountdownInformation info = OnlineFriendCountdownSceneController.instance.information;

        // For an unavailable result, every text stays as set in the scene.
        if (gameOverInfo.gameOverType.Type == OnlineFriendCommunicateGameplayController.GameOverType.unavailabe) return;

        if (gameOverInfo.gameOverType.Type == OnlineFriendCommunicateGameplayController.GameOverType.draw) title.text = GameLanguage.getText("OnlineSurvivalFinishNotificationDraw");
        else if (gameOverInfo.gameOverType.Type == OnlineFriendCommunicateGameplayController.GameOverType.win) title.text = GameLanguage.getText("OnlineSurvivalFinishNotificationWin");
        else title.text = GameLanguage.getText("OnlineSurvivalFinishNotificationLose");

        notiticationText.text = GameLanguage.getText("OnlineCountdownTimeOut");
        // The time shown is the countdown's full duration, formatted by
        // CountdownController.secondsToString.
        time.text = CountdownController.secondsToString(OnlineFriendCountdownSceneController.instance.countdownView.duration);
        playerName.text = FOnUsername.getUsername();
        // Scores come from the received result, while headshots come from the locally counted
        // match information.
        playerScore.text = gameOverInfo.gameOverType.PlayerScore.ToString();
        playerHeadshot.text = info.playerHeadshot.ToString();
        // The competitor's name is the one stored at pairing.
        competitorName.text = OnlineFriendLoadingCommunicate.pairedInformation.FriendName ;
        competitorScore.text = gameOverInfo.gameOverType.CompetitorScore.ToString();
        competitorHeadshot.text = info.competitorHeadshot.ToString();
        
    }

    public void stopTime (){
        // A time scale of 0 stops scaled time, pausing Time.deltaTime-based motion and physics,
        // until something sets it back.
        Time.timeScale = 0;
    }

    //This must Call Once When Setup Only
    public void updatePrefValue () {
        // Each call adds to the saved counters again; a second call for a win would count two
        // wins.
        FOnFriendCountdown.CountdownFinishInformation gameOverInfo = OnlineFriendCountdownSceneController.gameOverInfo;
        OnlineFriendCountdownInformation info = OnlineFriendCountdownSceneController.instance.information;

        // An unavailabe result is no result, so nothing is saved.
        if (gameOverInfo.gameOverType.Type == OnlineFriendCommunicateGameplayController.GameOverType.unavailabe) return;
        if (gameOverInfo.gameOverType.Type == OnlineFriendCommunicateGameplayController.GameOverType.draw) FOnUserPref.CountdownScore.setDraw(FOnUserPref.CountdownScore.getDraw() + 1);
        else if (gameOverInfo.gameOverType.Type == OnlineFriendCommunicateGameplayController.GameOverType.win) FOnUserPref.CountdownScore.setWin(FOnUserPref.CountdownScore.getWin() + 1);
        else FOnUserPref.CountdownScore.setLose(FOnUserPref.CountdownScore.getLose() + 1);
        // Kills and headshots accumulate across matches. The best score is compared against the
        // local information's playerScore, not the received PlayerScore shown on screen.
        FOnUserPref.CountdownScore.setKills(FOnUserPref.CountdownScore.getKills() + info.playerKill);
        FOnUserPref.CountdownScore.setHeadshots(FOnUserPref.CountdownScore.getHeadshots() + info.playerHeadshot);
        if (info.playerScore > FOnUserPref.CountdownScore.getBestScore()) FOnUserPref.CountdownScore.setBestScore(info.playerScore);
        // A win extends the streak, a loss resets it to 0, and a draw leaves it unchanged. For
        // example, a streak of 3 followed by a draw stays 3, and followed by a loss becomes 0.
        if (gameOverInfo.gameOverType.Type == OnlineFriendCommunicateGameplayController.GameOverType.win) FOnUserPref.CountdownScore.setMultiWin(FOnUserPref.CountdownScore.getMultiWin() + 1);
        else if (gameOverInfo.gameOverType.Type == OnlineFriendCommunicateGameplayController.GameOverType.lose) FOnUserPref.CountdownScore.setMultiWin(0);
        if (FOnUserPref.CountdownScore.getMultiWin() > FOnUserPref.CountdownScore.getBestMultiWin()) FOnUserPref.CountdownScore.setBestMultiWin(FOnUserPref.CountdownScore.getMultiWin());

        // The same streak rules are applied again to the global streak in FOnUserPref, which is
        // kept apart from the countdown-only streak above.
        if (gameOverInfo.gameOverType.Type == OnlineFriendCommunicateGameplayController.GameOverType.win) FOnUserPref.setMultiWin(FOnUserPref.getMultiWin() + 1);
        else if (gameOverInfo.gameOverType.Type == OnlineFriendCommunicateGameplayController.GameOverType.lose) FOnUserPref.setMultiWin(0);
        if (FOnUserPref.getMultiWin() > FOnUserPref.getBestMultiWin()) FOnUserPref.setBestMultiWin(FOnUserPref.getMultiWin());
    }

    // Button
    public void replayButton () {
        // Replay returns to the join-friend flow rather than restarting this match.
        OnlineSceneManager.loadJoinFriend();
    }
    public void homeButton () {
        OnlineSceneManager.loadSelectMode();
    }
    public void shareButton () {
    }
}
