/*
 * Shows and records the result of a friend survival match. Start first adds the result to the
 * stored statistics in FOnUserPref, then fills the labels. Both steps read the static
 * OnlineFriendSurvivalSceneController.gameOverInfo together with the scene controller's
 * information and count-up view. The remaining buttons load the next scene.
 */
using UnityEngine;
using UnityEngine.UI;



public class OnlineFriendSurvivalGameOverController : MonoBehaviour
{
    public static float totalCoin = 0;

    public Text notiticationText, title, time;
    public Text
        playerName,
        playerScore,
        playerHeadshot,
        competitorName,
        competitorScore,
        competitorHeadshot;

    void Start()
    {
        // Statistics are saved before the labels are filled; an unavailable result does neither.
        updatePrefValue();
        setValue();
    }

    public void setValue()
    {
        var gameover = OnlineFriendSurvivalSceneController.gameOverInfo;
        var info = OnlineFriendSurvivalSceneController.instance.information;
        if (gameover.gameOverType.Type == OnlineFriendCommunicateGameplayController.GameOverType.unavailabe)
        {
            // Labels keep their scene text for an unavailable result.
            return;
        }

        // Any result that is neither win nor draw shows the lose text.
        if (gameover.gameOverType.Type == OnlineFriendCommunicateGameplayController.GameOverType.win)
        {
            notiticationText.text = GameLanguage.getText("OnlineSurvivalFinishNotificationWin");
            title.text = GameLanguage.getText("OnlineSurvivalFinishNotificationWin");
        }
        else if (gameover.gameOverType.Type == OnlineFriendCommunicateGameplayController.GameOverType.draw)
        {
            notiticationText.text = GameLanguage.getText("OnlineSurvivalFinishNotificationDraw");
            title.text = GameLanguage.getText("OnlineSurvivalFinishNotificationDraw");
        }
        else
        {
            notiticationText.text = GameLanguage.getText("OnlineSurvivalFinishNotificationLose");
            title.text = GameLanguage.getText("OnlineSurvivalFinishNotificationLose");
        }
        // Copies the count-up's displayed text, so the time matches what was on screen.
        time.text = OnlineFriendSurvivalSceneController.instance.countupView.text.text;
        playerName.text = FOnUsername.getUsername();
        playerScore.text = gameover.gameOverType.PlayerScore.ToString();
        // Scores come from the game-over info, while headshots come from the local match
        // information.
        playerHeadshot.text = info.playerHeadshot.ToString();
        competitorName.text = OnlineFriendLoadingCommunicate.pairedInformation.FriendName;
        competitorScore.text = gameover.gameOverType.CompetitorScore.ToString();
        competitorHeadshot.text = info.competitorHeadshot.ToString();
    }

    public void stopTime()
    {
        // Freezes all scaled time; nothing in this class sets it back.
        Time.timeScale = 0;
    }

    public void updatePrefValue()
    {
        var gameover = OnlineFriendSurvivalSceneController.gameOverInfo;
        var info = OnlineFriendSurvivalSceneController.instance.information;
        float clearTime = OnlineFriendSurvivalSceneController.instance.countupView.currentTime;
        // A NaN time is treated as 0 before it is compared with the best time.
        if (float.IsNaN(clearTime))
        {
            clearTime = 0;
        }

        // An unavailable result is no result, so nothing is saved.
        if (gameover.gameOverType.Type == OnlineFriendCommunicateGameplayController.GameOverType.unavailabe)
        {
            return;
        }

        // Each available result adds one to exactly one of draw, win or lose.
        if (gameover.gameOverType.Type == OnlineFriendCommunicateGameplayController.GameOverType.draw)
        {
            FOnUserPref.SurvivalScore.setDraw(FOnUserPref.SurvivalScore.getDraw() + 1);
        }
        else if (gameover.gameOverType.Type == OnlineFriendCommunicateGameplayController.GameOverType.win)
        {
            FOnUserPref.SurvivalScore.setWin(FOnUserPref.SurvivalScore.getWin() + 1);
        }
        else
        {
            FOnUserPref.SurvivalScore.setLose(FOnUserPref.SurvivalScore.getLose() + 1);
        }

        // Kills and headshots accumulate for every available result, whatever the outcome.
        FOnUserPref.SurvivalScore.setKills(FOnUserPref.SurvivalScore.getKills() + info.playerKill);
        FOnUserPref.SurvivalScore.setHeadshots(FOnUserPref.SurvivalScore.getHeadshots() + info.playerHeadshot);

        // A longer survival counts as better, so the best time only grows.
        if (clearTime > FOnUserPref.SurvivalScore.getBestTime())
            FOnUserPref.SurvivalScore.setBestTime(clearTime);

        // Win streak: a win adds one, a loss resets to 0, and a draw leaves it as is. For example,
        // a streak of 3 becomes 3 after a draw, 4 after a win, and 0 after a loss. The best streak
        // is updated after the change.
        if (gameover.gameOverType.Type == OnlineFriendCommunicateGameplayController.GameOverType.win)
        {
            FOnUserPref.SurvivalScore.setMultiWin(FOnUserPref.SurvivalScore.getMultiWin() + 1);
        }
        else if (gameover.gameOverType.Type == OnlineFriendCommunicateGameplayController.GameOverType.lose)
        {
            FOnUserPref.SurvivalScore.setMultiWin(0);
        }

        if (FOnUserPref.SurvivalScore.getMultiWin() > FOnUserPref.SurvivalScore.getBestMultiWin())
        {
            FOnUserPref.SurvivalScore.setBestMultiWin(FOnUserPref.SurvivalScore.getMultiWin());
        }


        // The same streak rule applied to the general multi-win counters, which are kept apart
        // from the survival-specific ones.
        if (gameover.gameOverType.Type == OnlineFriendCommunicateGameplayController.GameOverType.win)
        {
            FOnUserPref.setMultiWin(FOnUserPref.getMultiWin() + 1);
        }
        else if (gameover.gameOverType.Type == OnlineFriendCommunicateGameplayController.GameOverType.lose)
        {
            FOnUserPref.setMultiWin(0);
        }

        if (FOnUserPref.getMultiWin() > FOnUserPref.getBestMultiWin())
        {
            FOnUserPref.setBestMultiWin(FOnUserPref.getMultiWin());
        }
    }

    public void replayButton()
    {
        // Replay goes back to the join-friend scene, while home loads the friend-play scene.
        OnlineSceneManager.loadJoinFriend();
    }

    public void homeButton()
    {
        OnlineSceneManager.loadFriendPlay();
    }

    public void shareButton()
    {

    }
}
