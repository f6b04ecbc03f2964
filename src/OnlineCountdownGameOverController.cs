/*
 * The final screen of an online countdown match. Start first records the result in persistent
 * statistics, then fills the labels from the scene controller's static game-over info and the
 * match information; an unavailabe result skips both steps. The coin amount shown is the taxed bet
 * for a draw, the taxed double bet for a win and 0 for a loss. Replay starts a new match only when
 * the coin balance covers the bet tier; otherwise it returns to mode selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineCountdownGameOverController : MonoBehaviour
{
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
    public static float totalCoin = 0;
    void Start()
    {
        // Runs once per Start, so every load of this screen adds one match to the statistics (an
        // unavailabe result adds none).
        updatePrefValue();
        setValue();
    }

    public void setValue()
    {
        // gameOverInfo is static on the scene controller, so it holds the result of the last
        // finished match.
        var result = OnlineCountdownSceneController.gameOverInfo;

        OnlineCountdownInformation info = OnlineCountdownSceneController.instance.information;

        if (result.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.unavailabe)
        {
            return;
        }
        long coin = 0;
        if (result.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.draw)
        {
            title.text = GameLanguage.getText("OnlineSurvivalFinishNotificationDraw");
            // With a bet of 1000, a draw shows taxedCoin(1000) and a win shows taxedCoin(2000).
            coin = OnlineLoadingCommunicate.taxedCoin(OnlineLoadingCommunicate.betCoin);
        }
        else if (result.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.win)
        {
            title.text = GameLanguage.getText("OnlineSurvivalFinishNotificationWin");
            coin = OnlineLoadingCommunicate.taxedCoin(OnlineLoadingCommunicate.betCoin * 2);
        }
        else
        {
            title.text = GameLanguage.getText("OnlineSurvivalFinishNotificationLose");
        }
        // The notification uses the time-out text whatever the outcome.
        notiticationText.text = GameLanguage.getText("OnlineCountdownTimeOut");
        // Shows the countdown view's duration formatted as time.
        time.text = CountdownController.secondsToString(OnlineCountdownSceneController.instance.countdownView.duration);
        playerName.text = FOnUsername.getUsername();
        playerScore.text = result.gameOverType.PlayerScore.ToString();
        playerHeadshot.text = info.playerHeadshot.ToString();
        competitorName.text = OnlineLoadingCommunicate.pairedInformation.name;
        competitorScore.text = result.gameOverType.CompetitorScore.ToString();
        competitorHeadshot.text = info.competitorHeadshot.ToString();

        betCoin.text = coin.ToString();
    }
    public void stopTime()
    {
        // A time scale of 0 freezes time-scaled updates; nothing in this class sets it back.
        Time.timeScale = 0;
    }
    public void updatePrefValue()
    {
        var result = OnlineCountdownSceneController.gameOverInfo;

        OnlineCountdownInformation info = OnlineCountdownSceneController.instance.information;

        // An unavailabe result is no result: nothing is saved. Any other type than draw or win
        // counts as a loss.
        if (result.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.unavailabe)
            return;
        // Any result other than draw or win is counted as a loss here.
        if (result.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.draw)
        {
            FOnUserPref.CountdownScore.setDraw(FOnUserPref.CountdownScore.getDraw()+1);
        }
        else if (result.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.win)
        {
            FOnUserPref.CountdownScore.setWin(FOnUserPref.CountdownScore.getWin()+1);
        }
        else
        {
            FOnUserPref.CountdownScore.setLose(FOnUserPref.CountdownScore.getLose()+1);
        }

        // Kills and headshots accumulate across matches, while the best score below is only ever
        // raised.
        FOnUserPref.CountdownScore.setKills(FOnUserPref.CountdownScore.getKills()+info.playerKill);
        FOnUserPref.CountdownScore.setHeadshots(FOnUserPref.CountdownScore.getHeadshots()+info.playerHeadshot);
        if (info.playerScore > FOnUserPref.CountdownScore.getBestScore())
        {
            FOnUserPref.CountdownScore.setBestScore(info.playerScore);
        }

        // Win streak rules: a win adds 1, an explicit lose resets it to 0, and a draw leaves it
        // unchanged. For example, a streak of 3 followed by a draw stays at 3. The best streak is
        // raised whenever the current streak exceeds it.
        if (result.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.win)
        {
            FOnUserPref.CountdownScore.setMultiWin(FOnUserPref.CountdownScore.getMultiWin() + 1);
        }
        else if (result.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.lose)
        {
            FOnUserPref.CountdownScore.setMultiWin(0);
        }
        if (FOnUserPref.CountdownScore.getMultiWin() > FOnUserPref.CountdownScore.getBestMultiWin())
        {
            FOnUserPref.CountdownScore.setBestMultiWin(FOnUserPref.CountdownScore.getMultiWin());
        }

        // The same streak rule is applied to a second pair of counters kept directly on
        // FOnUserPref, separate from the countdown-only pair.
        if (result.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.win)
        {
            FOnUserPref.setMultiWin(FOnUserPref.getMultiWin()+1);
        }
        else if (result.gameOverType.Type == OnlineCommunicateGameplayController.GameOverType.lose)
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
        long coin = GamePref.getCoin();
        // Bet tiers on replay: a bet of exactly 1000 replays at 1000 if the balance is at least
        // 1000. A higher bet replays only if the balance is at least 5000, and then sets the bet
        // to the whole balance.
        if (OnlineLoadingCommunicate.betCoin == 1000 && coin >= 1000)
        {
            OnlineLoadingCommunicate.betCoin = 1000;
            OnlineSceneManager.loadLoading();
        }
        else if (OnlineLoadingCommunicate.betCoin > 1000 && coin >= 5000)
        {
            OnlineLoadingCommunicate.betCoin = coin;
            OnlineSceneManager.loadLoading();
        }
        else
        {
            OnlineSceneManager.loadSelectMode();
        }
    }

    public void homeButton()
    {
        OnlineSceneManager.loadSelectMode();
    }

    public void shareButton() { }
}
