/*
 * Runs a local archer round against automatic spawners. It spawns the player from a template,
 * respawns the player two seconds after each death with a short shield, and makes the opponents
 * harder when the score lands on fixed values. The difficulty lives in static fields of
 * AutomaticStickmanController, and Awake resets them. Leaving through backButton, or pausing the
 * app, cancels OnlineLoadingCommunicate's find and loads the select-mode scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OnlineLoadingSceneController : MonoBehaviour
{

    private int score = 0;

    private int bestscore = 0;

    public Transform playerPrefab;

    [NonSerialized]
    public StickmanArcherCharacter player;

    /// <summary>
    /// addScore ignores points while this is false. A hit on any archer character sets it back to
    /// true.
    /// </summary>
    public static bool playing;

    [NonSerialized]
    public int collectedCoin = 0;

    public static OnlineLoadingSceneController instance;

    [NonSerialized]
    public Transform playingStickman;

    /// <summary>
    /// Built lazily by rewardScorePoints and then kept for the life of this component.
    /// </summary>
    private int[] _rewardScorePoints = null;

    [NonSerialized]
    public bool playerAlive;

    private bool saveMeable = true;

    private bool usedTwoStickman = false;

    private bool firstPlayer = true;

    private bool leaved = false;

    void Awake()
    {
        instance = this;
        playing = true;
        this.bestscore = GamePref.getScore();

        // These statics outlive the scene, so every load resets them to the starting difficulty:
        // 3–6 perfect shots and a shoot delay of 4.5.
        AutomaticStickmanController.perfectShotCountMin = 3;
        AutomaticStickmanController.perfectShotCountMax = 6;
        AutomaticStickmanController.shootDelay = 4.5f;
    }

    void Start()
    {
        StartCoroutine(UniGOFunc.endFrameCoroutine(delegate
        {
            generatePlayer();
        }));
    }

    private void generatePlayer()
    {
        playerAlive = true;
        // A living archer means no respawn is needed. playerAlive is still set to true before this
        // check.
        if (player != null && player.archer != null && player.archer.alive)
        {
            return;
        }

        // The template is cloned into the same parent at the template's sibling index, so the new
        // player draws where the template sits.
        Transform newPlayer = Instantiate(playerPrefab, playerPrefab.parent, false);
        newPlayer.SetSiblingIndex(playerPrefab.GetSiblingIndex());

        StickmanUpdater stickmanUpdater = newPlayer.GetComponentInChildren<StickmanUpdater>(true);
        // The stickman's look comes from the active weapon's resource name and must be set before
        // the clone is activated.
        stickmanUpdater.stickmanName = WeaponPref.getCurrentActiveWeapon().resourceName;

        DragConsoleController drag = newPlayer.GetComponentInChildren<DragConsoleController>(true);

        drag.onDie.AddListener(onPlayerDie);

        // Runs once the new stickman is ready. It removes the previous player's grandparent object
        // and every dead archer on the StickmanA layer, then makes the new stickman the player.
        stickmanUpdater.onInitialized.AddListener(delegate (StickmanUpdater newStickmanUpdater)
        {
            if (player != null)
            {
                Destroy(player.transform.parent.parent.gameObject);

                foreach (StickmanArcherController archer in FindObjectsOfType<StickmanArcherController>())
                {
                    if (!archer.alive && archer.gameObject.layer == LayerMask.NameToLayer("StickmanA"))
                    {
                        Destroy(archer.gameObject);
                    }
                }
            }

            player = newStickmanUpdater.stickman;

            // Only respawns get the shield; the first player of the scene does not.
            if (!firstPlayer)
            {
                StartCoroutine(addShield(newStickmanUpdater.stickman));
            }

            firstPlayer = false;
        });
        // The clone is activated last, so the name and both listeners are in place before its
        // components wake up.
        newPlayer.gameObject.SetActive(true);

        playingStickman = newPlayer;
    }

    public void playerArrowHit(float force, ArrowController arrow, Collision2D collision)
    {
        if (this.gameObject == null || !this.gameObject.activeInHierarchy)
        {
            return;
        }

        if (collision.collider.GetComponentInParent<StickmanArcherCharacter>() != null)
        {
            playing = true;
        }
    }

    /// <summary>
    /// Makes the same shield call four times. Each call after the first comes after a 0.1-second
    /// wait and the end of a frame.
    /// </summary>
    private IEnumerator addShield(StickmanArcherCharacter archer)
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

    /// <summary>
    /// Every threshold uses ==, so it fires only when the running total lands on it exactly. For
    /// example, adding 2 to a score of 3 skips the step at 4. The steps are: 4 starts spawner
    /// movement and sets perfect shots to 2–4; 10 sets 1–3 with delay 3.5; 12 starts the archer
    /// moving; 15 sets 1–2; 20 sets 1–1 and adds a second stickman; 30 sets delay 3.0; 50 and 60
    /// each try super health.
    /// </summary>
    public void addScore(int add)
    {
        if (!playing)
        {
            return;
        }

        score += add;

        if (score == 4)
        {
            foreach (AutomaticSpawnController spawner in FindObjectsOfType<AutomaticSpawnController>())
            {
                spawner.isStickmanMove = true;
            }
        }

        if (score == 12)
        {
            moveStickarcher(player.GetComponentInParent<StickmanUpdater>());
            // The template gets the movement component too, so players respawned from it later
            // move in the same way.
            moveStickarcher(playerPrefab.GetComponentInChildren<StickmanUpdater>(true));
        }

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
            AutomaticStickmanController.shootDelay = 3.0f;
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
    /// Index 0 is -1, and index 1 is a random value from 11 to 29. Every later index i is drawn
    /// from the range max(first + 15, (i−1)·30) up to i·30, exclusive. For example, with a first
    /// value of 20, index 2 falls in 35–59 and index 3 in 60–89.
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
        // True only for one of the generated points, or for -1, which index 0 holds.
        return rewardScorePoints.Contains(score);
    }

    public int getCurrentPlayingScore()
    {
        return score;
    }

    private void moveStickarcher(StickmanUpdater player)
    {
        MovableObject stickmanMove = player.gameObject.AddComponent<MovableObject>();
        stickmanMove.speed = 120;
        stickmanMove.loopType = iTween.LoopType.pingPong;

        // StickmanMovePoint, which sits under the archer's parent, is moved to the archer's x
        // while keeping its own y and z. It then becomes the point the movement uses.
        Transform movePoint = player.transform.parent.Find("StickmanMovePoint");
        movePoint.position = new Vector3(player.transform.position.x, movePoint.position.y, movePoint.position.z);

        stickmanMove.points = movePoint;

        // Movement stops when this archer dies.
        player.onDie.AddListener(delegate
        {
            stickmanMove.stopMove();
        });
    }

    /// <summary>
    /// The respawn happens two seconds later in scaled time, through generatePlayer.
    /// </summary>
    public void onPlayerDie()
    {
        playerAlive = false;

        StartCoroutine(delayCoroutine(delegate
        {
            generatePlayer();
        }, 2.0f));
    }

    IEnumerator delayCoroutine(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action.Invoke();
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
    /// Looks the name or path up under each canvas in the scene and returns the first match, or
    /// null if none is found.
    /// </summary>
    public Transform find(string name)
    {
        Canvas[] canvases = FindObjectsOfType<Canvas>();
        foreach (Canvas canvas in canvases)
        {
            Transform result = canvas.transform.Find(name);
            if (result != null)
            {
                return result;
            }
        }
        return null;
    }

    private void stickmanSuperHealth()
    {
        foreach (AutomaticSpawnController spawn in FindObjectsOfType<AutomaticSpawnController>())
        {
            // Stops at the first spawner whose superHealth returns true, so at most one spawner
            // gets it per call.
            if (spawn.superHealth())
            {
                return;
            }
        }
    }

    /// <summary>
    /// Runs only once per scene. It replaces the single spawner with two copies placed like the two
    /// placeholder children of TwoAutomaticStickman.
    /// </summary>
    private void twoStickman()
    {
        if (usedTwoStickman)
        {
            return;
        }
        usedTwoStickman = true;

        Transform TwoAutomaticStickman = GameObject.Find("TwoAutomaticStickman").transform;

        if (TwoAutomaticStickman == null)
        {
            return;
        }

        AutomaticSpawnController spawner = FindObjectOfType<AutomaticSpawnController>();

        // The copy is built fresh, moved under TwoAutomaticStickman, and then instantiated again,
        // which gives two spawners.
        AutomaticSpawnController newSpawner = cloneSpawner(spawner);
        newSpawner.transform.SetParent(TwoAutomaticStickman);

        AutomaticSpawnController newSpawner2 = Instantiate(newSpawner.transform, newSpawner.transform.parent, false).GetComponent<AutomaticSpawnController>();

        // New children are added after the existing ones, so indices 0 and 1 still point at the
        // two placeholders.
        RectTransform originalStickman_1 = TwoAutomaticStickman.GetChild(0).GetComponent<RectTransform>();
        RectTransform originalStickman_2 = TwoAutomaticStickman.GetChild(1).GetComponent<RectTransform>();

        updateSameSize(originalStickman_2, newSpawner.transform);
        updateSameSize(originalStickman_1, newSpawner2.transform);

        TwoAutomaticStickman.name = TwoAutomaticStickman.name + "[Updated]";

        // The old spawner component is removed at once, but its GameObject, with any stickmen
        // under it, stays for 10 seconds.
        Destroy(spawner.gameObject, 10f);
        Destroy(spawner);
        Destroy(originalStickman_1.gameObject);
        Destroy(originalStickman_2.gameObject);
    }

    private AutomaticSpawnController cloneSpawner(AutomaticSpawnController spawner)
    {
        // The clone gets a RectTransform, copies of the spawner's first two children under their
        // original names, and finally a copy of the spawner component itself.
        GameObject newObj = new GameObject();
        newObj.name = spawner.name;

        newObj.AddComponent<RectTransform>();

        Transform newStickman = Instantiate(spawner.transform.GetChild(0), newObj.transform, false);
        Transform newStickman2 = Instantiate(spawner.transform.GetChild(1), newObj.transform, false);

        newStickman.name = spawner.transform.GetChild(0).name;
        newStickman2.name = spawner.transform.GetChild(1).name;

        return UniGOFunc.CopyComponent<AutomaticSpawnController>(spawner, newObj);
    }

    private static void updateSameSize(Transform original, Transform newTransform)
    {
        RectTransform originalRect = original.GetComponent<RectTransform>();
        RectTransform newTransformRect = newTransform.GetComponent<RectTransform>();
        // Anchors and offsets are copied only when the placeholder has a RectTransform. Position,
        // rotation and scale are always copied.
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

    public void shareButton()
    {
        GlobalFunction.onePlayerShareScore();
    }

    public void backButton()
    {
        // leaved makes repeat calls do nothing, for example a pause while the exit is already
        // under way.
        if (leaved)
        {
            return;
        }
        leaved = true;

        FindObjectOfType<OnlineLoadingCommunicate>().cancelFind();
        OnlineSceneManager.loadSelectMode();
    }

    public void serverDisconnected()
    {
        // Cancels the find but stays in this scene.
        FindObjectOfType<OnlineLoadingCommunicate>().cancelFind();
        return;
    }

    void OnApplicationPause(bool pause)
    {
        // Sending the app to the background leaves the round the same way the back button does.
        if (pause)
        {
            backButton();
        }
    }
}
