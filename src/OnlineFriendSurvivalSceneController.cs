/*
 * Runs one online survival match against automatic enemy stickmen. Awake sets the enemy difficulty
 * statics and picks the score view. Start spawns the player at the end of the frame, starts the
 * match countdown and a once-per-second connection check. Each kill reported to addScore raises
 * the local count, sends a headshot-weighted total to the server and, at fixed kill counts, makes
 * the enemies harder. Player death starts a 12-second real-time watchdog: gameOver cancels it and
 * shows the menu; otherwise Disconnected freezes time and shows the reconnect popup, each guarded
 * so it runs only once.
 */
using System.Linq;
using UnityEngine;

public class OnlineFriendSurvivalSceneController : MonoBehaviour
{

    /// <summary>
    /// Kill count, one per addScore call; the difficulty thresholds below compare against it, not
    /// against realScore.
    /// </summary>
    [System.NonSerialized]
    private int score;
    [System.NonSerialized]
    public bool playing = true;
    /// <summary>
    /// Headshot-weighted total (2 per headshot, 1 otherwise) that is shown and sent to the server.
    /// </summary>
    [System.NonSerialized]
    private int realScore;
    private ScoreBarInterface scoreBar;
    public Transform barrierPanel;

    private bool saveMeable = true;
    public Transform playerPrefab;

    public CountdownScoreViewController scoreView;
    public CountdownScoreViewController scoreLeftHand;
    public CountdownScoreViewController scoreRightHand;

    public LoadingController playerLoading;
    public CountupController countupView;

    [System.NonSerialized]
    public StickmanArcherCharacter player;
    [System.NonSerialized]
    public int collectedCoin;

    public static OnlineFriendSurvivalSceneController instance;

    [System.NonSerialized]
    public Transform playingStickman;

    public OnlineFriendSurvivalCommunicate serverCommunicate;

    public StartMatchController startMatch;

    public OnlineFriendSurvivalInfomation information;

    /// <summary>
    /// Kept as references so Disconnected and gameOver can stop them; the game-over watchdog is
    /// only created in Start and is started later by PlayerDie.
    /// </summary>
    System.Collections.IEnumerator CheckConnectionCoroutine;
    System.Collections.IEnumerator CheckGameOverCoroutine;

    void Awake()
    {
        instance = this;
        // Only the view for the player's chosen hand is activated and used for score updates.
        scoreView = GamePref.isLeftHand() ? scoreLeftHand : scoreRightHand;
        scoreView.gameObject.SetActive(true);

        information = new OnlineFriendSurvivalInfomation();
        // Starting enemy accuracy and fire delay; these statics are reset here on every scene load
        // and tightened by addScore at later kill counts.
        AutomaticStickmanController.perfectShotCountMin = 3;
        AutomaticStickmanController.perfectShotCountMax = 6;
        AutomaticStickmanController.shootDelay = 4.5f;
        BackgroundAudioController.i.EnableSound(false);
        ShopArmorList.UpdateWeaponTrial();
    }

    /// <summary>
    /// The flags are set before the early return, so calling this with a living archer only re-arms
    /// them. Otherwise it clones the hidden prefab next to itself at the same sibling index,
    /// assigns the current weapon's resource and routes the console's death event to onPlayerDie.
    /// </summary>
    void generatePlayer()
    {
        playerAlive = true;
        playing = true;

        if (player != null && player.archer != null && player.archer.alive)
        {
            return;
        }
        //generate player
        Transform playerParent = Instantiate(playerPrefab, playerPrefab.parent, false);
        playerParent.SetSiblingIndex(playerPrefab.GetSiblingIndex());
        StickmanUpdater newStickmanUpdater = playerParent.GetComponentInChildren<StickmanUpdater>(true);
        newStickmanUpdater.stickmanName = WeaponPref.getCurrentActiveWeapon().resourceName;


        DragConsoleController playerConsole = playerParent.GetComponentInChildren<DragConsoleController>(true);
        playerConsole.onDie.AddListener(onPlayerDie);

        // Fires once the new stickman is built: the previous player's root (two levels above it)
        // and every dead archer on the "StickmanA" layer are removed before the new stickman
        // becomes player and gets shields.
        newStickmanUpdater.onInitialized.AddListener((stickmanUpdater) =>
        {
            if (player != null)
            {
                Destroy(player.transform.parent.parent.gameObject);

                foreach (StickmanArcherController arc in FindObjectsOfType<StickmanArcherController>())
                {
                    if (!arc.alive && arc.gameObject.layer == LayerMask.NameToLayer("StickmanA"))
                    {
                        Destroy(arc.gameObject);
                    }
                }
            }
            player = newStickmanUpdater.stickman;
            StartCoroutine(addShield(newStickmanUpdater.stickman));
            firstPlayer = false;
        });

        playerParent.gameObject.SetActive(true);
        // Set immediately, while player can still point to the old stickman until onInitialized
        // fires.
        playingStickman = playerParent;
    }

