/*
 * Each test drives one job of the online part through the host's own scenes. A test builds a Play,
 * which gives it a fresh data folder and, unless told otherwise, an in-process server. It then
 * loads scenes, calls the same controller methods that the buttons call, and steps frames. An
 * Opponent acts as a second device: it sends wire commands and reads the replies, so a test can
 * check what the game sent. Frames of a chosen length drive the game's timers, and Play.Until
 * keeps frames in step with real time while a server reply is awaited.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using socketplugin;
using UnityEngine;
using Xunit;

/// <summary>One short test a job of the online part, through the host's scenes.</summary>
public class JobTests
{
    /// <summary>
    /// Loading the start menu connects at once. A name made only of spaces is refused, a real name
    /// logs in, and the login view then also carries the top list, the record and the achievement
    /// button.
    /// </summary>
    [Fact]
    public void ConnectAndLogIn()
    {
        using var play = new Play();
        play.Load("Start Menu");
        // Only the start menu's single 0.02 s frame has run, with no network wait, so the
        // connection flag must already be set by then.
        Assert.True(FOnStatus.IPPortConnected);
        OnlineSceneManager.loadSelectMode();
        // No username is stored in the fresh data folder, so opening mode select first brings up
        // the name popup. Until runs frames against real time until the popup appears.
        play.Until(() => Play.Find<OnlineSelectNameController>() != null, "the name popup");
        OnlineSelectNameController popup = Play.Find<OnlineSelectNameController>();
        // Whitespace only: OK must keep the popup open, so the same popup can take a second try.
        popup.inputField.text = "   ";
        popup.OK();
        Assert.True(popup.gameObject.activeSelf);
        popup.inputField.text = "Robin";
        popup.OK();
        play.Until(() => Play.Find<OnlineSelectModeController>() != null, "mode select after login");
        Assert.Equal("Robin", FOnUsername.getUsername());
        // Opened again, the popup hands the name to its new caller alone.
        string named = null;
        // The popup is reused with a new callback. The callback must get the typed name while the
        // stored username keeps the earlier login name.
        popup.startPopup(name => named = name);
        popup.inputField.text = "Marian";
        popup.OK();
        Assert.Equal(("Marian", "Robin"), (named, FOnUsername.getUsername()));
        Assert.NotNull(Play.Find<OnlineTopPlayerController>());
        Assert.NotNull(Play.Find<OnlinePlayerRecordController>());
        Assert.NotNull(GameObject.Find("Achievement Button"));
    }

    /// <summary>
    /// RenameButton forces the name popup even though a name is already stored. The new name must
    /// replace the old row in the server's ranking, not sit beside it.
    /// </summary>
    [Fact]
    public void Rename()
    {
        using var play = new Play();
        play.LogIn("Archer");
        Play.Find<OnlineTopPlayerController>().RenameButton();
        play.Until(() => Play.Find<OnlineSelectNameController>() != null, "the forced name popup");
        OnlineSelectNameController popup = Play.Find<OnlineSelectNameController>();
        popup.inputField.text = "Hood";
        popup.OK();
        // liranking is filled from the server's ranking reply, so the wait is on the network, not
        // on frames.
        play.Until(() => ShareNetWork.liranking.Any(row => row.name == "Hood"), "the new name in the ranking");
        Assert.DoesNotContain(ShareNetWork.liranking, row => row.name == "Archer");
    }

    /// <summary>
    /// Statistics are stored per mode and the record sums them. Wins are 2 + 1 = 3, losses 1 and
    /// draws 4. The ratio is 3 wins out of 3 wins plus 1 loss, which shows 75%. A best time of 75 s
    /// shows as 1:15.
    /// </summary>
    [Fact]
    public void PlayerRecord()
    {
        using var play = new Play();
        FOnUserPref.CountdownScore.setWin(2);
        FOnUserPref.SurvivalScore.setWin(1);
        FOnUserPref.SurvivalScore.setLose(1);
        FOnUserPref.CountdownScore.setDraw(4);
        FOnUserPref.CountdownScore.setKills(10);
        FOnUserPref.SurvivalScore.setHeadshots(3);
        FOnUserPref.SurvivalScore.setBestTime(75);
        FOnUserPref.CountdownScore.setBestScore(42);
        // The values are written before login, so the record view finds them when the mode scene
        // builds it.
        play.LogIn();
        play.Step(0.2f);
        OnlinePlayerRecordController record = Play.Find<OnlinePlayerRecordController>();
        Assert.Equal(new[] { "3", "4", "1", "75%", "10", "3", "1:15", "42" },
            new[] { record.win, record.draw, record.lose, record.win_ratio, record.kills, record.headshot, record.survival_score, record.countdown_score }.Select(t => t.text));
    }

    /// <summary>
    /// The rival logs in first, so the server's list holds two rows and the own row is found
    /// through playerIndex. The rival's countdown join raises that mode's waiting count to 1, and
    /// the mode button shows it after a hide and show.
    /// </summary>
    [Fact]
    public void TopPlayers()
    {
        using var play = new Play();
        using var rival = new Opponent(play.Server, "Rival", "VN");
        play.LogIn("Archer");
        // All also finds inactive arrangers, and Single fails if the scene holds more than one.
        OnlineTopPlayerArranger arranger = Play.All<OnlineTopPlayerArranger>().Single();
        // The null-conditional chain keeps the condition false through the frames before the list
        // arrives.
        play.Until(() => arranger.playersInformation?.playersInformation?.Length == 2, "both players in the list");
        FOnTopPlayer.PlayerList list = arranger.playersInformation;
        Assert.Equal("Archer", list.playersInformation[list.playerIndex].name);
        Assert.Contains(list.playersInformation, row => row.name == "Rival" && row.countryCode == "VN");
        rival.Join(OnlineLoadingCommunicate.GameMode.countdown);
        play.Until(() => ShareNetWork.timesmodenumberonline == 1, "the countdown player count");
        OnlineSelectModeController select = Play.Find<OnlineSelectModeController>();
        select.hide();
        select.show();
        Assert.EndsWith(" 1", select.countdownNumber.text);
        // Loading the menu again animates the own row from its old rank; its number reads the rank throughout.
        var numbers = new HashSet<string>();
        var clock = System.Diagnostics.Stopwatch.StartNew();
        OnlineSceneManager.loadSelectMode();
        // For two real seconds the condition records the number text of every Archer row on each
        // frame, and it stays false until then, so Until acts as a timed sampling loop. Any second
        // number shown during the rank animation would leave more than one entry in the set.
        play.Until(() =>
        {
            foreach (OnlineTopPlayerItemController row in Play.All<OnlineTopPlayerItemController>().Where(row => row.info?.name == "Archer"))
                numbers.Add(row.number.text);
            return clock.Elapsed.TotalSeconds > 2;
        }, "the rank animation");
        // Ranks are zero-based, so the expected number is the rank plus one; for example, rank 0
        // must read "1" throughout.
        Assert.Equal(new[] { (list.playersInformation[list.playerIndex].rank + 1).ToString() }, numbers);
    }

    /// <summary>
    /// This test starts its own server from a state file dated today. The file's yesterday list
    /// holds five rows, P0 to P4, with scores from 5000 down to 1000. The Play is built without a
    /// server of its own.
    /// </summary>
    [Fact]
    public void YesterdaysTopFive()
    {
        string state = Path.GetTempFileName();
        string rows = string.Join(",", Enumerable.Range(0, 5).Select(i => $"{{\"i\":{i},\"name\":\"P{i}\",\"score\":{5000 - i * 1000},\"countrycode\":\"US\"}}"));
        // The players entry is an empty object, so the yesterday list is the file's only content.
        File.WriteAllText(state, $"{{\"date\":\"{DateTime.Now:yyyy-MM-dd}\",\"players\":{{}},\"yesterday\":[{rows}]}}");
        using var server = new GameServer.Server(0, 60, state);
        server.Start();
        using var play = new Play(withServer: false);
        // This must come after new Play, which points GAME_SERVER at port 1 when it is built
        // without a server.
        Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:" + server.Port);
        play.LogIn();
        play.Until(() => ShareNetWork.historyranking.Length == 5, "yesterday's list");
        // 2.5 s of frames gives the yesterday items time to fill in before their texts are read.
        play.Step(2.5f);
        TopYesterdayItemController[] items = Play.All<TopYesterdayItemController>();
        Assert.Contains(items, item => item.GetComponentsInChildren<UnityEngine.UI.Text>(true).Any(t => t.text == "P0"));
    }

    /// <summary>
    /// The Top1 line must read the reward text formatted with rank 1, then the first achievement
    /// asset's bonus coins, then a "+ 1" suffix. Top5 must lack that suffix.
    /// </summary>
    [Fact]
    public void AchievementGuide()
    {
        using var play = new Play();
        play.LogIn();
        OnlineAchievementGuideController guide = Play.All<OnlineAchievementGuideController>().Single();
        // The guide starts inactive, which is why All is used instead of Find (FindObjectOfType
        // skips inactive objects) and why it is activated here.
        guide.gameObject.SetActive(true);
        play.Step(0.1f);
        Assert.Equal(string.Format(GameLanguage.getText("OnlineTopPlayerRewardText"), 1) + " "
            + Resources.Load<OnlineTopAchievement>("OnlineTopAchievement1").getBonusCoin() + "    + 1", guide.Top1.text);
        Assert.DoesNotContain("+ 1", guide.Top5.text);
    }

    /// <summary>
    /// Survival with all-in moves straight to Loading and stakes the whole balance.
    /// </summary>
    [Fact]
    public void ModeAndStake()
    {
        using var play = new Play();
        play.LogIn();
        Play.Find<OnlineSelectModeController>().Survival();
        Play.Find<OnlineSelectBetController>().allinButton();
        play.Step(0.1f);
        Assert.Equal("Loading", Play.Scene);
        Assert.Equal(OnlineLoadingCommunicate.GameMode.survival, OnlineLoadingCommunicate.mode);
        // 10000 is the balance a fresh data folder starts with, which the other tests also expect.
        Assert.Equal(10000, OnlineLoadingCommunicate.betCoin);
    }

    /// <summary>
    /// A single stake of 1000 leaves 9000 of the starting 10000 once pairing is done. The paired
    /// name comes from the rival's login.
    /// </summary>
    [Fact]
    public void MatchmakingPairsAndTakesTheStake()
    {
        using var play = new Play();
        using var rival = new Opponent(play.Server);
        play.StartMatch(rival, OnlineLoadingCommunicate.GameMode.countdown);
        Assert.Equal(9000, GamePref.getCoin());
        Assert.Equal("Rival", OnlineLoadingCommunicate.pairedInformation.name);
    }

    /// <summary>
    /// Leaving the loading scene must end the search. A rival that joins afterwards finds nobody,
    /// the scene stays on mode select and the balance stays at 10000.
    /// </summary>
    [Fact]
    public void MatchmakingBackCancelsTheSearch()
    {
        using var play = new Play();
        using var rival = new Opponent(play.Server);
        play.LogIn();
        Play.Find<OnlineSelectModeController>().Countdown();
        Play.Find<OnlineSelectBetController>().singleButton();
        play.Until(() => Play.Scene == "Loading", "the loading scene");
        Play.Find<OnlineLoadingSceneController>().backButton();
        play.Until(() => Play.Scene == "Select Play Mode", "mode select");
        rival.Join(OnlineLoadingCommunicate.GameMode.countdown);
        // One second of frames gives a stray pairing time to arrive and switch scenes before the
        // checks.
        play.Step(1);
        Assert.Equal(10000, GamePref.getCoin());
        Assert.Equal("Select Play Mode", Play.Scene);
    }

    /// <summary>
    /// A 3 s countdown on the server keeps the match short. A plain kill sends a running total of
    /// 1, and a headshot kill adds 2, giving 3. At the end the player, ahead 3 to 0, is recorded as
    /// the winner with 2 kills and 1 headshot.
    /// </summary>
    [Fact]
    public void CountdownMatch()
    {
        using var play = new Play(countdownSeconds: 3);
        using var rival = new Opponent(play.Server);
        play.StartMatch(rival, OnlineLoadingCommunicate.GameMode.countdown);
        OnlineCountdownSceneController scene = OnlineCountdownSceneController.instance;
        play.Until(() => scene.player != null, "the player's archer");
        // The start panel's count ends, then the panel hides.
        scene.startMatch.startGame();
        scene.startMatch.fullyHide();
        Assert.False(scene.startMatch.gameObject.activeSelf);
        // Scoring on the own archer also sends the running total through the server, where the
        // rival reads it.
        scene.addScore(scene.player);
        Assert.Equal(1, rival.Expect("donegetscore").GetProperty("score").GetInt32());
        scene.player.lastHitHeadshot = true;
        scene.addScore(scene.player);
        Assert.Equal(3, rival.Expect("donegetscore").GetProperty("score").GetInt32());
        // callusingitem carries the rival's health of 0.5, which must show as a half-filled bar on
        // the competitor side.
        rival.Send("callusingitem", new { item = 2, health = 0.5 });
        play.Until(() => scene.scoreView.competitorHealth.topImage.fillAmount == 0.5f, "the opponent's health");
        play.Until(() => scene.gameOverMenu.gameObject.activeSelf, "the result screen");
        play.Step(0.5f);
        // The 9000 left after the 1000 stake, plus taxedCoin of both stakes, 2000.
        Assert.Equal(9000 + OnlineLoadingCommunicate.taxedCoin(2000), GamePref.getCoin());
        Assert.Equal(1, FOnUserPref.CountdownScore.getWin());
        Assert.Equal((2, 1), (FOnUserPref.CountdownScore.getKills(), FOnUserPref.CountdownScore.getHeadshots()));
        Assert.Equal("3", scene.gameOverMenu.playerScore.text);
    }

    /// <summary>
    /// In survival, the rival reporting health 0 after a hit ends the match as a win for the
    /// player, paid the same as in countdown.
    /// </summary>
    [Fact]
    public void SurvivalMatch()
    {
        using var play = new Play();
        using var rival = new Opponent(play.Server);
        play.StartMatch(rival, OnlineLoadingCommunicate.GameMode.survival);
        OnlineSurvivalSceneController scene = OnlineSurvivalSceneController.instance;
        rival.Send("callbehit", new { damageid = 0, health = 0.0 });
        play.Until(() => scene.gameOverMenu.gameObject.activeSelf, "the result screen");
        play.Step(0.5f);
        Assert.Equal(9000 + OnlineLoadingCommunicate.taxedCoin(2000), GamePref.getCoin());
        Assert.Equal(1, FOnUserPref.SurvivalScore.getWin());
    }

    /// <summary>
    /// Phrase 1 goes out as the text "Good luck!", and the rival's reply "::emo3::" must come back
    /// as an emoticon bubble. A bubble carrying the sent phrase must also exist.
    /// </summary>
    [Fact]
    public void ChatInMatch()
    {
        using var play = new Play();
        using var rival = new Opponent(play.Server);
        play.StartMatch(rival, OnlineLoadingCommunicate.GameMode.countdown);
        OnlineChatSelectMessageItemController phrase = Play.All<OnlineChatSelectMessageItemController>().First(item => item.messageID == 1);
        phrase.sendMessage();
        Assert.Equal("Good luck!", rival.Expect("donechat").GetProperty("text").GetString());
        rival.Send("callchat", new { text = "::emo3::" });
        play.Until(() => UnityEngine.Object.FindObjectsOfType<OnlineChatViewBubbleController>().Any(b => b.emoticonBubble.gameObject.activeSelf), "the emoticon bubble");
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<OnlineChatViewBubbleController>(), b => b.content.text == "Good luck!");
    }

    [Fact]
    public void ReconnectAfterLostConnection()
    {
        using var play = new Play();
        using var rival = new Opponent(play.Server);
        play.StartMatch(rival, OnlineLoadingCommunicate.GameMode.countdown);
        ShareNetWork.close();
        // Half-second frames keep the 21 s loop short while still passing the 20 s quiet limit.
        play.Step(21, 0.5f);
        OnlineReconnectButtonController reconnect = Play.Find<OnlineReconnectButtonController>();
        reconnect.Reconnect();
        play.Until(() => Play.Find<OnlineSelectModeController>() != null, "a fresh login");
        Assert.True(OnlineCommunicateLoginController.i.inLogin);
        Assert.False(OnlineInitializeUIController.ForceInitialize);
        // The maintenance popup formats its text with its own time field.
        ServerDisconnectedAlertController alert = ServerDisconnectedAlertController.ShowPopup();
        play.Step(0.1f);
        Assert.Equal(string.Format(GameLanguage.getText("OnlineServerMaintenanceDescription"), alert.time), alert.Description.text);
        alert.ButtonClicked();
        play.Step(0.1f);
        // Clicking destroys the popup. Unity's overloaded == reports a destroyed object as null,
        // which Assert.Null would not see.
        Assert.True(alert == null);
    }

    /// <summary>
    /// Creating a room moves to Living Room. Joining a friend in countdown mode opens the friend
    /// countdown, whose clock still shows more than 50 s after 5 s of play. A draw result then
    /// opens the friend result screen.
    /// </summary>
    [Fact]
    public void FriendPlay()
    {
        using var play = new Play();
        play.LogIn();
        OnlineSelectPlayModeSceneController scene = Play.Find<OnlineSelectPlayModeSceneController>();
        scene.CreateRoomButton();
        play.Step(0.1f);
        Assert.Equal("Living Room", Play.Scene);
        OnlineLoadingCommunicate.mode = OnlineLoadingCommunicate.GameMode.countdown;
        OnlineSceneManager.loadJoinFriend();
        play.Until(() => Play.Scene == "Friend Countdown", "the friend countdown");
        play.Step(5);
        OnlineFriendCountdownSceneController match = OnlineFriendCountdownSceneController.instance;
        Assert.True(match.countdownView.duration > 50);
        match.gameOver(new FOnFriendCountdown.CountdownFinishInformation
        {
            gameOverType = new OnlineFriendCommunicateGameplayController.GameOverInformation { Type = OnlineFriendCommunicateGameplayController.GameOverType.draw }
        });
        play.Step(0.5f);
        Assert.True(Play.Find<OnlineFriendCountdownGameOverController>() != null);
        // Friend survival: the clock starts from the time gone since pairing, less the standard load
        // time; a match with no result saves nothing.
        OnlineLoadingCommunicate.mode = OnlineLoadingCommunicate.GameMode.survival;
        Play.Find<OnlineFriendCountdownGameOverController>().replayButton();
        // Frames of exactly 1 s make the elapsed game time exact, so the latency can be checked
        // within a narrow range around 0.8.
        play.Step(3, 1);
        Assert.InRange(OnlineFriendSurvivalCommunicate.instance.startInformation.latency, 0.79f, 0.81f);
        OnlineFriendSurvivalSceneController.instance.gameOver(new FOnFriendSurvival.SurvivalFinishInformation
        {
            gameOverType = new OnlineFriendCommunicateGameplayController.GameOverInformation { Type = OnlineFriendCommunicateGameplayController.GameOverType.unavailabe }
        });
        play.Step(0.5f);
        Assert.True(Play.Find<OnlineFriendSurvivalGameOverController>() != null);
        Assert.Equal(0, FOnUserPref.SurvivalScore.getLose());
    }

    /// <summary>
    /// The store fields are cleared, and the outcome is read from printed log lines. A start on the
    /// start menu must report a passed initialization, a purchase must fail without reporting paid,
    /// and restoring must print that it is not supported.
    /// </summary>
    [Fact]
    public void InAppPurchaseAnswersUnpaid()
    {
        using var play = new Play(withServer: false);
        foreach (string store in new[] { "m_StoreController", "m_StoreExtensionProvider" })
            typeof(PurchaseInappHandler).GetField(store, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        play.Load("Start Menu");
        play.Step(0.2f);
        Assert.True(play.Printed("OnInitialized: PASS"));
        bool? paid = null;
        PurchaseInappHandler.mInstance.BuyConsumable(result => paid = result, "stickarchery_coins_099");
        play.Step(0.2f);
        Assert.True(play.Printed("OnPurchaseFailed"));
        // NotEqual(true) accepts both a false answer and no answer at all.
        Assert.NotEqual(true, paid);
        PurchaseInappHandler.mInstance.RestorePurchases(null);
        Assert.True(play.Printed("Not supported on this platform"));
    }

    /// <summary>
    /// After 15 s of searching, the loading bar is about half full. Once paired, the count text
    /// goes from 3 to 2. A health bar set to 0 shows empty at once and is full again after 2.5 s.
    /// </summary>
    [Fact]
    public void SmallViewParts()
    {
        using var play = new Play();
        using var rival = new Opponent(play.Server);
        play.LogIn();
        Play.Find<OnlineSelectModeController>().Countdown();
        Play.Find<OnlineSelectBetController>().singleButton();
        play.Until(() => Play.Scene == "Loading", "the loading scene");
        play.Step(15, 0.5f);
        Assert.InRange(Play.Find<LoadingController>().Image.fillAmount, 0.45f, 0.55f);
        rival.Join(OnlineLoadingCommunicate.GameMode.countdown);
        play.Until(() => Play.Scene == "Countdown", "the match");
        ChangeText count = Play.All<ChangeText>().Single();
        count.changeText("3");
        count.addValue(-1);
        Assert.Equal("2", count.text.text);
        ScoreViewHealthController health = OnlineCountdownSceneController.instance.scoreView.playerHealth;
        health.setHealth(0);
        Assert.Equal(0, health.topImage.fillAmount);
        play.Step(2.5f);
        Assert.Equal(1, health.topImage.fillAmount);
    }
}
