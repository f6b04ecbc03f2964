using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    // The four match scenes, built in code with the objects and references their scripts use.
    // Each holds: the scene controller and its communicate, both hands' score views (the controller
    // shows one), the clock, the score bar, the start count, the barrier, the player template and
    // the enemy spawner, the chat, and the hidden result screen.
    internal static class MatchScenes
    {
        public static void Register()
        {
            EngineHost.RegisterScene("Countdown", () =>
            {
                SceneKit.Make<LoadInitializedValue>("Load Initialized Value");
                var scene = SceneKit.Make<OnlineCountdownSceneController>("Scene Controller");
                scene.serverCommunicate = scene.gameObject.AddComponent<OnlineCountdownCommunicate>();
                Transform canvas = BuildMatch(scene, true);
                scene.countdownView = Countdown(canvas, FOnCoreStat.CoreStats.getDurationCountdown());
                scene.countdownView.onFinish.AddListener(scene.CountdownFinished);
                var gameOver = SceneKit.Make<OnlineCountdownGameOverController>("Game Over", canvas, false);
                GameOverLabels(gameOver, true);
                Buttons(gameOver.transform, gameOver.replayButton, gameOver.homeButton, gameOver.shareButton);
                scene.gameOverMenu = gameOver;
                Flip(canvas, scene.countdownView.transform);
            });
            EngineHost.RegisterScene("Survival", () =>
            {
                SceneKit.Make<LoadInitializedValue>("Load Initialized Value");
                var scene = SceneKit.Make<OnlineSurvivalSceneController>("Scene Controller");
                scene.serverCommunicate = scene.gameObject.AddComponent<OnlineSurvivalCommunicate>();
                Transform canvas = BuildMatch(scene, false);
                scene.countupView = Countup(canvas);
                scene.playerLoading = PlayerLoading(canvas);
                var gameOver = SceneKit.Make<OnlineSurvivalGameOverController>("Game Over", canvas, false);
                GameOverLabels(gameOver, true);
                Buttons(gameOver.transform, gameOver.replayButton, gameOver.homeButton, gameOver.shareButton);
                scene.gameOverMenu = gameOver;
                Flip(canvas, scene.countupView.transform);
            });
            EngineHost.RegisterScene("Friend Countdown", () =>
            {
                var scene = SceneKit.Make<OnlineFriendCountdownSceneController>("Scene Controller");
                scene.serverCommunicate = scene.gameObject.AddComponent<OnlineFriendCountdownCommunicate>();
                Transform canvas = BuildMatch(scene, true);
                // The match start sets the length again from FOnFriendCountdown's start information.
                scene.countdownView = Countdown(canvas, FOnCoreStat.CoreStats.getDurationCountdown());
                scene.countdownView.onFinish.AddListener(scene.CountdownFinished);
                var gameOver = SceneKit.Make<OnlineFriendCountdownGameOverController>("Game Over", canvas, false);
                GameOverLabels(gameOver, false);
                Buttons(gameOver.transform, gameOver.replayButton, gameOver.homeButton, gameOver.shareButton);
                scene.gameOverMenu = gameOver;
                Flip(canvas, scene.countdownView.transform);
            });
            EngineHost.RegisterScene("Friend Survival", () =>
            {
                var scene = SceneKit.Make<OnlineFriendSurvivalSceneController>("Scene Controller");
                scene.serverCommunicate = scene.gameObject.AddComponent<OnlineFriendSurvivalCommunicate>();
                Transform canvas = BuildMatch(scene, false);
                scene.countupView = Countup(canvas);
                scene.playerLoading = PlayerLoading(canvas);
                var gameOver = SceneKit.Make<OnlineFriendSurvivalGameOverController>("Game Over", canvas, false);
                GameOverLabels(gameOver, false);
                Buttons(gameOver.transform, gameOver.replayButton, gameOver.homeButton, gameOver.shareButton);
                scene.gameOverMenu = gameOver;
                Flip(canvas, scene.countupView.transform);
            });
        }

        // The parts every match scene shares; the scene controller's fields of the same names are
        // set on any of the four controllers.
        static Transform BuildMatch(MonoBehaviour scene, bool countdown)
        {
            Transform canvas = SceneKit.Make<Canvas>("Canvas").transform;

            // A dead player's bar refills when it respawns (countdown); a survival death is final.
            float refillDelay = countdown ? 2 : -1;
            SceneKit.Set(scene, "scoreLeftHand", ScoreView("Score Left Hand", canvas, refillDelay));
            SceneKit.Set(scene, "scoreRightHand", ScoreView("Score Right Hand", canvas, refillDelay));

            var scoreBar = SceneKit.Make<ScoreBarController>("Score Bar", canvas);
            scoreBar.text = SceneKit.Label("Score", scoreBar.transform, "0");

            var startMatch = SceneKit.Make<StartMatchController>("Start Match", canvas, false);
            startMatch.gameObject.AddComponent<Animator>();
            startMatch.text = SceneKit.Label("Versus", startMatch.transform);
            // The start animation's count ("3", "2", "1") is shown through ChangeText.
            startMatch.gameObject.AddComponent<ChangeText>().text = SceneKit.Label("Count", startMatch.transform);
            SceneKit.Set(scene, "startMatch", startMatch);

            GameObject barrier = SceneKit.Obj("Barrier Panel", canvas, false);
            barrier.AddComponent<Animator>();
            SceneKit.Set(scene, "barrierPanel", barrier.transform);

            // The player's hidden template, the enemy spawner and the two places that replace it,
            // as in the practice match.
            SceneKit.Set(scene, "playerPrefab", MenuScenes.PracticeMatch(canvas));

            // The chat: replaced on Awake by the layout for the player's hand.
            var chat = SceneKit.Make<OnlineChatUIUpdate>("Chat", canvas);
            chat.LeftHandChat = Resources.Load<GameObject>(Prefabs.LeftHandChat).transform;
            chat.RightHandChat = Resources.Load<GameObject>(Prefabs.RightHandChat).transform;
            return canvas;
        }

        static CountdownScoreViewController ScoreView(string name, Transform parent, float refillDelay)
        {
            var view = SceneKit.Make<CountdownScoreViewController>(name, parent, false);
            view.gameObject.AddComponent<OnlineCountdownScoreViewController>();
            foreach (string side in new[] { "player", "competitor" })
            {
                string title = side == "player" ? "Player" : "Competitor";
                SceneKit.Set(view, side + "Name", SceneKit.Label(title + " Name", view.transform));
                SceneKit.Set(view, side + "Score", SceneKit.Label(title + " Score", view.transform, "0"));
                SceneKit.Set(view, side + "Avatar", SceneKit.Make<Image>(title + " Avatar", view.transform));
                SceneKit.Set(view, title + "OnlineAvatar", SceneKit.Obj(title + " Online Avatar", view.transform).GetComponent<RectTransform>());
                SceneKit.Set(view, side + "Flag", SceneKit.Make<Image>(title + " Flag", view.transform));

                var health = SceneKit.Make<ScoreViewHealthController>(title + " Health", view.transform);
                health.refillDelay = refillDelay;
                health.topImage = SceneKit.Make<Image>("Top", health.transform);
                health.topImage.fillAmount = 1;
                health.damage = SceneKit.Make<Animator>("Damage", health.transform);
                SceneKit.Set(view, side + "Health", health);

                // Effect templates: each trigger shows a copy beside its template.
                var effects = SceneKit.Make<ScoreViewEffectController>(title + " Effects", view.transform);
                effects.die = SceneKit.Obj("Die", effects.transform).transform;
                effects.health = SceneKit.Obj("Health", effects.transform).transform;
                effects.superdamage = SceneKit.Obj("Superdamage", effects.transform).transform;
                effects.shield = SceneKit.Obj("Shield", effects.transform).transform;
                effects.freeze = SceneKit.Obj("Freeze", effects.transform).transform;
                SceneKit.Set(view, side + "Effects", effects);
            }
            return view;
        }

        static CountdownController Countdown(Transform canvas, float duration)
        {
            var countdown = SceneKit.Make<CountdownController>("Countdown", canvas);
            countdown.text = SceneKit.Label("Time", countdown.transform);
            countdown.duration = duration;
            return countdown;
        }

        static CountupController Countup(Transform canvas)
        {
            var countup = SceneKit.Make<CountupController>("Countup", canvas);
            countup.text = SceneKit.Label("Time", countup.transform);
            return countup;
        }

        // The survival bar a kill fills again.
        static LoadingController PlayerLoading(Transform canvas)
        {
            var loading = SceneKit.Make<LoadingController>("Player Loading", canvas);
            loading.Image = SceneKit.Make<Image>("Fill", loading.transform);
            return loading;
        }

        // The result screen's labels; the stranger matches also show the coins won.
        static void GameOverLabels(MonoBehaviour gameOver, bool coins)
        {
            Transform menu = gameOver.transform;
            foreach (string field in new[] { "notiticationText", "title", "time", "playerName", "playerScore", "playerHeadshot", "competitorName", "competitorScore", "competitorHeadshot" })
                SceneKit.Set(gameOver, field, SceneKit.Label(char.ToUpper(field[0]) + field.Substring(1), menu));
            if (coins)
            {
                Transform betCoin = SceneKit.Obj("Bet Coin", menu).transform;
                SceneKit.Set(gameOver, "betCoinGameObject", betCoin);
                SceneKit.Set(gameOver, "betCoin", SceneKit.Label("Coin", betCoin, "0"));
            }
            // After the result the scene no longer watches the connection: this does it.
            gameOver.gameObject.AddComponent<OnlineConnectionCheckController>();
        }

        // Replay, Home and Share, each with the click sound.
        static void Buttons(Transform menu, UnityAction replay, UnityAction home, UnityAction share)
        {
            var sound = menu.gameObject.AddComponent<SoundPlay>();
            Button("Replay Button", menu, replay, sound);
            Button("Home Button", menu, home, sound);
            Button("Share Button", menu, share, sound);
        }

        // A button calling click; listeners are added as the component's own method, so copies of
        // a prefab call their own copy.
        public static Button Button(string name, Transform parent, UnityAction click, SoundPlay sound = null)
        {
            var button = SceneKit.Make<Button>(name, parent);
            if (sound != null)
                button.onClick.AddListener(() => sound.PlaySound("Sounds/Button"));
            button.onClick.AddListener(click);
            return button;
        }

        // The layout is made for the left hand: a right-handed player gets the clock and the score
        // bar on the other side.
        static void Flip(Transform canvas, Transform clock)
        {
            var clockRect = clock.GetComponent<RectTransform>();
            var barRect = canvas.Find("Score Bar").GetComponent<RectTransform>();
            clockRect.anchoredPosition = new Vector2(150, -60);
            barRect.anchoredPosition = new Vector2(150, -140);
            var flip = canvas.gameObject.AddComponent<RectTransformPositionFlip>();
            flip.rectTransforms = new[] { clockRect, barRect };
            var rightHand = canvas.gameObject.AddComponent<RightHandDetectCallback>();
            rightHand.onRightHand = new UnityEvent();
            rightHand.onRightHand.AddListener(flip.flipAllRectTransforms);
        }
    }
}