    /// <summary>
    /// Applies the shield four times, each separated by 0.1 s of scaled time plus an end-of-frame
    /// wait, so the last call lands about 0.3 s after the first.
    /// </summary>
    System.Collections.IEnumerator addShield(StickmanArcherCharacter archer)
    {
        archer.addShield(true, false, 5);

        yield return new WaitForSeconds(0.1f);
        yield return new WaitForEndOfFrame();

        archer.addShield(true, false, 5);

        yield return new WaitForSeconds(0.1f);
        yield return new WaitForEndOfFrame();

        archer.addShield(true, false, 5);

        yield return new WaitForSeconds(0.1f);
        yield return new WaitForEndOfFrame();

        archer.addShield(true, false, 5);
    }

    void Start()
    {
        scoreBar = FindObjectOfType<ScoreBarController>();
        scoreBar.initValue(score);
        playing = true;

        // Scaled-time schedule: rotation turns on at 60 s and off at 120 s, each repeating every
        // 120 s, so the barrier rotates during the second minute of every two-minute cycle.
        InvokeRepeating("rotateBarrier", 60f, 120f);
        InvokeRepeating("unRotateBarrier", 120f, 120f);

        StartCoroutine(_startMatch());
        StartCoroutine(UniGOFunc.endFrameCoroutine(() =>
        {
            generatePlayer();
        }));

        CheckConnectionCoroutine = CheckConnection();
        StartCoroutine(CheckConnectionCoroutine);

        // Created but not started here; after 12 real-time seconds it treats the missing game-over
        // result as a disconnect, and real time keeps counting even with Time.timeScale at 0.
        CheckGameOverCoroutine = UniGOFunc.delayCoroutineRealtime(() =>
        {
            Debug.Log("No GameOver Disconnected");
            Disconnected();
        }, 12);
    }

    /// <summary>
    /// After the countdown completes, time runs again and the count-up clock is reset using the
    /// latency from the server's start information.
    /// </summary>
    System.Collections.IEnumerator _startMatch()
    {
        yield return new WaitForEndOfFrame();

        startMatch.startCount(() =>
        {
            Time.timeScale = 1f;
            instance.countupView.resetTime(OnlineFriendSurvivalCommunicate.instance.startInformation.latency);
        });
    }

