/*
 * Runs one timed friend match on the client: it spawns and respawns the player's archer, counts
 * kills, reports score and health to the server, and raises the bot archers' difficulty at fixed
 * kill counts. Awake resets shared tuning and picks the score view; Start builds the score bar,
 * sets up the barrier timers, and begins both the match countdown and the connection check. Play
 * ends through Disconnected or gameOver. Each of them runs only once, sets playing to false (which
 * blocks addScore and respawns), and stops both watcher coroutines. The result is stored in a
 * static field for the game-over menu.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class OnlineFriendCountdownSceneController : MonoBehaviour {

    /// <summary>
    /// Counts kills, one per addScore call, and drives the difficulty thresholds. realScore is the
    /// score sent to the server and shown on screen.
    /// </summary>
    [System.NonSerialized] public int score = 0;

    /// <summary>
    /// A headshot kill adds 2 and any other kill adds 1, so kills scored as normal, headshot,
    /// normal give 1, 3, 4.
    /// </summary>
    [System.NonSerialized] public int realScore = 0;

    ScoreBarInterface scoreBar;

    public Transform barrierPanel;

    public Transform playerPrefab;

    public CountdownScoreViewController scoreView;

    public CountdownScoreViewController scoreLeftHand;
    public CountdownScoreViewController scoreRightHand;

    public CountdownController countdownView;

    [System.NonSerialized] public StickmanArcherCharacter player;

    [System.NonSerialized] public int collectedCoin = 0;

    public static OnlineFriendCountdownSceneController instance;

    [System.NonSerialized] public Transform playingStickman;

    public OnlineFriendCountdownCommunicate serverCommunicate;

    public StartMatchController startMatch;

    public OnlineFriendCountdownInformation information;

    void Awake() {
        // This is set in Awake so that other objects can reach the controller from their own
        // Start.
        instance = this;

        scoreView = GamePref.isLeftHand() ? scoreLeftHand : scoreRightHand;
        scoreView.gameObject.SetActive(true);

        information = new OnlineFriendCountdownInformation();

        // These are static settings, so they keep the last match's values until reset here. Each
        // match starts again from 3–6 perfect shots and a 4.5 second delay.
        AutomaticStickmanController.perfectShotCountMin = 3;
        AutomaticStickmanController.perfectShotCountMax = 6;
        AutomaticStickmanController.shootDelay = 4.5f;

        BackgroundAudioController.i.EnableSound(false);

        // Runs in Awake, before generatePlayer reads the current weapon at the end of the first
        // frame. An expired trial is therefore reverted before the archer is built.
        ShopArmorList.UpdateWeaponTrial();
    }

    IEnumerator CheckConnectionCoroutine;
    IEnumerator CheckGameOverCoroutine;

    /// <summary>
    /// Lazily filled, once per controller, with kill counts that carry a reward.
    /// </summary>
    int[] _rewardScorePoints;
    int[] rewardScorePoints {
        get {
            if (_rewardScorePoints == null) {
                // Slot 0 is -1, which no kill count can match. Slot 1 is 11 to 29, because the int
                // Random.Range excludes its maximum. Each later slot i falls in [(i-1)*30, i*30)
                // and is at least 15 above slot 1. If slot 1 is 20, slot 2 is 35–59 and slot 3 is
                // 60–89; if slot 1 is 29, slot 2 is 44–59.
                _rewardScorePoints = new int[51];
                _rewardScorePoints[0] = -1;
                _rewardScorePoints[1] = Random.Range(11, 30);
                for (int i = 2; i < _rewardScorePoints.Length; i++) {
                    _rewardScorePoints[i] = Random.Range(Mathf.Max(_rewardScorePoints[1]+15, (i-1)*30), (i)*30);
                }
            }
            return _rewardScorePoints;
        }
    }

    [System.NonSerialized] public bool playerAlive;

    /// <summary>
    /// Marks the player alive and play as running. A new archer is spawned only when there is no
    /// living one.
    /// </summary>
    void generatePlayer() {
        playerAlive = true;
        playing = true;

        if (player != null && player.archer != null && player.archer.alive) {
            return;
        }

        // Clones the template under the same parent and at the same sibling index, so the copy
        // draws in the template's place. The clone, not the template, is activated.
        Transform playerNormal = Instantiate(playerPrefab, playerPrefab.parent, false);
        playerNormal.SetSiblingIndex(playerPrefab.GetSiblingIndex());
        StickmanUpdater newStickmanUpdater = playerNormal.GetComponentInChildren<StickmanUpdater>(true);

        newStickmanUpdater.stickmanName = WeaponPref.getCurrentActiveWeapon().resourceName;

        playerNormal.GetComponentInChildren<DragConsoleController>(true).onDie.AddListener(onPlayerDie);
        // The previous archer is removed only once the new one has been built. Its holder two
        // levels up is destroyed, along with any dead archers left on the StickmanA layer.
        newStickmanUpdater.onInitialized.AddListener((StickmanUpdater stickmanUpdater)=>{
            if (player != null)
            {
                Destroy(player.transform.parent.parent.gameObject);

                foreach (StickmanArcherController item in FindObjectsOfType<StickmanArcherController>())
                {
                    if (!item.alive && item.gameObject.layer == LayerMask.NameToLayer("StickmanA"))
                    {
                        Destroy(item.gameObject);
                    }
                }
            }

            player = newStickmanUpdater.stickman;
            // The first archer of the match gets no spawn shield; every respawned one does.
            if (!firstPlayer)
            {
                StartCoroutine(addShield(newStickmanUpdater.stickman));
            }
            firstPlayer = false;
        });

        playerNormal.gameObject.SetActive(true);

        playingStickman = playerNormal;
    }

    bool firstPlayer = true;

    /// <summary>
    /// Each call resets a shield that has dropped below 5 seconds back to 5. The four calls about
    /// 0.1 scaled seconds apart keep the shield going until roughly 5 seconds after the last one.
    /// With timeScale at 0 the waits never finish.
    /// </summary>
    IEnumerator addShield(StickmanArcherCharacter archer)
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

    // Start is called before the first frame update
    void Start() {

        scoreBar = FindObjectOfType<ScoreBarController>();
        scoreBar.initValue(score);

        playing = true;

        // Both timers run in scaled time. The barrier is rotated from 60 to 120 seconds, then from
        // 180 to 240, and so on.
        InvokeRepeating("rotateBarrier", 60, 120);
        InvokeRepeating("unRotateBarrier", 120, 120);

        StartCoroutine(_startMatch());

        // The player is spawned at the end of the first frame, after every object's Start has run.
        StartCoroutine(UniGOFunc.endFrameCoroutine(()=>{
            generatePlayer();
        }));

        CheckConnectionCoroutine = CheckConnection();
        StartCoroutine(CheckConnectionCoroutine);

        // This coroutine is only created here and is started by CountdownFinished. Unless gameOver
        // or Disconnected stops it first, its delayed action treats the missing result as a
        // disconnect.
        CheckGameOverCoroutine = UniGOFunc.delayCoroutineRealtime(()=>{
            Debug.Log("No GameOver Disconnected");
            Disconnected();
        }, 12);
    }

    IEnumerator _startMatch()
    {
        yield return new WaitForEndOfFrame();

        // The countdown's length and its latency-adjusted start come from the server's start
        // information. Time also resumes here, at timeScale 1.
        startMatch.startCount(()=>{
            Time.timeScale = 1;

            instance.countdownView.duration = OnlineFriendCountdownCommunicate.instance.startInformation.duration;
            instance.countdownView.resetTime(OnlineFriendCountdownCommunicate.instance.startInformation.latency);
        });
    }

    public void addScore(StickmanArcherCharacter archer)
    {
        // Kills made after the match has ended are ignored, so neither the score nor the server
        // changes.
        if (!playing)
        {
            return;
        }

        score++;
        // The score bar counts kills, not realScore.
        scoreBar.addScore(1, new Vector2(0, 0));

        realScore += archer.lastHitHeadshot ? 2 : 1;

        scoreView.setPlayerScore(realScore);

        byte damageType = 0;
        if (archer.lastHitHeadshot) {
            damageType = 1;
        }

        serverCommunicate.playerTotalScore(realScore, damageType);

        if (archer.lastHitHeadshot)
        {
            OnlineFriendCountdownInformation.i.playerHeadshot++;
        }

        OnlineFriendCountdownInformation.i.playerScore = realScore;
        OnlineFriendCountdownInformation.i.playerKill++;

        // score rises by exactly 1 per call, so each threshold below fires once per match. Kill 4
        // sets spawners moving, kill 7 shows the barrier and kill 12 moves the player. Kills 10
        // and 30 cut the shot delay, kill 20 adds a second spawner, and kills 50 and 60 each
        // upgrade one spawner's health.
        if (score == 4)
        {
            foreach (AutomaticSpawnController item in FindObjectsOfType<AutomaticSpawnController>())
            {
                item.isStickmanMove = true;
            }
        }
        if (score == 7)
        {
            barrierPanel.gameObject.SetActive(true);
        }
        if (score == 12)
        {
            moveStickarcher(player.GetComponentInParent<StickmanUpdater>());
            // Adds movement to the inactive template as well, so archers cloned from it after kill
            // 12 carry a MovableObject too.
            moveStickarcher(playerPrefab.GetComponentInChildren<StickmanUpdater>(true));
        }

        // Fewer perfect shots per cycle makes the bots harder: 2–4 from kill 4, 1–3 from 10, 1–2
        // from 15 and exactly 1 from 20.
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
        if (score == 20)
        {
            AutomaticStickmanController.perfectShotCountMin = 1;
            AutomaticStickmanController.perfectShotCountMax = 1;
        }

        if (score == 10)
        {
            AutomaticStickmanController.shootDelay = 3.5f;
        }
        if (score == 30)
        {
            AutomaticStickmanController.shootDelay = 3;
        }
        if (score == 50)
        {
            stickmanSuperHealth();
        }
        if (score == 60)
        {
            stickmanSuperHealth();
        }

        if (score == 20)
        {
            twoStickman();
        }
    }

    /// <summary>
    /// The argument is a kill count. Slot 0's -1 can only match -1.
    /// </summary>
    public bool hasReward(int score)
    {
        return rewardScorePoints.Contains(score);
    }

    public int getCurrentPlayingScore()
    {
        return score;
    }

    void moveStickarcher(StickmanUpdater player)
    {
        MovableObject stickmanMove = player.gameObject.AddComponent<MovableObject>();
        stickmanMove.speed = 120;
        stickmanMove.loopType = iTween.LoopType.pingPong;
        // The move point's x is set to the archer's own x, so the archer ping-pongs only in y and
        // z, at 120 units a second.
        Transform points = player.transform.parent.Find("StickmanMovePoint");
        points.position = new Vector3(player.transform.position.x, points.position.y, points.position.z);
        stickmanMove.points = points;
        player.onDie.AddListener(()=>{
            stickmanMove.stopMove();
        });
    }

    /// <summary>
    /// Sends health as a fraction with a type code from 0 to 3; 30 of 100 after a headshot sends
    /// 0.3 with type 1.
    /// </summary>
    public void playerHealthChange(float currentHealth, float maximumHealth, StickmanArcherCharacter.HealthChangeType healthChangeType)
    {
        byte type = 0;
        switch(healthChangeType)
        {
            case StickmanArcherCharacter.HealthChangeType.damage:
                type = 0;
                break;
            case StickmanArcherCharacter.HealthChangeType.headshot:
                type = 1;
                break;
            case StickmanArcherCharacter.HealthChangeType.boom:
                type = 2;
                break;
            case StickmanArcherCharacter.HealthChangeType.buffHealth:
                type = 3;
                break;
        }
        serverCommunicate.playerHealth(currentHealth/maximumHealth, type);
    }

    public void onPlayerDie() {
        // playerAlive is cleared even after the match ends.
        playerAlive = false;

        if (!playing)
        {
            return;
        }

        // A respawn waits 2 scaled seconds and is skipped if the match ended in the meantime.
        StartCoroutine(delayCoroutine(()=>{
            if (playing) generatePlayer();
        }, 2f));
    }

    IEnumerator delayCoroutine(System.Action action, float delay)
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
    /// Polls once every real second, so it keeps running while timeScale is 0, and stops after the
    /// first failed check.
    /// </summary>
    IEnumerator CheckConnection() {
        while (true) {
            yield return new WaitForSecondsRealtime(1);

            if (!OnlineCommunicateLoginController.IsConnecting()) {
                Disconnected();
                break;
            }
        }
    }

    bool ShowDisconnected = false;

    public void Disconnected()
    {
        // Called both by the checks and by the delayed action; only the first call acts.
        if (ShowDisconnected) return;
        ShowDisconnected = true;

        playing = false;

        // The exit message is sent before the component is destroyed; afterwards serverCommunicate
        // can no longer be used.
        serverCommunicate.playerExit();

        Destroy(serverCommunicate);

        // Freezing time also halts every scaled-time wait, including pending respawns and the
        // barrier timers.
        Time.timeScale = 0;

        OnlineGameplayReconnectController.ShowPopup();

        StopCoroutine(CheckConnectionCoroutine);
        StopCoroutine(CheckGameOverCoroutine);
    }

    public void CountdownFinished() {
        StartCoroutine(CheckGameOverCoroutine);
    }

    [System.NonSerialized] public bool playing = true;

    bool usedTwoStickman = false;
    bool saveMeable = true;
    public OnlineFriendCountdownGameOverController gameOverMenu;
    bool gameOvered = false;

    public static FOnFriendCountdown.CountdownFinishInformation gameOverInfo;

    /// <summary>
    /// Only the first result counts. Stopping the connection check here means a later disconnect
    /// shows no popup over the game-over menu.
    /// </summary>
    public void gameOver(FOnFriendCountdown.CountdownFinishInformation info)
    {
        if (gameOvered)
        {
            return;
        }
        gameOvered = true;

        playing = false;

        StopCoroutine(CheckConnectionCoroutine);
        StopCoroutine(CheckGameOverCoroutine);

        // A static field, so the result can be read without a reference to this controller.
        gameOverInfo = info;

        showGameOverMenu();
    }

    IEnumerator showGameOverMenu(float delay) {
        yield return new WaitForSeconds(delay);

        showGameOverMenu();
    }

    void showGameOverMenu() {
        gameOverMenu.gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns the first match found under any canvas, or null if there is none. Transform.Find
    /// matches a child name or a path, not deeper descendants by name alone.
    /// </summary>
    public Transform find(string name)
    {
        foreach (Canvas item in FindObjectsOfType<Canvas>())
        {
            Transform target = item.transform.Find(name);
            if (target != null)
            {
                return target;
            }
        }
        return null;
    }

    /// <summary>
    /// Stops at the first spawner whose superHealth returns true, so each call upgrades at most
    /// one.
    /// </summary>
    void stickmanSuperHealth()
    {
        foreach (AutomaticSpawnController item in FindObjectsOfType<AutomaticSpawnController>())
        {
            if (item.superHealth())
            {
                break;
            }
        }
    }

    /// <summary>
    /// The flag is set before the object lookup, so a scene without TwoAutomaticStickman gives up
    /// the chance for good.
    /// </summary>
    void twoStickman()
    {
        if (usedTwoStickman)
        {
            return;
        }

        usedTwoStickman = true;

        GameObject twoStickmanObject = GameObject.Find("TwoAutomaticStickman");
        if (twoStickmanObject == null)
        {
            return;
        }
        Transform twoStickman = twoStickmanObject.transform;

        AutomaticSpawnController spawner = FindObjectOfType<AutomaticSpawnController>();

        // Spawner copies are appended after the existing children, so GetChild(0) and GetChild(1)
        // below still find the two placeholder targets. The first copy is moved to the movable
        // target and the second to the static one.
        AutomaticSpawnController newSpawner = cloneSpawner(spawner);
        newSpawner.transform.SetParent(twoStickman);

        AutomaticSpawnController copySpawner = Instantiate(newSpawner.transform, newSpawner.transform.parent, false).GetComponent<AutomaticSpawnController>();

        RectTransform staticTarget = twoStickman.GetChild(0).GetComponent<RectTransform>();
        RectTransform movableTarget = twoStickman.GetChild(1).GetComponent<RectTransform>();

        updateSameSize(movableTarget, newSpawner.transform);
        updateSameSize(staticTarget, copySpawner.transform);

        twoStickman.name = twoStickman.name + "[Updated]";

        // The old spawner component is destroyed now, while its object stays 10 more seconds; the
        // placeholder targets are removed.
        Destroy(spawner.gameObject, 10f);
        Destroy(spawner);
        Destroy(staticTarget.gameObject);
        Destroy(movableTarget.gameObject);
    }

    AutomaticSpawnController cloneSpawner(AutomaticSpawnController spawner)
    {
        GameObject spawnerObject = new GameObject();
        spawnerObject.name = spawner.name;

        // The RectTransform lets updateSameSize copy offsets and anchors onto the clone.
        spawnerObject.AddComponent<RectTransform>();

        Transform stickmanSpawnBonus = Instantiate(spawner.transform.GetChild(0), spawnerObject.transform, false);
        Transform badStickmanShower = Instantiate(spawner.transform.GetChild(1), spawnerObject.transform, false);

        // Instantiate adds "(Clone)" to names, so the original child names are restored.
        stickmanSpawnBonus.name = spawner.transform.GetChild(0).name;
        badStickmanShower.name = spawner.transform.GetChild(1).name;

        return UniGOFunc.CopyComponent(spawner, spawnerObject.gameObject);
    }

    static void updateSameSize(Transform original, Transform newTransform)
    {
        RectTransform originalRectTransform = original.GetComponent<RectTransform>();
        RectTransform newRectTransform = newTransform.GetComponent<RectTransform>();

        // The new transform must have a RectTransform if the original does. The world position is
        // copied after the anchors.
        if (originalRectTransform != null)
        {
            newRectTransform.offsetMax = originalRectTransform.offsetMax;
            newRectTransform.offsetMin = originalRectTransform.offsetMin;

            newRectTransform.anchorMin = originalRectTransform.anchorMin;
            newRectTransform.anchorMax = originalRectTransform.anchorMax;
        }

        newTransform.position = original.position;

        newTransform.localRotation = original.localRotation;
        newTransform.localScale = original.localScale;
    }

    public void shareButton() {
        GlobalFunction.onePlayerShareScore();
    }

    public void backButton() {
        // The exit is sent through the static communicate instance before the friend play scene
        // loads.
        OnlineFriendCountdownCommunicate.instance.playerExit();

        OnlineSceneManager.loadFriendPlay();
    }
}
