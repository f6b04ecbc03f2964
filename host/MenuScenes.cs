/*
 * Registers builders with EngineHost for the menu scenes, each making its scene's objects through
 * SceneKit. A builder creates the scene controller and its views, gives each view the references
 * to the views it hands over to, and binds each button to a controller method or an
 * OnlineSceneManager call. The mode-selection scene holds most of it: the connecting,
 * lost-connection, name, login, mode, bet and coin views point at each other so the flow can pass
 * from one to the next. PracticeMatch is shared: the loading scenes and the match scenes in
 * MatchScenes both use its hidden player as their template.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    // The scenes before and around the matches: the start, the online menu, matchmaking with its
    // practice match, the friend room and the friend matchmaking. Views a scene file keeps hidden
    // are built inactive; the buttons call what their scene would wire them to.
    internal static class MenuScenes
    {
        public static void Register()
        {
            // These names are the ones a load command uses; the four match scenes register
            // separately in MatchScenes.
            EngineHost.RegisterScene("Start Menu", StartMenu);
            EngineHost.RegisterScene("Select Play Mode", SelectPlayMode);
            EngineHost.RegisterScene("Loading", Loading);
            EngineHost.RegisterScene("Living Room", LivingRoom);
            EngineHost.RegisterScene("Friend Loading", FriendLoading);
        }

        // The start opens the session to the server; the store lives on across scenes.
        static void StartMenu()
        {
            // These two are made at the scene root, outside the canvas.
            SceneKit.Make<OnlineStartController>("Online Start");
            SceneKit.Make<PurchaseInappHandler>("Purchase Inapp Handler");
            Transform canvas = SceneKit.Make<Canvas>("Canvas").transform;
            Coins(canvas);
            // The button calls OnlineSceneManager.loadSelectMode itself, with no scene controller
            // in between.
            MatchScenes.Button("Online Button", canvas, OnlineSceneManager.loadSelectMode);
        }

        static void SelectPlayMode()
        {
            Transform canvas = SceneKit.Make<Canvas>("Canvas").transform;
            // Unlike the other scenes, the controller here is a child of the canvas.
            var scene = SceneKit.Make<OnlineSelectPlayModeSceneController>("Scene Controller", canvas);
            MatchScenes.Button("Back Button", canvas, scene.backButton);

            // Connecting: shown by the scene controller's Awake.
            var initialize = SceneKit.Make<OnlineInitializeUIController>("Initialize View", canvas, false);
            SceneKit.Label("Text", initialize.transform, "Connecting...");
            // Controller and view reference each other: the view reaches the controller and the
            // controller is given the view to show.
            initialize.controller = scene;
            scene.initializeView = initialize;

            // One lost-connection view is shared by the initialize and login views, and its
            // Reconnect button goes back to the scene controller.
            Transform lostConnection = SceneKit.Obj("Lost Connection View", canvas, false).transform;
            SceneKit.Label("Text", lostConnection, "Lost connection.");
            MatchScenes.Button("Reconnect Button", lostConnection, scene.Reconnect);
            initialize.LostConnectionView = lostConnection;

            // The name view is built hidden; its OK button submits what the input field holds.
            var selectName = SceneKit.Make<OnlineSelectNameController>("Select Name View", canvas, false);
            selectName.inputField = SceneKit.Make<InputField>("Name Input", selectName.transform);
            MatchScenes.Button("OK Button", selectName.transform, selectName.OK);
            initialize.selectNameView = selectName;

            // Login is the hub: it is handed the mode view, the leaderboard, the record, the
            // achievement button and the room button.
            var login = SceneKit.Make<OnlineLoginUIController>("Login View", canvas, false);
            SceneKit.Label("Text", login.transform, "Logging in...");
            login.LostConnectionView = lostConnection;
            initialize.loginView = login;

            var selectMode = SceneKit.Make<OnlineSelectModeController>("Select Mode View", canvas, false);
            // Each mode button gets a Number label as its child, and the mode view keeps those
            // labels to write counts into.
            selectMode.countdownNumber = SceneKit.Label("Number", MatchScenes.Button("Countdown Button", selectMode.transform, selectMode.Countdown).transform);
            selectMode.survivalNumber = SceneKit.Label("Number", MatchScenes.Button("Survival Button", selectMode.transform, selectMode.Survival).transform);
            login.selectModeView = selectMode;

            var selectBet = SceneKit.Make<OnlineSelectBetController>("Select Bet View", canvas, false);
            // Each bet button calls the bet view's method of the same purpose, and the view gets
            // its own coin display.
            MatchScenes.Button("Single Button", selectBet.transform, selectBet.singleButton);
            MatchScenes.Button("All In Button", selectBet.transform, selectBet.allinButton);
            MatchScenes.Button("Back Button", selectBet.transform, selectBet.backButton);
            Coins(selectBet.transform);
            // Mode and bet views reference each other so either can hand back to the other, and
            // the scene controller also holds the bet view.
            selectBet.selectMode = selectMode;
            selectMode.selectBetView = selectBet;
            scene.betController = selectBet;

            var notEnoughCoin = SceneKit.Make<OnlineSelectBetNotEnoughCoinController>("Not Enough Coin Popup", canvas, false);
            // The popup component sits on the same object, so the Close button hides this popup
            // through it.
            notEnoughCoin.popup = notEnoughCoin.gameObject.AddComponent<Popup>();
            notEnoughCoin.Description = SceneKit.Label("Description", notEnoughCoin.transform);
            MatchScenes.Button("Shop Button", notEnoughCoin.transform, notEnoughCoin.showShopCoin);
            MatchScenes.Button("Close Button", notEnoughCoin.transform, notEnoughCoin.popup.hide);
            selectBet.notEnoughCoinPopup = notEnoughCoin;

            login.topPlayer = TopPlayer(canvas);
            login.playerRecord = PlayerRecord(canvas);

            // The achievement button opens the guide of the ranking rewards.
            Transform achievementButton = SceneKit.Obj("Achievement Button", canvas, false).transform;
            // The guide is built hidden; the achievement button shows it and its Close button
            // hides it again.
            var guide = SceneKit.Make<OnlineAchievementGuideController>("Achievement Guide", canvas, false);
            achievementButton.gameObject.AddComponent<Button>().onClick.AddListener(() => guide.gameObject.SetActive(true));
            // Fills the guide's fields Top1 to Top5, each with a label named Top 1 to Top 5.
            for (int rank = 1; rank <= 5; rank++)
                SceneKit.Set(guide, "Top" + rank, SceneKit.Label("Top " + rank, guide.transform));
            MatchScenes.Button("Close Button", guide.transform, () => guide.gameObject.SetActive(false));
            login.achievementButton = achievementButton;

            // The room button is made and then hidden at once; login keeps its transform.
            login.createRoomButton = MatchScenes.Button("Create Room Button", canvas, scene.CreateRoomButton).transform;
            login.createRoomButton.gameObject.SetActive(false);
        }

        // The leaderboard: an animated panel whose scroll content lays out copies of two row
        // templates (the player's own row and everyone else's), with yesterday's top five.
        static OnlineTopPlayerController TopPlayer(Transform canvas)
        {
            var topPlayer = SceneKit.Make<OnlineTopPlayerController>("Top Player", canvas, false);
            topPlayer.gameObject.AddComponent<Animator>();
            MatchScenes.Button("Rename Button", topPlayer.transform, topPlayer.RenameButton);
            topPlayer.panel = SceneKit.Obj("Panel", topPlayer.transform, false).transform;

            var scroll = SceneKit.Make<ScrollRect>("Scroll View", topPlayer.panel);
            ((RectTransform)scroll.transform).sizeDelta = new Vector2(600, 400);
            var arranger = SceneKit.Make<OnlineTopPlayerArranger>("Content", scroll.transform);
            RectTransform content = (RectTransform)arranger.transform;
            // Anchored across the top with a top pivot, so the content keeps its top edge in place
            // as its height changes.
            content.anchorMin = new Vector2(0, 1);
            content.anchorMax = new Vector2(1, 1);
            content.pivot = new Vector2(0.5f, 1);
            scroll.content = content;
            // 10 units of padding above and below, and a spacing of 100 per row.
            arranger.paddingTop = 10;
            arranger.paddingBottom = 10;
            arranger.space = 100;
            // The three move curves start empty, with no keys.
            arranger.playerMoveCurve = new AnimationCurve();
            arranger.anotherPlayerMoveUpCurve = new AnimationCurve();
            arranger.anotherPlayerMoveDownCurve = new AnimationCurve();
            // Both row templates are hidden children of the content itself.
            arranger.player = TopPlayerRow("Player Item", content);
            arranger.anotherPlayer = TopPlayerRow("Another Player Item", content);
            topPlayer.arranger = arranger;

            var yesterday = SceneKit.Make<TopYesterdayController>("Top Yesterday", topPlayer.transform);
            // Five item slots, named Top 1 to Top 5, each with name, flag and score.
            yesterday.items = new TopYesterdayItemController[5];
            for (int i = 0; i < yesterday.items.Length; i++)
            {
                var item = SceneKit.Make<TopYesterdayItemController>("Top " + (i + 1), yesterday.transform);
                item.recorderName = SceneKit.Label("Name", item.transform);
                item.flag = SceneKit.Make<Image>("Flag", item.transform);
                item.score = SceneKit.Label("Score", item.transform);
                yesterday.items[i] = item;
            }
            return topPlayer;
        }

        static OnlineTopPlayerItemController TopPlayerRow(string name, Transform content)
        {
            var row = SceneKit.Make<OnlineTopPlayerItemController>(name, content, false);
            row.background = row.gameObject.AddComponent<Image>();
            // Two backgrounds, light and dark, loaded from Resources; a missing sprite loads as
            // null.
            row.backgroundSprite = new[] { Resources.Load<Sprite>("Top Player/Row Light"), Resources.Load<Sprite>("Top Player/Row Dark") };
            // Medals for the first three ranks, then a plain badge for the rest.
            row.rankIndexs = new Transform[4];
            for (int i = 0; i < row.rankIndexs.Length; i++)
                row.rankIndexs[i] = SceneKit.Obj(i < 3 ? "Medal " + (i + 1) : "Badge", row.transform, false).transform;
            row.number = SceneKit.Label("Number", row.transform);
            row.flag = SceneKit.Make<Image>("Flag", row.transform);
            row.playerName = SceneKit.Label("Name", row.transform);
            row.score = SceneKit.Label("Score", row.transform);
            // Limit on the shown name's size.
            row.maxNameSize = 12;
            return row;
        }

        static OnlinePlayerRecordController PlayerRecord(Transform canvas)
        {
            var record = SceneKit.Make<OnlinePlayerRecordController>("Player Record", canvas, false);
            // One label per record field, each named after the field it is set to.
            foreach (string field in new[] { "win", "draw", "lose", "mwin", "win_ratio", "kills", "headshot", "survival_score", "countdown_score" })
                SceneKit.Set(record, field, SceneKit.Label(field, record.transform));
            return record;
        }

        // Matchmaking: the search runs on its own object (kept until the match scene is loaded)
        // while the player plays the practice match.
        static void Loading()
        {
            // The communicate object sits at the root, outside the canvas.
            SceneKit.Make<OnlineLoadingCommunicate>("Online Loading Communicate");
            Transform canvas = SceneKit.Make<Canvas>("Canvas").transform;
            var scene = SceneKit.Make<OnlineLoadingSceneController>("Scene Controller", canvas);
            // The practice match's hidden player is the controller's player template.
            scene.playerPrefab = PracticeMatch(canvas);
            Searching(canvas);
            MatchScenes.Button("Back Button", canvas, scene.backButton);
            MatchScenes.Button("Share Button", canvas, scene.shareButton);
            // A lost server connection is reported to the scene controller through
            // serverDisconnected.
            ConnectionCheck(canvas).OnDisconnected.AddListener(scene.serverDisconnected);
        }

        // The friend room: where the friend play begins and returns to.
        static void LivingRoom()
        {
            Transform canvas = SceneKit.Make<Canvas>("Canvas").transform;
            // Join loads the friend matchmaking and Back returns to mode selection; the room has
            // no controller of its own.
            MatchScenes.Button("Join Button", canvas, OnlineSceneManager.loadJoinFriend);
            MatchScenes.Button("Back Button", canvas, OnlineSceneManager.loadSelectMode);
        }

        static void FriendLoading()
        {
            // Same layout as Loading, with the friend versions of the communicate and the
            // controller.
            SceneKit.Make<OnlineFriendLoadingCommunicate>("Online Friend Loading Communicate");
            Transform canvas = SceneKit.Make<Canvas>("Canvas").transform;
            var scene = SceneKit.Make<OnlineFriendLoadingSceneController>("Scene Controller", canvas);
            scene.playerPrefab = PracticeMatch(canvas);
            Searching(canvas);
            MatchScenes.Button("Back Button", canvas, scene.backButton);
            MatchScenes.Button("Share Button", canvas, scene.shareButton);
            ConnectionCheck(canvas).OnDisconnected.AddListener(scene.serverDisconnected);
        }

        // The practice match: the hidden player template (its archer is built by the
        // StickmanUpdater; the drag console beside it reports the archer's death), the enemy
        // spawner with its two spawn places, and the two places that replace it at score 20.
        internal static Transform PracticeMatch(Transform canvas)
        {
            // The player object is hidden, so it serves as a template rather than a live player.
            Transform player = SceneKit.Obj("Player", canvas, false).transform;
            // The archer object goes on the StickmanA layer, looked up by name.
            SceneKit.Make<StickmanUpdater>("Stickman", player).gameObject.layer = LayerMask.NameToLayer("StickmanA");
            SceneKit.Make<DragConsoleController>("Drag Console", player);
            // The move point sits 300 units above the player's origin.
            SceneKit.Obj("StickmanMovePoint", player).transform.localPosition = new Vector3(0, 300, 0);

            // The spawner is active, with its two spawn places as children.
            Transform spawner = SceneKit.Make<AutomaticSpawnController>("Automatic Spawn", canvas).transform;
            SceneKit.Obj("Stickman Spawn Bonus", spawner);
            SceneKit.Obj("Bad Stickman Shower", spawner);
            Transform two = SceneKit.Obj("TwoAutomaticStickman", canvas).transform;
            SceneKit.Obj("Static Stickman", two).transform.localPosition = new Vector3(400, 0, 0);
            SceneKit.Obj("Movable Stickman", two).transform.localPosition = new Vector3(250, 0, 0);
            // Callers store the returned transform as the player template.
            return player;
        }

        // The search's progress bar.
        static void Searching(Transform canvas)
        {
            // The bar and its text show while the search runs; the fill image is what the loading
            // controller drives.
            var loading = SceneKit.Make<LoadingController>("Searching", canvas);
            SceneKit.Label("Text", loading.transform, "Finding an opponent...");
            loading.Image = SceneKit.Make<Image>("Fill", loading.transform);
        }

        // The player's balance.
        static void Coins(Transform parent)
        {
            var coins = SceneKit.Make<CoinController>("Coins", parent);
            // The coin controller writes the balance into this label.
            coins.text = SceneKit.Label("Text", coins.transform);
        }

        static OnlineConnectionCheckController ConnectionCheck(Transform canvas)
        {
            // Made active under the canvas; callers hook its OnDisconnected event.
            return SceneKit.Make<OnlineConnectionCheckController>("Connection Check", canvas);
        }
    }
}