    /// <summary>
    /// Ignored once playing is false. Example: a headshot that is the 7th kill makes score 7, adds
    /// 2 to realScore, sends headshot byte 1 and activates the barrier.
    /// </summary>
    public void addScore(StickmanArcherCharacter archer)
    {
        if (!playing) return;

        score += 1;
        scoreBar.addScore(1, new Vector2(0, 0));

        //HEADSHOT BAY GIO TANG 2 DIEM
        realScore += archer.lastHitHeadshot ? 2 : 1;

        scoreView.setPlayerScore(realScore);

        byte headshot = 0;
        if (archer.lastHitHeadshot)
            headshot = 1;
        serverCommunicate.playerTotalScore(realScore, headshot);
        

        //continue play
        playerLoading.ResetCount();


        if (archer.lastHitHeadshot)
            OnlineFriendSurvivalInfomation.i.playerHeadshot++;
        OnlineFriendSurvivalInfomation.i.playerScore = realScore;
        OnlineFriendSurvivalInfomation.i.playerKill++;

        // Because score grows by exactly one per call, each equality threshold below fires at most
        // once per match.
        if(score == 4)
        {
            foreach (AutomaticSpawnController spawn in FindObjectsOfType<AutomaticSpawnController>())
            {
                spawn.isStickmanMove = true;
            }
        }

        //barrier activate happen in 7th kills
        if(score == 7)
        {
            barrierPanel.gameObject.SetActive(true);
        }

        if (score == 12)
        {
            // The hidden prefab is given movement too, so any later clone instantiated from it
            // carries the MovableObject component.
            moveStickarcher(player.GetComponentInParent<StickmanUpdater>());
            moveStickarcher(playerPrefab.GetComponentInChildren<StickmanUpdater>(true));
        }

        // Enemy perfect-shot range narrows at 4, 10, 15 and 20 kills, reaching exactly one at 20.
        if (score == 4)
        {
            AutomaticStickmanController.perfectShotCountMin = 2;
            AutomaticStickmanController.perfectShotCountMax = 4;
        }

        if (score == 10)
        {
            AutomaticStickmanController.perfectShotCountMin = 1;
            AutomaticStickmanController.perfectShotCountMax = 3;
        }

        if (score == 15)
        {
            AutomaticStickmanController.perfectShotCountMin = 1;
            AutomaticStickmanController.perfectShotCountMax = 2;
        }
        //one player stickman, can't miss
        if (score == 20)
        {
            AutomaticStickmanController.perfectShotCountMin = 1;
            AutomaticStickmanController.perfectShotCountMax = 1;
        }

        // Enemy shooting delay drops from 4.5 s to 3.5 s at 10 kills and to 3.0 s at 30.
        if (score == 10)
        {
            AutomaticStickmanController.shootDelay = 3.5f;
        }

        if (score == 30)
        {
            AutomaticStickmanController.shootDelay = 3.0f;
        }

        //Stickman Super, super super fast, damn difficult
        if (score == 50)
        {
            stickmanSuperHealth();
        }

        if (score == 60)
        {
            stickmanSuperHealth();
        }

        if(score == 20)
        {
            twoStickman();
        }
    }

    int[] _rewardScorePoints;
    /// <summary>
    /// Built lazily once per controller and then fixed. Entry 0 is -1, entry 1 is drawn from 11 to
    /// 29, and each later entry i is drawn from max(entry1 + 15, (i - 1) * 30) up to i * 30
    /// exclusive. Example with entry1 = 20: i = 2 gives a range of 35 to 59, and i = 3 gives 60 to
    /// 89.
    /// </summary>
    int[] rewardScorePoints
    {
        get{
        if (_rewardScorePoints == null)
        {
            //0 A
            //1 B 11-30
            //2.. x30 -> (x30) + random(10,30)
            _rewardScorePoints = new int[51];

            _rewardScorePoints[0] = -1;
            _rewardScorePoints[1] = Random.Range(11, 30);

            for (int i = 2; i < _rewardScorePoints.Length; i++)
            {
                _rewardScorePoints[i] = Random.Range(Mathf.Max(_rewardScorePoints[1] + 15, (i - 1) * 30), i * 30);
            }
        }

        return _rewardScorePoints;
    }
    }

    /// <summary>
    /// Linear search over the 51 reward thresholds.
    /// </summary>
    public bool hasReward(int score)
    {
        return rewardScorePoints.Contains(score);
    }

    public int getCurrentPlayingScore()
    {
        return score;
    }

    /// <summary>
    /// Adds ping-pong motion at speed 120 between points under the sibling "StickmanMovePoint",
    /// whose x is first aligned to the stickman's current x while keeping its y and z. Motion stops
    /// when that stickman dies.
    /// </summary>
    void moveStickarcher(StickmanUpdater player)
    {
        MovableObject stickmanMove = player.gameObject.AddComponent<MovableObject>();
        stickmanMove.speed = 120f;
        stickmanMove.loopType = iTween.LoopType.pingPong;
        Transform movePointInfo = player.transform.parent.Find("StickmanMovePoint");
        movePointInfo.position = new Vector3(player.transform.position.x, movePointInfo.position.y, movePointInfo.position.z);
        stickmanMove.points = movePointInfo;
        player.onDie.AddListener(() => { stickmanMove.stopMove(); });
    }

