/*
 * Theories check, case by case, the rules the online jobs rest on: payouts, replay stakes,
 * statistics, ratios, coin checks, chat, the leaderboard, enemy difficulty, connection timers and
 * event hand-off. Many tests load a scene and then set statics or call its components directly, so
 * the inputs are exact and no server is needed. The tests that need a real match reach one through
 * Play.StartMatch with an Opponent. Small helpers set balances, map a scene name to a mode, and
 * load the mode scene.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using GameOverType = OnlineCommunicateGameplayController.GameOverType;

/// <summary>The rules, branches and error paths the jobs rest on, through the scenes' own components.</summary>
public class RuleTests
{
    /// <summary>
    /// Sets the balance by adding the difference, which can be negative. For example, going from
    /// 10000 to 999 adds -9001.
    /// </summary>
    static void SetCoins(long coins) => GamePref.addCoin(coins - GamePref.getCoin());

    /// <summary>
    /// Any scene name other than Countdown selects survival.
    /// </summary>
    static void StartMatch(Play play, Opponent opponent, string scene) =>
        play.StartMatch(opponent, scene == "Countdown" ? OnlineLoadingCommunicate.GameMode.countdown : OnlineLoadingCommunicate.GameMode.survival);

    /// <summary>
    /// Loads the mode scene directly and returns its controller, from which the tests reach views
    /// that start inactive.
    /// </summary>
    static OnlineSelectPlayModeSceneController SelectPlayMode(Play play)
    {
        play.Load("Select Play Mode");
        return Play.Find<OnlineSelectPlayModeSceneController>();
    }

    // The Loading scene's Start resets the once-only flag; without a server the search just waits.
    [Theory]
    [InlineData("reward", 1000, 1900)]
    [InlineData("reward", 5001, 9501)]
    [InlineData("refund", 1000, 950)]
    [InlineData("refund", 15, 14)]
    public void ResultPaysTaxedStakeOnce(string result, long bet, long paid)
    {
        using var play = new Play(withServer: false);
        play.Load("Loading");
        // The bet is set after the load, so the scene's Start has already run when the pay calls
        // read it.
        OnlineLoadingCommunicate.betCoin = bet;
        if (result == "reward") OnlineLoadingCommunicate.rewardCoin(); else OnlineLoadingCommunicate.refundCoin();
        // The extra reward and refund calls must pay nothing, because only the first pay call
        // after the reset counts. For example, a refund on 1000 gives 10000 + 950, and the later
        // reward, worth taxedCoin(2000), adds nothing.
        OnlineLoadingCommunicate.rewardCoin();
        OnlineLoadingCommunicate.refundCoin();
        Assert.Equal(10000 + paid, GamePref.getCoin());
        // A reward pays the taxed amount of twice the bet, and a refund the taxed bet itself; bet
        // 5001 must reward taxedCoin(10002) = 9501.
        Assert.Equal(paid, OnlineLoadingCommunicate.taxedCoin(result == "reward" ? bet * 2 : bet));
    }

    /// <summary>
    /// The expected results read as follows. A bet of 1000 replays only when 1000 coins are held.
    /// Bets of 5000 and 7000 replay with the whole balance once it is at least 5000, so 5000 coins
    /// give 5000 and 20000 coins give 20000. A balance of 4999 or a bet of 0 stays on mode select.
    /// The bet keeps its earlier value in every refused case except the bet of 0.
    /// </summary>
    [Theory]
    [InlineData("Countdown", 1000, 1000, "Loading", 1000)]
    [InlineData("Survival", 1000, 999, "Select Play Mode", 1000)]
    [InlineData("Countdown", 7000, 5000, "Loading", 5000)]
    [InlineData("Survival", 5000, 20000, "Loading", 20000)]
    [InlineData("Survival", 7000, 4999, "Select Play Mode", 7000)]
    [InlineData("Countdown", 0, 9000, "Select Play Mode", 0)]
    public void ReplayKeepsTheStakeTier(string scene, long bet, long coins, string next, long nextBet)
    {
        using var play = new Play();
        using var opponent = new Opponent(play.Server);
        StartMatch(play, opponent, scene);
        // The balance is set after the match has started, so it replaces whatever staking left.
        SetCoins(coins);
        OnlineLoadingCommunicate.betCoin = bet;
        if (scene == "Countdown") OnlineCountdownSceneController.instance.gameOverMenu.replayButton();
        else OnlineSurvivalSceneController.instance.gameOverMenu.replayButton();
        play.Step(0.1f);
        Assert.Equal(next, Play.Scene);
        Assert.Equal(nextBet, OnlineLoadingCommunicate.betCoin);
        // No coins move at the replay press, and one 0.1 s frame ends before any pairing could
        // take a stake.
        Assert.Equal(coins, GamePref.getCoin());
    }

    // Matches of (result, kills, headshots, score or survival seconds); the totals after all of them.
    [Theory]
    [InlineData("Countdown", "win:3:1:9 win:2:0:4 draw:1:1:5 win:4:2:12", 3, 1, 0, 10, 4, 12, 3, 3)]
    [InlineData("Countdown", "win:1:0:2 lose:5:5:20 draw:0:0:0", 1, 1, 1, 6, 5, 20, 0, 1)]
    [InlineData("Survival", "win:2:1:40 win:1:0:30 lose:3:1:70 win:0:0:10", 3, 0, 1, 6, 2, 70, 1, 2)]
    [InlineData("Survival", "unavailabe:1:0:5 draw:2:2:8", 0, 1, 0, 2, 2, 8, 0, 0)]
    public void ResultUpdatesStatisticsAndStreak(string scene, string matches, int wins, int draws, int losses,
        int kills, int headshots, int best, int streak, int bestStreak)
    {
        // In the first case, the draw after two wins leaves the streak at 2 and the last win makes
        // it 3. Kills are 3 + 2 + 1 + 4 = 10, headshots 1 + 0 + 1 + 2 = 4, and the best score is
        // 12. In the second case the loss resets the streak to 0 and its score of 20 still counts
        // as best. In the last case the unavailabe match adds nothing.
        using var play = new Play();
        using var opponent = new Opponent(play.Server);
        StartMatch(play, opponent, scene);
        // Each match skips play: hand-set game over info and counters are fed straight to the
        // result menu's updatePrefValue.
        foreach (string match in matches.Split(' '))
        {
            string[] part = match.Split(':');
            var over = new OnlineCommunicateGameplayController.GameOverInformation { Type = System.Enum.Parse<GameOverType>(part[0]) };
            int kill = int.Parse(part[1]), headshot = int.Parse(part[2]), value = int.Parse(part[3]);
            if (scene == "Countdown")
            {
                OnlineCountdownSceneController.gameOverInfo = new FOnCountdown.CountdownFinishInformation { gameOverType = over };
                // In countdown, playerScore is the value compared against the best score.
                OnlineCountdownSceneController.instance.information = new OnlineCountdownInformation { playerKill = kill, playerHeadshot = headshot, playerScore = value };
                OnlineCountdownSceneController.instance.gameOverMenu.updatePrefValue();
            }
            else
            {
                OnlineSurvivalSceneController.gameOverInfo = new FOnSurvival.SurvivalFinishInformation { gameOverType = over };
                OnlineSurvivalSceneController.instance.information = new OnlineSurvivalInfomation { playerKill = kill, playerHeadshot = headshot };
                // In survival, the best value comes from the count-up clock's currentTime instead
                // of the information object.
                OnlineSurvivalSceneController.instance.countupView.currentTime = value;
                OnlineSurvivalSceneController.instance.gameOverMenu.updatePrefValue();
            }
        }
        bool countdown = scene == "Countdown";
        Assert.Equal(new[] { wins, draws, losses, kills, headshots, streak, bestStreak },
            countdown
                ? new[] { FOnUserPref.CountdownScore.getWin(), FOnUserPref.CountdownScore.getDraw(), FOnUserPref.CountdownScore.getLose(),
                    FOnUserPref.CountdownScore.getKills(), FOnUserPref.CountdownScore.getHeadshots(),
                    FOnUserPref.CountdownScore.getMultiWin(), FOnUserPref.CountdownScore.getBestMultiWin() }
                : new[] { FOnUserPref.SurvivalScore.getWin(), FOnUserPref.SurvivalScore.getDraw(), FOnUserPref.SurvivalScore.getLose(),
                    FOnUserPref.SurvivalScore.getKills(), FOnUserPref.SurvivalScore.getHeadshots(),
                    FOnUserPref.SurvivalScore.getMultiWin(), FOnUserPref.SurvivalScore.getBestMultiWin() });
        // Survival's best time is stored as a float and cast here. The third case's 70 comes from
        // a lost match, so best values are kept whatever the result.
        Assert.Equal(best, countdown ? FOnUserPref.CountdownScore.getBestScore() : (int)FOnUserPref.SurvivalScore.getBestTime());
        // In every case here, the overall streak getters must match the mode's own streak.
        Assert.Equal(streak, FOnUserPref.getMultiWin());
        Assert.Equal(bestStreak, FOnUserPref.getBestMultiWin());
    }

    // Wins and losses are split between the two modes; the record sums them.
    [Theory]
    [InlineData(2, 1, 0, 1, "75%")]
    [InlineData(0, 0, 0, 0, "0%")]
    [InlineData(2, 1, 5, 1, "75%")]
    [InlineData(1, 0, 0, 2, "33%")]
    [InlineData(0, 0, 4, 0, "0%")]
    [InlineData(1, 1, 0, 1, "67%")]
    public void RecordRatioLeavesDrawsOut(int countdownWins, int survivalWins, int draws, int losses, string ratio)
    {
        // The ratio is wins over wins plus losses as a whole percent. 2 of 3 shows 67% and 1 of 3
        // shows 33%. With no wins and no losses it shows 0%, draws or not.
        using var play = new Play(withServer: false);
        // The record view starts inactive under the login view. The prefs are written before it is
        // activated and stepped.
        OnlinePlayerRecordController record = SelectPlayMode(play).initializeView.loginView.playerRecord;
        FOnUserPref.CountdownScore.setWin(countdownWins);
        FOnUserPref.SurvivalScore.setWin(survivalWins);
        FOnUserPref.SurvivalScore.setDraw(draws);
        FOnUserPref.CountdownScore.setLose(losses);
        FOnUserPref.CountdownScore.setKills(7);
        FOnUserPref.SurvivalScore.setKills(5);
        FOnUserPref.SurvivalScore.setHeadshots(3);
        FOnUserPref.SurvivalScore.setBestTime(75.6f);
        FOnUserPref.CountdownScore.setBestScore(42);
        record.gameObject.SetActive(true);
        play.Step(0.1f);
        Assert.Equal(ratio, record.win_ratio.text);
        // Kills add across modes, 7 + 5 = 12. Headshots come from survival alone. A best time of
        // 75.6 s shows as 1:15, with the fraction dropped.
        Assert.Equal(new[] { (countdownWins + survivalWins).ToString(), draws.ToString(), losses.ToString(), "12", "3", "1:15", "42" },
            new[] { record.win.text, record.draw.text, record.lose.text, record.kills.text, record.headshot.text, record.survival_score.text, record.countdown_score.text });
        FOnPlayerRecord.Records saved = FOnPlayerRecord.getPlayerRecord();
        // The saved player record must hold the same summed values that the view shows.
        Assert.Equal(new[] { countdownWins + survivalWins, draws, losses, 12 }, new[] { saved.win, saved.draw, saved.lose, saved.kills });
    }

    /// <summary>
    /// A single stake needs 1000 coins and all-in needs 5000. With fewer, the popup states the
    /// requirement, the scene stays on mode select and the bet is left alone. Pressing shop twice,
    /// with a show in between, must open only one shop, hide the popup and leave the coins
    /// untouched.
    /// </summary>
    [Theory]
    [InlineData(false, 999, 1000)]
    [InlineData(true, 4999, 5000)]
    [InlineData(true, 999, 5000)]
    [InlineData(false, 0, 1000)]
    public void TooFewCoinsShowsThePopupAndOpensTheShopOnce(bool allIn, long coins, int required)
    {
        using var play = new Play(withServer: false);
        OnlineSelectBetController bet = SelectPlayMode(play).betController;
        SetCoins(coins);
        // The bet is set to 123 so the later check shows the refused press did not change it.
        OnlineLoadingCommunicate.betCoin = 123;
        if (allIn) bet.allinButton(); else bet.singleButton();
        play.Step(0.1f);
        OnlineSelectBetNotEnoughCoinController popup = bet.notEnoughCoinPopup;
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal("Not enough coins. You need at least " + required + " coins to play.", popup.Description.text);
        Assert.Equal("Select Play Mode", Play.Scene);
        Assert.Equal(123, OnlineLoadingCommunicate.betCoin);
        popup.showShopCoin();
        play.Step(0.1f);
        // show(0) reopens the popup before the second shop press, which must not add a second
        // shop.
        popup.show(0);
        popup.showShopCoin();
        play.Step(0.1f);
        Assert.Single(Object.FindObjectsOfType<ShopCoinController>());
        Assert.False(popup.gameObject.activeSelf);
        Assert.Equal(coins, GamePref.getCoin());
    }

    /// <summary>
    /// getIndex is case-sensitive, and text it does not know gives 0, as with lower-case "well
    /// played!" and an emoticon key. getString clamps: -1 gives the phrase at 0, and 6 and 9 both
    /// give the phrase at 5.
    /// </summary>
    [Theory]
    [InlineData("Hello", 0, 0, "Hello")]
    [InlineData("Well played!", 5, 9, "Well played!")]
    [InlineData("Nice shoot!", 2, -1, "Hello")]
    [InlineData("well played!", 0, 6, "Well played!")]
    [InlineData("::emo1::", 0, 4, "Nice")]
    public void ChatPhraseIndexIsClamped(string phrase, int index, int asked, string text)
    {
        Assert.Equal(index, OnlineChatMessageList.getIndex(phrase));
        Assert.Equal(text, OnlineChatMessageList.getString(asked));
    }

    // A received text becomes an emoticon bubble only when it is exactly a key; the older bubble hides.
    [Theory]
    [InlineData("::emo3::", "camxuc 3")]
    [InlineData("::emo10::", "camxuc 10")]
    [InlineData("Good luck!", null)]
    [InlineData("::emo11::", null)]
    [InlineData("::EMO1::", null)]
    public void ReceivedChatBecomesPhraseOrEmoticonBubble(string text, string emoticon)
    {
        using var play = new Play();
        using var opponent = new Opponent(play.Server);
        StartMatch(play, opponent, "Countdown");
        OnlineChatViewPanelController panel = Play.Find<OnlineChatViewPanelController>();
        // A plain phrase goes first, so there is an older bubble for the next message to hide.
        panel.addCompetitorMessage("Hello");
        play.Step(0.1f);
        OnlineChatViewBubbleController first = ActiveBubbles(panel.competitorBubble).Single();
        panel.addCompetitorMessage(text);
        play.Step(0.1f);
        // The older bubble hides through its animator's hide parameter and stays in place.
        Assert.Equal(true, first.GetComponent<Animator>().Parameters["hide"]);
        OnlineChatViewBubbleController bubble = ActiveBubbles(panel.competitorBubble).Last();
        // Exactly one of the bubble's two parts, emoticon or text, is active.
        Assert.Equal(emoticon != null, bubble.emoticonBubble.gameObject.activeSelf);
        Assert.Equal(emoticon == null, bubble.textBubble.gameObject.activeSelf);
        if (emoticon != null)
            Assert.Equal(emoticon, bubble.emoticon.sprite.name);
        else
            Assert.Equal(text, bubble.content.text);
        // Only exact keys map to an emoticon resource: "::emo11::" and upper-case "::EMO1::" give
        // null and show as text.
        Assert.Equal(emoticon, ChatEmoticonList.getEmoticon(text)?.resource);
        // The rival's messages must never land in the player's bubble place.
        Assert.Empty(ActiveBubbles(panel.playerBubble));
    }

    /// <summary>
    /// Active bubbles under a place, not counting the place's two prefab bubbles.
    /// </summary>
    static OnlineChatViewBubbleController[] ActiveBubbles(OnlineChatViewBubbleMessageController place) =>
        place.GetComponentsInChildren<OnlineChatViewBubbleController>(false)
            .Where(bubble => bubble != place.prefabLeft && bubble != place.prefabRight).ToArray();

    // The server's top list (ranks zero-based) and the player's own index in the whole ranking.
    [Theory]
    [InlineData(2, 2)]
    [InlineData(0, 0)]
    [InlineData(4, 4)]
    [InlineData(12, -1)]
    public void LeaderboardMarksOwnRowOnlyInsideTheTop(int yourIndex, int ownRow)
    {
        using var play = new Play(withServer: false);
        OnlineTopPlayerController top = SelectPlayMode(play).initializeView.loginView.topPlayer;
        // The ranking and own index go straight into the socket plugin's statics, so no server is
        // involved. Row 1 gets a long name, and scores run from 5000 down to 1000.
        socketplugin.ShareNetWork.liranking = Enumerable.Range(0, 5).Select(i => new socketplugin.Ranking
        { i = i, name = i == 1 ? "Maximilianus Long" : "Player" + i, score = 5000 - i * 1000, countrycode = "VN" }).ToList();
        socketplugin.ShareNetWork.yourindexranking = yourIndex;
        top.gameObject.SetActive(true);
        play.Step(0.1f);
        play.Step(0.1f);
        OnlineTopPlayerItemController[] rows = top.arranger.GetComponentsInChildren<OnlineTopPlayerItemController>(false);
        Assert.Equal(5, rows.Length);
        Assert.Equal(new[] { "1", "2", "3", "4", "5" }, rows.Select(row => row.number.text));
        // The 17-character name shows as its first 12 characters followed by "...".
        Assert.Equal("Maximilianus...", rows[1].playerName.text);
        Assert.Equal("4000", rows[1].score.text);
        // Rows sit 100 units apart, starting at -60.
        Assert.Equal(new[] { -60f, -160f, -260f, -360f, -460f }, rows.Select(row => row.rectTransform.anchoredPosition.y));
        // The own row is the one whose object name starts with "Player Item". Index 12 lies
        // outside the five rows, so no row is marked and playerIndex is -1.
        Assert.Equal(Enumerable.Range(0, 5).Select(i => i == ownRow), rows.Select(row => row.name.StartsWith("Player Item")));
        Assert.Equal(ownRow, FOnTopPlayer.getPlayerList().playerIndex);
        Assert.Equal(520f, top.arranger.rectTransform.rect.height);
    }

    // Practice match in the Loading scene: (score reached) -> perfect-shot range and shoot delay.
    [Theory]
    [InlineData(3, 3, 6, 4.5f)]
    [InlineData(4, 2, 4, 4.5f)]
    [InlineData(10, 1, 3, 3.5f)]
    [InlineData(15, 1, 2, 3.5f)]
    [InlineData(20, 1, 1, 3.5f)]
    [InlineData(30, 1, 1, 3.0f)]
    public void PracticeScoreStepsHardenTheEnemy(int score, int min, int max, float delay)
    {
        // In these cases the perfect-shot range narrows from 3–6 at 3 points to 2–4 at 4, 1–3 at
        // 10, 1–2 at 15 and 1–1 at 20. The shoot delay falls from 4.5 to 3.5 by 10 points and to
        // 3.0 by 30. Spawners move from 4 points, and from 20 a second spawner and the
        // two-stickman object appear.
        using var play = new Play(withServer: false);
        play.Load("Loading");
        play.Step(0.5f);
        // Points are added one at a time, so each threshold on the way is crossed in order.
        for (int i = 0; i < score; i++)
            OnlineLoadingSceneController.instance.addScore(1);
        play.Step(0.1f);
        Assert.Equal((min, max, delay), (AutomaticStickmanController.perfectShotCountMin, AutomaticStickmanController.perfectShotCountMax, AutomaticStickmanController.shootDelay));
        Assert.Equal(score >= 4, Object.FindObjectsOfType<AutomaticSpawnController>().All(spawner => spawner.isStickmanMove));
        Assert.Equal(score >= 20, GameObject.Find("TwoAutomaticStickman[Updated]") != null);
        Assert.Equal(score >= 20 ? 2 : 1, Object.FindObjectsOfType<AutomaticSpawnController>().Length);
        // Exceptions logged during the frames reach Output, and none may appear.
        Assert.DoesNotContain(play.Output, line => line.Contains("Exception"));
    }

    // Countdown match: kills (every third a headshot) -> perfect-shot range, shoot delay, score.
    [Theory]
    [InlineData(3, 3, 6, 4.5f)]
    [InlineData(10, 1, 3, 3.5f)]
    [InlineData(20, 1, 1, 3.5f)]
    [InlineData(30, 1, 1, 3.0f)]
    public void MatchScoreStepsHardenTheEnemy(int kills, int min, int max, float delay)
    {
        using var play = new Play();
        using var opponent = new Opponent(play.Server);
        play.StartMatch(opponent, OnlineLoadingCommunicate.GameMode.countdown);
        OnlineCountdownSceneController scene = OnlineCountdownSceneController.instance;
        // Kill i is a headshot when i is divisible by 3. So 10 kills bring 3 headshots and a score
        // of 13, with each headshot kill worth 2.
        for (int i = 1; i <= kills; i++)
        {
            scene.player.lastHitHeadshot = i % 3 == 0;
            scene.addScore(scene.player);
        }
        play.Step(0.1f);
        int headshots = kills / 3;
        Assert.Equal((min, max, delay), (AutomaticStickmanController.perfectShotCountMin, AutomaticStickmanController.perfectShotCountMax, AutomaticStickmanController.shootDelay));
        Assert.Equal(kills + headshots, OnlineCountdownInformation.i.playerScore);
        Assert.Equal((kills, headshots), (OnlineCountdownInformation.i.playerKill, OnlineCountdownInformation.i.playerHeadshot));
        Assert.Equal((kills + headshots).ToString(), scene.scoreView.playerScore.text);
        // The barrier panel shows from 7 kills onward.
        Assert.Equal(kills >= 7, scene.barrierPanel.gameObject.activeSelf);
        Assert.Equal(kills >= 20, GameObject.Find("TwoAutomaticStickman[Updated]") != null);
        Assert.DoesNotContain(play.Output, line => line.Contains("Exception"));
        // The opponent hears each running total, the last being the final score.
        int heard = 0;
        // Reads donegetscore messages until the final total arrives. If none comes, the 10 s read
        // timeout in Expect fails the test.
        while (heard != kills + headshots)
            heard = opponent.Expect("donegetscore").GetProperty("score").GetInt32();
    }

    // 20 s without a server event (the device's connection dropped): the login controller says the
    // connection is gone; any event revives it.
    [Fact]
    public void ConnectionIsLostAfterTwentyQuietSeconds()
    {
        using var play = new Play();
        play.LogIn();
        socketplugin.ShareNetWork.close();
        // Half a second after closing, the controller still reports the connection as alive.
        play.Step(0.5f);
        Assert.True(OnlineCommunicateLoginController.IsConnecting());
        // Once more than 20 s have passed without an event, it reports the connection as gone.
        play.Step(20.5f, 0.5f);
        Assert.False(OnlineCommunicateLoginController.IsConnecting());
        // Reconnected acts as an arriving event and must revive the connection on the next frame.
        OnlineCommunicateLoginController.Reconnected();
        play.Step(0.1f);
        Assert.True(OnlineCommunicateLoginController.IsConnecting());
    }

    // The socket's reader thread hands events on while Update runs the queued ones on the main thread:
    // each runs once, none is lost, and handing one on never throws.
    [Fact]
    public void EventsFromTheSocketThreadRunOnceEach()
    {
        using var play = new Play(withServer: false);
        // 200000 rounds of three events each give the queue many chances to overlap with Update.
        const int events = 200000;
        int scores = 0, friendScores = 0, rankings = 0;
        OnlineCommunicateGameplayController.i.onDoneGetScore.Add(new OCAction<int, byte> { obj = play, action = (score, id) => scores++ });
        OnlineFriendCommunicateGameplayController.i.onDoneGetScore.Add(new OCAction<int, byte> { obj = play, action = (score, id) => friendScores++ });
        OnlineCommunicateLoginController.i.onDoneRanking.Add(new OCAction { obj = play, action = () => rankings++ });
        // An exception on the other thread would not fail the test, so it is caught there and
        // checked on the test thread.
        System.Exception thrown = null;
        var socket = new System.Threading.Thread(() =>
        {
            try
            {
                for (int n = 0; n < events; n++)
                {
                    OnlineCommunicateGameplayController.i.donegetscore(n, 0);
                    OnlineFriendCommunicateGameplayController.i.donegetscore(n, 0);
                    OnlineCommunicateLoginController.i.doneranking();
                }
            }
            catch (System.Exception e) { thrown = e; }
        });
        socket.Start();
        // Frames run while the thread is still posting, so queueing and draining overlap. One more
        // frame after it ends runs whatever it queued last.
        while (socket.IsAlive)
            play.Step(0.01f);
        play.Step(0.01f);
        Assert.Null(thrown);
        Assert.Equal((events, events, events), (scores, friendScores, rankings));
        Assert.DoesNotContain(play.Output, line => line.Contains("Exception"));
    }

    // A match that hears nothing for 20 s shows the reconnect popup once and gives half the stake back.
    [Theory]
    [InlineData(OnlineLoadingCommunicate.GameMode.countdown, false, 10000, 9000, 9500)]
    [InlineData(OnlineLoadingCommunicate.GameMode.survival, true, 10000, 0, 5000)]
    public void LostMatchConnectionGivesHalfTheStakeBack(byte mode, bool allIn, long coins, long staked, long after)
    {
        // Countdown single: 10000 drops to 9000 at pairing, and half of the 1000 stake back gives
        // 9500. Survival all-in: 0 after staking 10000, and half back gives 5000.
        using var play = new Play();
        SetCoins(coins);
        using var opponent = new Opponent(play.Server);
        play.StartMatch(opponent, mode, allIn);
        Assert.Equal(staked, GamePref.getCoin());
        socketplugin.ShareNetWork.close();
        // No popup yet at 15 s. By 25 s it is shown, the bet is cleared and time is frozen.
        play.Step(15, 0.5f);
        Assert.Null(Play.Find<OnlineGameplayReconnectController>());
        play.Step(10, 0.5f);
        Assert.Single(Object.FindObjectsOfType<OnlineGameplayReconnectController>());
        Assert.Equal(after, GamePref.getCoin());
        Assert.Equal(0, OnlineLoadingCommunicate.betCoin);
        Assert.Equal(0f, Time.timeScale);
        // A second Disconnected call must neither add another popup nor pay the half again.
        if (mode == OnlineLoadingCommunicate.GameMode.countdown) OnlineCountdownSceneController.instance.Disconnected();
        else OnlineSurvivalSceneController.instance.Disconnected();
        play.Step(1);
        Assert.Single(Object.FindObjectsOfType<OnlineGameplayReconnectController>());
        Assert.Equal(after, GamePref.getCoin());
    }

    // No server: the connecting view, or the login view alone, gives way to the lost-connection view after 20 s.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void NoServerShowsLostConnectionAfterTwentySeconds(bool fromLogin)
    {
        using var play = new Play(withServer: false);
        play.Load("Start Menu");
        OnlineInitializeUIController initialize = SelectPlayMode(play).initializeView;
        MonoBehaviour view = initialize;
        if (fromLogin)
        {
            initialize.gameObject.SetActive(false);
            view = initialize.loginView;
            view.gameObject.SetActive(true);
        }
        // At 19.5 s the view still shows, and by 20.5 s it has given way to the lost-connection
        // view.
        play.Step(19.5f, 0.5f);
        Assert.True(view.gameObject.activeSelf);
        Assert.False(initialize.LostConnectionView.gameObject.activeSelf);
        play.Step(1, 0.5f);
        Assert.False(view.gameObject.activeSelf);
        Assert.True(initialize.LostConnectionView.gameObject.activeSelf);
        // Login never happened, so mode select must not appear.
        Assert.Null(Play.Find<OnlineSelectModeController>());
    }

    [Fact]
    public void ReconnectReachesLoginOnceTheServerIsUp()
    {
        using var play = new Play(withServer: false);
        // A port is taken from the OS and released at once, so nothing listens there until the
        // server starts on it later.
        var free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        free.Start();
        int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        System.Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:" + port);
        PlayerPrefs.SetString("OnlineUsername", "Archer");
        play.Load("Start Menu");
        OnlineSelectPlayModeSceneController scene = SelectPlayMode(play);
        // 21 s with nothing listening brings up the lost-connection view.
        play.Step(21, 0.5f);
        Assert.True(scene.initializeView.LostConnectionView.gameObject.activeSelf);
        using var server = new GameServer.Server(port);
        server.Start();
        // With the server now listening on that port, Reconnect must get through to login, using
        // the stored name.
        scene.Reconnect();
        play.Until(() => Play.Find<OnlineSelectModeController>() != null, "login after Reconnect");
    }

    /// <summary>
    /// A stranger match, then a friend room, then another stranger match. The rival's events must
    /// still reach the second countdown. The rival's score of 2 against the player's 0 must cost
    /// the 1000 stake and count one countdown loss.
    /// </summary>
    [Fact]
    public void StrangerMatchAfterAFriendMatchGetsTheOpponentsEvents()
    {
        using var play = new Play(countdownSeconds: 3);
        using var rival = new Opponent(play.Server);
        StartMatch(play, rival, "Countdown");
        play.Until(() => OnlineCountdownSceneController.instance.gameOverMenu.gameObject.activeSelf, "the first result");
        // Logging in again from the result screen goes back through the start menu to the same
        // server.
        play.LogIn();
        Play.Find<OnlineSelectPlayModeSceneController>().CreateRoomButton();
        play.Step(0.1f);
        OnlineLoadingCommunicate.mode = OnlineLoadingCommunicate.GameMode.countdown;
        OnlineSceneManager.loadJoinFriend();
        play.Until(() => Play.Find<OnlineFriendCommunicateGameplayController>() != null, "the friend match");
        // Balance before the second match, so that match's stake loss is measured from here.
        long coins = GamePref.getCoin();
        StartMatch(play, rival, "Countdown");
        rival.Send("callputscore", new { score = 2, scoreid = 0 });
        play.Until(() => OnlineCountdownInformation.i.competitorScore == 2, "the opponent's score");
        play.Until(() => OnlineCountdownSceneController.instance.gameOverMenu.gameObject.activeSelf, "the result screen");
        play.Step(0.5f);
        Assert.Equal((coins - 1000, 1), (GamePref.getCoin(), FOnUserPref.CountdownScore.getLose()));
    }
}
