/*
 * Runs one online survival match on the client: it spawns the player's archer, counts kills,
 * reports score and health to the server and raises enemy difficulty at fixed kill counts. Start
 * builds the score bar, schedules barrier rotation, starts the countdown and first spawn, and
 * launches a once-a-second connection check. A player death starts a delayed check that treats a
 * missing server game over as a disconnect. gameOver and Disconnected each run once, stop both
 * checks and end play through the shared playing flag.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class OnlineSurvivalSceneController : MonoBehaviour
{

    public static OnlineSurvivalSceneController instance;

    /// <summary>
    /// Kill count, one per kill whatever the hit; every difficulty threshold in addScore compares
    /// against it.
    /// </summary>
    [NonSerialized]
    private int score = 0;
    /// <summary>
    /// Points sent to the server, 2 per headshot kill and 1 otherwise: three kills with one
    /// headshot give score 3 and realScore 4.
    /// </summary>
    [NonSerialized]
    private int realScore = 0;
    ScoreBarInterface scoreBar;
    public Transform barrierPanel;
    public Transform playerPrefab;
    public CountdownScoreViewController scoreView;
    public CountdownScoreViewController scoreLeftHand;
    public CountdownScoreViewController scoreRightHand;
    public LoadingController playerLoading;
    public CountupController countupView;

    [NonSerialized]
    public StickmanArcherCharacter player;
    [NonSerialized]
    public int collectedCoin = 0;
    [NonSerialized]
    public Transform playingStickman;
    [NonSerialized]
    public bool playerAlive = false;

    public OnlineSurvivalCommunicate serverCommunicate;
    public StartMatchController startMatch;

    public OnlineSurvivalInfomation information;
    bool saveMeable = true;
    IEnumerator CheckConnectionCoroutine;
    IEnumerator CheckGameOverCoroutine;

    void Awake()
    {
        instance = this;
        scoreView = GamePref.isLeftHand() ? scoreLeftHand : scoreRightHand;
        scoreView.gameObject.SetActive(true);
        information = new OnlineSurvivalInfomation();
        // Static settings keep their values across scene loads, so each match resets them here to
        // the starting level that addScore later tightens.
        AutomaticStickmanController.perfectShotCountMin = 3;
        AutomaticStickmanController.perfectShotCountMax = 6;
        AutomaticStickmanController.shootDelay = 4.5f;
        BackgroundAudioController.i.EnableSound(false);
        ShopArmorList.UpdateWeaponTrial();
    }

    [NonSerialized]
    public bool playing = true;

    [NonSerialized]
    bool firstPlayer = true;

    /// <summary>
    /// Flags are set before the early return, so with a living archer this only re-arms play.
    /// Otherwise a copy of the inactive prefab is made beside it, named after the equipped weapon,
    /// with its death routed to onPlayerDie.
    /// </summary>
    void generatePlayer()
    {
        playerAlive = true;
        playing = true;
        if (this.player != null && this.player.archer != null && this.player.archer.alive)
        {
            return;
        }

        Transform newPlayer = Instantiate<Transform>(playerPrefab, playerPrefab.parent, false);
        newPlayer.SetSiblingIndex(playerPrefab.GetSiblingIndex());
        var stickmanUpdater = newPlayer.GetComponentInChildren<StickmanUpdater>(true);
        stickmanUpdater.stickmanName = WeaponPref.getCurrentActiveWeapon().resourceName;
        var dragConsole = newPlayer.GetComponentInChildren<DragConsoleController>(true);
        dragConsole.onDie.AddListener(onPlayerDie);
        // The old player is removed only when the replacement reports it is initialized, together
        // with dead archers left on the StickmanA layer.
        stickmanUpdater.onInitialized.AddListener((updater)=>{
            if(player != null)
            {
                Destroy(player.transform.parent.parent.gameObject);
                foreach (var stickman in FindObjectsOfType<StickmanArcherController>())
                {
                    if (!stickman.alive && stickman.gameObject.layer == LayerMask.NameToLayer("StickmanA"))
                        Destroy(stickman.gameObject);
                }
            }
            player = stickmanUpdater.stickman;
            StartCoroutine(addShield(stickmanUpdater.stickman));
            firstPlayer = false;
        });
        newPlayer.gameObject.SetActive(true);
        playingStickman = newPlayer;
    }

    IEnumerator addShield(StickmanArcherCharacter archer)
    {
        archer.addShield(true, false, 5f);
        yield return new WaitForSeconds(0.1f);
        yield return new WaitForEndOfFrame();
        archer.addShield(true, false, 5f);
        yield return new WaitForSeconds(0.1f);
        yield return new WaitForEndOfFrame();
        archer.addShield(true, false, 5f);
        yield return new WaitForSeconds(0.1f);
        yield return new WaitForEndOfFrame();
        archer.addShield(true, false, 5f);
    }

    void Start()
    {
        scoreBar = FindObjectOfType<ScoreBarController>();
        scoreBar.initValue(score);
        playing = true;
        // Barrier alternates in scaled time: Rotate goes on at 60 s, 180 s, 300 s and off at 120
        // s, 240 s.
        InvokeRepeating("rotateBarrier", 60f, 120f);
        InvokeRepeating("unRotateBarrier", 120f, 120f);

        //sinh nguoi choi
        StartCoroutine(_startMatch());
        StartCoroutine(UniGOFunc.endFrameCoroutine(() =>
        {
            generatePlayer();
        }));
        CheckConnectionCoroutine = CheckConnection();
        StartCoroutine(CheckConnectionCoroutine);

        // Only built here; PlayerDie starts it. It calls Disconnected after a real-time delay of
        // 12 unless gameOver or Disconnected stops it first.
        CheckGameOverCoroutine = UniGOFunc.delayCoroutineRealtime(() =>
        {
            Debug.Log("No GameOver Disconnected");
            Disconnected();
        }, 12);
    }

    /// <summary>
    /// Starts the pre-match countdown after the first frame ends; when it completes, time scale
    /// returns to 1 and the match timer is reset using the server's start latency.
    /// </summary>
    IEnumerator _startMatch()
    {
        yield return new WaitForEndOfFrame();
        startMatch.startCount(() =>
        {
            Time.timeScale = 1f;
            instance.countupView.resetTime(OnlineSurvivalCommunicate.instance.startInformation.latency);
        });
    }

    /// <summary>
    /// Ignored once play has stopped. Because score rises by exactly one per call, each equality
    /// check below fires at most once per match.
    /// </summary>
    public void addScore(StickmanArcherCharacter archer)
    {
        if (!playing)
            return;
        score++;

        scoreBar.addScore(1, new Vector2(0, 0));

        int scoreAdd = archer.lastHitHeadshot ? 2 : 1;
        realScore += scoreAdd;
        scoreView.setPlayerScore(realScore);
        byte hit_type = 0;
        if (archer.lastHitHeadshot)
            hit_type = 1;
        serverCommunicate.playerTotalScore(realScore, hit_type);
        playerLoading.ResetCount();

        if(archer.lastHitHeadshot)
            OnlineSurvivalInfomation.i.playerHeadshot++;

        OnlineSurvivalInfomation.i.playerScore = realScore;
        OnlineSurvivalInfomation.i.playerKill++;

        // Kill 4 lets spawned stickmen move, kill 7 shows the barrier panel, kill 12 sets the
        // player's archer moving.
        if (score == 4)
        {
            foreach (var spawner in FindObjectsOfType<AutomaticSpawnController>())
            {
                spawner.isStickmanMove = true;
            }
        }
        else if (score == 7)
        {
            barrierPanel.gameObject.SetActive(true);
        }
        else if (score == 12)
        {
            moveStickarcher(player.GetComponentInParent<StickmanUpdater>());
            // The prefab gets it too; Instantiate copies components, so archers respawned later
            // already carry the MovableObject.
            moveStickarcher(playerPrefab.GetComponentInChildren<StickmanUpdater>(true));
        }

        // Enemy perfect-shot range goes from 3–6 to 2–4, 1–3, 1–2 and 1–1 at kills 4, 10, 15 and
        // 20.
        if (score == 4)
        {
            AutomaticStickmanController.perfectShotCountMin = 2;
            AutomaticStickmanController.perfectShotCountMax = 4;
        }
        else if (score == 10)
        {
            AutomaticStickmanController.perfectShotCountMin = 1;
            AutomaticStickmanController.perfectShotCountMax = 3;
        }
        else if (score == 15)
        {
            AutomaticStickmanController.perfectShotCountMin = 1;
            AutomaticStickmanController.perfectShotCountMax = 2;
        }
        else if (score == 20)
        {
            AutomaticStickmanController.perfectShotCountMin = 1;
            AutomaticStickmanController.perfectShotCountMax = 1;
        }
        // Enemy shoot delay drops from 4.5 to 3.5 at kill 10 and to 3 at kill 30.
        if (score == 10)
        {
            AutomaticStickmanController.shootDelay = 3.5f;
        }
        else if (score == 30)
        {
            AutomaticStickmanController.shootDelay = 3f;
        }
        if (score == 50)
            stickmanSuperHealth();
        if (score == 60)
            stickmanSuperHealth();
        if (score == 20)
            twoStickman();
    }

    int[] _rewardScorePoints;
    /// <summary>
    /// Built on first use and then fixed. Slot 0 is -1, which no score reaches, and slot 1 is
    /// random in 11–29. Slot i is random in [max(slot 1 + 15, (i − 1)·30), i·30), so slot 1 = 20
    /// gives slot 2 in 35–59 and slot 3 in 60–89.
    /// </summary>
    private int[] rewardScorePoints
    {
        get
        {
            if (_rewardScorePoints == null)
            {
                _rewardScorePoints = new int[51];
                _rewardScorePoints[0] = -1;
                _rewardScorePoints[1] = UnityEngine.Random.Range(11, 30);
                for (int i = 2; i < _rewardScorePoints.Length; i++)
                {
                    _rewardScorePoints[i] = UnityEngine.Random.Range(Mathf.Max(_rewardScorePoints[1] + 15, (i - 1) * 30), i * 30);
                }
            }
            return _rewardScorePoints;
        }
    }

    public bool hasReward(int score)
    {
        return rewardScorePoints.Contains(score);
    }


    public int getCurrentPlayingScore()
    {
        return score;
    }

    /// <summary>
    /// Adds a ping-pong MovableObject at speed 120 over the StickmanMovePoint object beside the
    /// updater. It first moves that object to the archer's x while keeping its y and z, and
    /// movement stops when the updater's onDie fires.
    /// </summary>
    void moveStickarcher(StickmanUpdater player)
    {
        MovableObject stickmanMove = player.gameObject.AddComponent<MovableObject>();
        stickmanMove.speed = 120f;
        stickmanMove.loopType = iTween.LoopType.pingPong;
        Transform points = player.transform.parent.Find("StickmanMovePoint");
        points.position = new Vector3(player.transform.position.x, points.position.y, points.position.z);
        stickmanMove.points = points;
        player.onDie.AddListener(() =>{
            stickmanMove.stopMove();
        });
    }

    /// <summary>
    /// Sends health as a fraction, e.g. 30 of 120 sends 0.25, with damage 0, headshot 1, boom 2,
    /// buffHealth 3; any other change type goes as 0.
    /// </summary>
    public void playerHealthChange(float currentHealth, float maximumHealth, StickmanArcherCharacter.HealthChangeType healthChangeType)
    {
        byte hit_type = 0;
        switch (healthChangeType)
        {
            case StickmanArcherCharacter.HealthChangeType.damage:
                hit_type = 0;
                break;
            case StickmanArcherCharacter.HealthChangeType.headshot:
                hit_type = 1;
                break;
            case StickmanArcherCharacter.HealthChangeType.boom:
                hit_type = 2;
                break;
            case StickmanArcherCharacter.HealthChangeType.buffHealth:
                hit_type = 3;
                break;
        }
        serverCommunicate.playerHealth(currentHealth / maximumHealth, hit_type);
    }

    /// <summary>
    /// playerAlive is cleared on every death, but the rest runs only while playing, so a death
    /// after a disconnect or game over starts no game-over wait.
    /// </summary>
    public void onPlayerDie()
    {
        playerAlive = false;
        if (!playing)
            return;
        Debug.Log("Player die");
        playing = false;
        PlayerDie();
    }

    private IEnumerator delayCoroutine(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action();
    }

    public void rotateBarrier()
    {
        barrierPanel.GetComponent<Animator>().SetBool("Rotate", true);
    }

    public void unRotateBarrier()
    {
        barrierPanel.GetComponent<Animator>().SetBool("Rotate", false);
    }

    public void toStartMenu()
    {
        SceneManager.startMenu();
    }

    public void resetGame()
    {
        SceneManager.resetCurrentScene();
    }

    /// <summary>
    /// Real-time waits keep polling while timeScale is 0; the first failed check disconnects and
    /// ends the loop.
    /// </summary>
    IEnumerator CheckConnection()
    {
        while (true)
        {
            yield return new WaitForSecondsRealtime(1f);
            if (!OnlineCommunicateLoginController.IsConnecting())
            {
                Debug.Log("No Internet Disconnected");
                Disconnected();
                break;
            }
        }
    }

    bool ShowDisconnected = false;
    /// <summary>
    /// Runs at most once. Half the bet is refunded rounded up (15 returns 8) and then zeroed. The
    /// server is then told the player left, its communicator is destroyed, time is frozen and the
    /// reconnect popup is shown.
    /// </summary>
    public void Disconnected()
    {
        if (ShowDisconnected)
            return;
        ShowDisconnected = true;
        playing = false;
        GamePref.addCoin(Mathf.CeilToInt(OnlineLoadingCommunicate.betCoin / 2f));
        OnlineLoadingCommunicate.betCoin = 0;
        serverCommunicate.playerExit();
        Destroy(serverCommunicate);
        Time.timeScale = 0f;
        OnlineGameplayReconnectController.ShowPopup();
        StopCoroutine(CheckConnectionCoroutine);
        StopCoroutine(CheckGameOverCoroutine);
    }

    public void PlayerDie()
    {
        StartCoroutine(CheckGameOverCoroutine);
    }

    public OnlineSurvivalGameOverController gameOverMenu;
    bool gameOvered = false;
    public static FOnSurvival.SurvivalFinishInformation gameOverInfo;

    /// <summary>
    /// Runs once per match: stops play, both checks and the match timer, keeps info in the static
    /// field for other code and opens the menu at once.
    /// </summary>
    public void gameOver(FOnSurvival.SurvivalFinishInformation info)
    {
        if (gameOvered)
            return;
        gameOvered = true;
        playing = false;
        StopCoroutine(CheckConnectionCoroutine);
        StopCoroutine(CheckGameOverCoroutine);
        gameOverInfo = info;
        countupView.stopCount();
        showGameOverMenu();
    }

    private System.Collections.IEnumerator showGameOverMenu(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        showGameOverMenu();
    }

    void showGameOverMenu()
    {
        gameOverMenu.gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns the first Transform.Find hit, a direct child name or slash path, across canvases in
    /// no defined order, or null.
    /// </summary>
    public Transform find(string name)
    {
        foreach (var canvas in FindObjectsOfType<Canvas>())
        {
            var target = canvas.transform.Find(name);
            if (target != null)
                return target;
        }
        return null;
    }

    /// <summary>
    /// Stops at the first spawner whose superHealth returns true, so one call boosts at most one
    /// spawner.
    /// </summary>
    private void stickmanSuperHealth()
    {
        foreach (var spawner in FindObjectsOfType<AutomaticSpawnController>())
        {
            if (spawner.superHealth())
                return;
        }
    }

    bool usedTwoStickman = false;
    /// <summary>
    /// Runs at most once, as the flag is set first. The spawner is cloned under
    /// TwoAutomaticStickman and duplicated, and the two take the layouts of children 1 and 0, which
    /// are then destroyed. The old spawner loses its component now and its object after 10 seconds.
    /// </summary>
    private void twoStickman()
    {
        if (usedTwoStickman)
            return;
        usedTwoStickman = true;
        Transform front = GameObject.Find("TwoAutomaticStickman").transform;
        if (front == null)
            return;
        AutomaticSpawnController spawner = FindObjectOfType<AutomaticSpawnController>();
        AutomaticSpawnController newSpawner = cloneSpawner(spawner);
        newSpawner.transform.SetParent(front);
        AutomaticSpawnController copySpawner = Instantiate(newSpawner.transform, newSpawner.transform.parent, false).GetComponent<AutomaticSpawnController>();
        RectTransform staticTarget = front.GetChild(0).GetComponent<RectTransform>();
        RectTransform movableTarget = front.GetChild(1).GetComponent<RectTransform>();
        updateSameSize(movableTarget, newSpawner.transform);
        updateSameSize(staticTarget, copySpawner.transform);
        front.name = front.name + "[Updated]";
        Destroy(spawner.gameObject, 10f);
        Destroy(spawner);
        Destroy(staticTarget.gameObject);
        Destroy(movableTarget.gameObject);
    }

    /// <summary>
    /// Requires at least two children on the spawner. Names are restored after Instantiate, which
    /// appends "(Clone)".
    /// </summary>
    private AutomaticSpawnController cloneSpawner(AutomaticSpawnController spawner)
    {
        GameObject holder = new GameObject();
        holder.name = spawner.name;
        holder.AddComponent<RectTransform>();
        Transform first = Instantiate(spawner.transform.GetChild(0), holder.transform, false);
        Transform second = Instantiate(spawner.transform.GetChild(1), holder.transform, false);
        first.name = spawner.transform.GetChild(0).name;
        second.name = spawner.transform.GetChild(1).name;
        var component = UniGOFunc.CopyComponent<AutomaticSpawnController>(spawner, holder);
        return component;
    }

    /// <summary>
    /// Anchors and offsets are copied only when the source has a RectTransform; world position,
    /// local rotation and scale always are.
    /// </summary>
    private static void updateSameSize(Transform original, Transform newTransform)
    {
        RectTransform rectTf = original.GetComponent<RectTransform>();
        RectTransform rectTf2 = newTransform.GetComponent<RectTransform>();
        if (rectTf != null)
        {
            rectTf2.offsetMax = rectTf.offsetMax;
            rectTf2.offsetMin = rectTf.offsetMin;
            rectTf2.anchorMin = rectTf.anchorMin;
            rectTf2.anchorMax = rectTf.anchorMax;
        }
        newTransform.position = original.position;
        newTransform.localRotation = original.localRotation;
        newTransform.localScale = original.localScale;
    }

    public void shareButton()
    {
        GlobalFunction.onePlayerShareScore();
    }

    public void backButton()
    {
        OnlineSurvivalCommunicate.instance.playerExit();
        OnlineSceneManager.loadSelectMode();
    }
}