    /// <summary>
    /// Sends health as a fraction plus a type code from 0 to 3; a type not listed keeps code 0.
    /// Example: 30 of 100 health after a headshot sends 0.3 and 1.
    /// </summary>
    public void playerHealthChange(float currentHealth, float maximumHealth, StickmanArcherCharacter.HealthChangeType healthChangeType)
    {
        byte healthChangeTypeByte = 0;

        switch (healthChangeType)
        {
            case StickmanArcherCharacter.HealthChangeType.damage:
                healthChangeTypeByte = 0;
                break;
            case StickmanArcherCharacter.HealthChangeType.headshot:
                healthChangeTypeByte = 1;
                break;
            case StickmanArcherCharacter.HealthChangeType.boom:
                healthChangeTypeByte = 2;
                break;
            case StickmanArcherCharacter.HealthChangeType.buffHealth:
                healthChangeTypeByte = 3;
                break;
        }

        serverCommunicate.playerHealth(currentHealth / maximumHealth, healthChangeTypeByte);
    }

    [System.NonSerialized]
    public bool playerAlive;
    /// <summary>
    /// playerAlive is always cleared, but the watchdog only starts on the first death while
    /// playing.
    /// </summary>
    public void onPlayerDie()
    {
        playerAlive = false;
        if (!playing)
        {
            return;
        }
        Debug.Log("Player die");
        playing = false;
        PlayerDie();
    }



    /// <summary>
    /// Runs the action after the given delay in scaled seconds.
    /// </summary>
    System.Collections.IEnumerator delayCoroutine(System.Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action();
    }

    bool firstPlayer = true;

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

    public void shareButton()
    {
        GlobalFunction.onePlayerShareScore();
    }

    public void backButton()
    {
        OnlineFriendSurvivalCommunicate.instance.playerExit();
        OnlineSceneManager.loadFriendPlay();
    }

