/*
 * Runs a practice round in which the local stickman faces automatic enemy stickmen, and lets the
 * player leave by cancelling a pending friend search. Awake registers the singleton and resets the
 * static enemy tuning that all AutomaticStickmanController instances share. Start spawns the first
 * player through generatePlayer. Each death comes back through onPlayerDie, which spawns a new
 * player two seconds later with a shield. addScore raises difficulty at fixed score values by
 * changing that shared tuning and the spawners. backButton, application pause and
 * serverDisconnected cancel every OnlineFriendLoadingCommunicate search.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class OnlineFriendLoadingSceneController : MonoBehaviour
{
    public Transform playerPrefab;

    /// <summary>
    /// Assigned only in the onInitialized callback, so right after a respawn it still points at the
    /// previous stickman until the new one finishes initializing.
    /// </summary>
    [System.NonSerialized] public StickmanArcherCharacter player;
    /// <summary>
    /// Static and set true in Awake; addScore ignores points while it is false.
    /// </summary>
    public static bool playing;
    [System.NonSerialized] public int collectedCoin;
    int score, bestscore;
    private bool saveMeable = true;
    /// <summary>
    /// The first stickman spawned gets no shield; every later respawn does.
    /// </summary>
    private bool firstPlayer = true;

    public static OnlineFriendLoadingSceneController instance;

    [System.NonSerialized] public Transform playingStickman;

    /// <summary>
    /// Filled lazily by rewardScorePoints and kept for the life of this controller.
    /// </summary>
    int[] _rewardScorePoints;

    [System.NonSerialized]
    public bool playerAlive;

    bool usedTwoStickman;
    /// <summary>
    /// Makes backButton run once, even when a pause follows a button press.
    /// </summary>
    bool leaved;

    private void Awake()
    {
        instance = this;
        playing = true;
        bestscore = GamePref.getScore();

        // These statics outlive scene loads, and addScore lowers them during play, so they are
        // reset to the starting values here. At score 0, each enemy uses a perfect-shot range of 3
        // to 6 and a shoot delay of 4.5.
        AutomaticStickmanController.perfectShotCountMin = 3;
        AutomaticStickmanController.perfectShotCountMax = 6;
        AutomaticStickmanController.shootDelay = 4.5f;
    }

    void Start()
    {
        StartCoroutine(UniGOFunc.endFrameCoroutine(() =>
        {
            generatePlayer();
        }));
    }

    void generatePlayer()
    {
        // The flag is set before the alive check, so a call that returns early still marks the
        // player alive.
        playerAlive = true;
        if (player != null 
            && player.archer != null
            && player.archer.alive)
        {
            return;
        }

        // Clones the inactive template into the same parent at the same sibling index, so the copy
        // takes the template's place in layout. The template stays untouched as the source for
        // later respawns.
        var newplayer = Instantiate(playerPrefab, playerPrefab.parent, false);
        newplayer.SetSiblingIndex(playerPrefab.GetSiblingIndex());
        var newStickmanUpdater = newplayer.GetComponentInChildren<StickmanUpdater>(true);
        // The stickman to build is chosen from the active weapon before the clone is activated.
        newStickmanUpdater.stickmanName = WeaponPref.getCurrentActiveWeapon().resourceName;

        newplayer.GetComponentInChildren<DragConsoleController>(true).onDie.AddListener(onPlayerDie);
        // Runs once the new stickman has initialized. It removes the previous player's root
        // object, two levels above the character, and any dead archer on the StickmanA layer, then
        // adopts the new character as player.
        newStickmanUpdater.onInitialized.AddListener(stickmanUpdater =>
        {
            if (player != null)
            {
                Destroy(player.transform.parent.parent.gameObject);
                foreach (var item in FindObjectsOfType<StickmanArcherController>())
                {
                    if (item.alive == false
                        && item.gameObject.layer == LayerMask.NameToLayer("StickmanA"))
                    {
                        Destroy(item.gameObject);
                    }
                }
            }
            player = newStickmanUpdater.stickman;
            if (firstPlayer == false)
            {
                StartCoroutine(addShield(newStickmanUpdater.stickman));
            }
            firstPlayer = false;
        });
        // Both listeners are attached before activation, so events raised while the clone
        // activates still reach them.
        newplayer.gameObject.SetActive(true);

        // playingStickman points at the new clone at once, unlike player, which waits for
        // initialization.
        playingStickman = newplayer;
    }

    public void playerArrowHit(float force, ArrowController arrow, Collision2D collision)
    {
        if (gameObject == null || gameObject.activeInHierarchy == false)
        {
            return;
        }

        // An arrow hit on any stickman archer character turns scoring back on.
        if (collision.collider.GetComponentInParent<StickmanArcherCharacter>() != null)
        {
            playing = true;
        }
    }

    IEnumerator addShield(StickmanArcherCharacter archer)
    {
        // Four shield calls, each about 0.1 s apart and each waiting for the end of a frame, so
        // the last comes roughly 0.3 s after the first.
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

    public void addScore(int add)
    {
        if (playing == false)
        {
            return;
        }

        // Thresholds below use exact equality, so each fires only when the running score lands on
        // its value. For example, going from 3 to 5 with add = 2 skips the step at 4.
        score += add;

        if (score == 4)
        {
            foreach (var spawn in FindObjectsOfType<AutomaticSpawnController>())
            {
                // From score 4 on, every spawner has isStickmanMove set.
                spawn.isStickmanMove = true;
            }
        }
        if (score == 12)
        {
            // Both the live player and the hidden template get a MovableObject. Later respawns are
            // cloned from the template, so they keep moving too.
            moveStickarcher(player.GetComponentInParent<StickmanUpdater>());
            moveStickarcher(playerPrefab.GetComponentInChildren<StickmanUpdater>(true));
        }

        #region respawn
        // Perfect-shot range narrows with score: 3–6 at start, 2–4 at 4, 1–3 at 10, 1–2 at 15, and
        // 1–1 from 20 on.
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
        #endregion

        #region shoot delay
        // Shoot delay drops from 4.5 to 3.5 at score 10 and to 3 at score 30.
        if (score == 10)
        {
            AutomaticStickmanController.shootDelay = 3.5f;
        }
        if (score == 30)
        {
            AutomaticStickmanController.shootDelay = 3f;
        }
        #endregion

        #region super enemy
        // Called at 50 and again at 60; each call affects at most one spawner.
        if (score == 50)
        {
            stickmanSuperHealth();
        }
        if (score == 60)
        {
            stickmanSuperHealth();
        }
        #endregion

        if (score == 20)
        {
            // At score 20 the single spawner is swapped for two (see twoStickman).
            twoStickman();
        }
    }

    int[] rewardScorePoints
    {
        get
        {
            if (_rewardScorePoints == null)
            {
                // Entry 0 is -1, so a non-negative score never matches it. Entry 1 is an int from
                // 11 to 29, since the upper bound is excluded. Entry i is drawn from [max(first +
                // 15, (i − 1) · 30), i · 30). For example, with first = 20, entry 2 lies in 35..59
                // and entry 3 in 60..89. Because first + 15 is at most 44, no range is empty, and
                // values rise below 1500.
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

    public bool hasReward(int score)
    {
        // Linear scan over the 51 cached entries.
        return rewardScorePoints.Contains(score);
    }

    public int getCurrentPlayingScore()
    {
        return score;
    }

    void moveStickarcher(StickmanUpdater player)
    {
        // Ping-pong movement at speed 120 between the points of the sibling named
        // StickmanMovePoint.
        var stickmanMove = player.gameObject.AddComponent<MovableObject>();
        stickmanMove.speed = 120;
        stickmanMove.loopType = iTween.LoopType.pingPong;

        var moveRectTransform = player.transform.parent.Find("StickmanMovePoint");
        // Only x is copied from the stickman, so the path keeps its own y and z but starts where
        // the stickman stands.
        moveRectTransform.position = new Vector3(player.transform.position.x, moveRectTransform.position.y, moveRectTransform.position.z);
        stickmanMove.points = moveRectTransform;

        // Movement stops when that stickman dies.
        player.onDie.AddListener(() =>
        {
            stickmanMove.stopMove();
        });
    }

    public void onPlayerDie()
    {
        playerAlive = false;
        // playerAlive stays false for the 2 s before the next stickman is generated.
        StartCoroutine(delayCoroutine(() =>
        {
            generatePlayer();
        }, 2f));
    }

    IEnumerator delayCoroutine(System.Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action();
    }

    public void toStartMenu()
    {
        SceneManager.startMenu();
    }

    public void resetGame()
    {
        SceneManager.resetCurrentScene();
    }

    public Transform find(string name)
    {
        // Transform.Find looks below each canvas by child name or path. The first canvas that has
        // a match wins, and null is returned if none does.
        foreach (var item in FindObjectsOfType<Canvas>())
        {
            var returnValue = item.transform.Find(name);
            if (returnValue != null)
            {
                return returnValue;
            }
        }
        return null;
    }

    void stickmanSuperHealth()
    {
        foreach (var item in FindObjectsOfType<AutomaticSpawnController>())
        {
            // Stops at the first spawner whose superHealth returns true.
            if (item.superHealth())
            {
                return;
            }
        }
    }

    void twoStickman()
    {
        if (usedTwoStickman)
        {
            return;
        }
        // The flag is set before the lookup, so a missing TwoAutomaticStickman object is not
        // searched for again.
        usedTwoStickman = true;

        GameObject twoAutomaticStickmanGO = GameObject.Find("TwoAutomaticStickman");

        if (twoAutomaticStickmanGO == null)
        {
            return;
        }

        Transform twoAutomaticStickmanT = twoAutomaticStickmanGO.transform;

        var original = FindObjectOfType<AutomaticSpawnController>();
        // The clone and its copy are appended after the existing children, so GetChild(0) and
        // GetChild(1) below still return the two placeholders.
        AutomaticSpawnController newSpawn = cloneSpawner(original);
        newSpawn.transform.SetParent(twoAutomaticStickmanT);
        AutomaticSpawnController newSpawn2 = Instantiate(newSpawn.transform, newSpawn.transform.parent, false).GetComponent<AutomaticSpawnController>();


        var oldRect = twoAutomaticStickmanT.GetChild(0).GetComponent<RectTransform>();
        var oldRect2 = twoAutomaticStickmanT.GetChild(1).GetComponent<RectTransform>();

        // Layouts are crossed: the first clone takes placeholder 1 and the second takes
        // placeholder 0.
        updateSameSize(oldRect2, newSpawn.transform);
        updateSameSize(oldRect, newSpawn2.transform);


        // After renaming, GameObject.Find with the plain name no longer matches this object.
        twoAutomaticStickmanT.name += "[Updated]";
        // The spawner component is removed at the end of this frame, while its object remains for
        // 10 seconds.
        Destroy(original.gameObject, 10);
        Destroy(original);
        Destroy(oldRect.gameObject);
        Destroy(oldRect2.gameObject);
    }

    AutomaticSpawnController cloneSpawner(AutomaticSpawnController spawner)
    {
        var newGO = new GameObject();
        newGO.name = spawner.name;
        newGO.AddComponent<RectTransform>();
        // The first two children are copied and their names restored, since Instantiate adds
        // "(Clone)". The source spawner must therefore have at least two children.
        var newTransformLeft = Instantiate(spawner.transform.GetChild(0), newGO.transform, false);
        var newTransformRight = Instantiate(spawner.transform.GetChild(1), newGO.transform, false);
        newTransformLeft.name = spawner.transform.GetChild(0).name;
        newTransformRight.name = spawner.transform.GetChild(1).name;
        return UniGOFunc.CopyComponent(spawner, newGO.gameObject);
    }

    static void updateSameSize(Transform original, Transform newTransform)
    {
        var originalRect = original.GetComponent<RectTransform>();
        var newRect = newTransform.GetComponent<RectTransform>();
        // Anchors and offsets are copied only when the source has a RectTransform, and
        // newTransform must have one. Position is copied in world space, while rotation and scale
        // are copied locally.
        if (originalRect != null)
        {
            newRect.offsetMax = originalRect.offsetMax;
            newRect.offsetMin = originalRect.offsetMin;
            newRect.anchorMin = originalRect.anchorMin;
            newRect.anchorMax = originalRect.anchorMax;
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
        if (leaved)
        {
            return;
        }
        leaved = true;
        // Every pending friend search is cancelled before the friend-play scene loads.
        foreach (var item in FindObjectsOfType<OnlineFriendLoadingCommunicate>())
        {
            item.cancelFind();
        }
        OnlineSceneManager.loadFriendPlay();
    }

    public void serverDisconnected()
    {
        // Cancels the searches but stays in this scene and leaves leaved unset.
        foreach (var item in FindObjectsOfType<OnlineFriendLoadingCommunicate>())
        {
            item.cancelFind();
        }
    }

    private void OnApplicationPause(bool pause)
    {
        // Sending the app to the background counts as leaving the scene.
        if (pause)
        {
            backButton();
        }
    }
}