    /// <summary>
    /// Polls every real-time second, calls Disconnected on the first failed check, then ends.
    /// </summary>
    System.Collections.IEnumerator CheckConnection()
    {
        while (true)
        {
            yield return new WaitForSecondsRealtime(1);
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
    /// Runs once. It marks play over, tells the server the player left, removes the communication
    /// component, freezes time and stops both watchdogs.
    /// </summary>
    public void Disconnected()
    {
        if (ShowDisconnected)
            return;
        ShowDisconnected = true;

        playing = false;
        serverCommunicate.playerExit();
        Destroy(serverCommunicate);
        Time.timeScale = 0f;

        OnlineGameplayReconnectController.ShowPopup();

        StopCoroutine(CheckConnectionCoroutine);
        StopCoroutine(CheckGameOverCoroutine);
    }

    /// <summary>
    /// Starts the watchdog, which gameOver or Disconnected can still stop before its 12 seconds
    /// elapse.
    /// </summary>
    public void PlayerDie()
    {
        StartCoroutine(CheckGameOverCoroutine);
    }

    public OnlineFriendSurvivalGameOverController gameOverMenu;


    bool gameOvered = false;

    /// <summary>
    /// Static so the result stays readable through the class after it is set.
    /// </summary>
    public static FOnFriendSurvival.SurvivalFinishInformation gameOverInfo;

    /// <summary>
    /// First result only. It stops play and both watchdogs, so a game-over that arrives after death
    /// prevents the disconnect path, then freezes the count-up and shows the menu at once.
    /// </summary>
    public void gameOver(FOnFriendSurvival.SurvivalFinishInformation info)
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

    /// <summary>
    /// Waits in real time, so it still completes while Time.timeScale is 0.
    /// </summary>
    System.Collections.IEnumerator showGameOverMenu(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        showGameOverMenu();
    }

    void showGameOverMenu()
    {
        gameOverMenu.gameObject.SetActive(true);
    }

    /// <summary>
    /// Resolves the name as a path under each canvas in turn and returns the first match, or null
    /// if no canvas has it.
    /// </summary>
    public Transform find(string name)
    {
        Canvas[] canvases = FindObjectsOfType<Canvas>();
        foreach(Canvas canvas in canvases)
        {
            Transform foundObj = canvas.transform.Find(name);
            if (foundObj != null)
                return foundObj;
        }
        return null;
    }

    /// <summary>
    /// Stops at the first spawner whose superHealth returns true, so each call gives super health
    /// to at most one spawner.
    /// </summary>
    void stickmanSuperHealth()
    {
        foreach(AutomaticSpawnController spawner in FindObjectsOfType<AutomaticSpawnController>())
        {
            if (spawner.superHealth())
                break;
        }
    }

    bool usedTwoStickman = false;

    /// <summary>
    /// Runs once per match. It copies the first spawner found into "TwoAutomaticStickman",
    /// duplicates that copy, and lays out each copy from a placeholder child. The copy takes child
    /// 1 and the duplicate takes child 0. It then marks the parent's name and removes the original
    /// spawner and both placeholders.
    /// </summary>
    void twoStickman()
    {
        if (usedTwoStickman)
            return;
        usedTwoStickman = true;

        Transform twoStickman = GameObject.Find("TwoAutomaticStickman").transform;

        if (twoStickman == null)
            return;

        AutomaticSpawnController rightSpawner = FindObjectOfType<AutomaticSpawnController>();

        AutomaticSpawnController twoHandSpawner = cloneSpawner(rightSpawner);
        twoHandSpawner.transform.SetParent(twoStickman);
        // The duplicate is made after the reparenting, so it starts under the same parent as the
        // copy.
        AutomaticSpawnController leftSpawner = Instantiate(twoHandSpawner.transform, twoHandSpawner.transform.parent, false).GetComponent<AutomaticSpawnController>();

        //auto reverse
        RectTransform rightHead = twoStickman.GetChild(0).GetComponent<RectTransform>();
        RectTransform leftHead = twoStickman.GetChild(1).GetComponent<RectTransform>();

        updateSameSize(leftHead, twoHandSpawner.transform);
        updateSameSize(rightHead, leftSpawner.transform);
        twoStickman.name = twoStickman.name + "[Updated]";

        // The component goes away now, while its GameObject lingers for 10 seconds before
        // destruction.
        Destroy(rightSpawner.gameObject, 10);
        Destroy(rightSpawner);

        Destroy(rightHead.gameObject);
        Destroy(leftHead.gameObject);
    }

    /// <summary>
    /// Builds a new RectTransform object and copies only the first two children of the source and
    /// its AutomaticSpawnController component onto it. The copies are renamed to the source names
    /// because Instantiate adds a "(Clone)" suffix.
    /// </summary>
    AutomaticSpawnController cloneSpawner(AutomaticSpawnController spawner)
    {
        GameObject spawnerObject = new GameObject();
        spawnerObject.name = spawner.name;
        spawnerObject.AddComponent<RectTransform>();
        //I don't know why i need to do this
        Transform head = Instantiate(spawner.transform.GetChild(0), spawnerObject.transform, false);
        Transform foot = Instantiate(spawner.transform.GetChild(1), spawnerObject.transform, false);

        //but i will rename back
        head.name = spawner.transform.GetChild(0).name;
        foot.name = spawner.transform.GetChild(1).name;

        return UniGOFunc.CopyComponent<AutomaticSpawnController>(spawner, spawnerObject.gameObject);
    }

    /// <summary>
    /// Anchors and offsets are copied only when the source has a RectTransform. World position,
    /// local rotation and local scale are always copied.
    /// </summary>
    static void updateSameSize(Transform original, Transform newTransform)
    {
        RectTransform originalRect = original.GetComponent<RectTransform>();
        RectTransform newTransformRect = newTransform.GetComponent<RectTransform>();

        //2D
        if (originalRect != null)
        {
            newTransformRect.offsetMax = originalRect.offsetMax;
            newTransformRect.offsetMin = originalRect.offsetMin;

            newTransformRect.anchorMin = originalRect.anchorMin;
            newTransformRect.anchorMax = originalRect.anchorMax;
        }

        newTransform.position = original.position;
        newTransform.localRotation = original.localRotation;
        newTransform.localScale = original.localScale;
    }
}
