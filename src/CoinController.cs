using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A label showing the player's coins. UpdateUIAll counts every active label to the current
/// balance.
/// </summary>
public class CoinController : MonoBehaviour {
    public Text text;

    long shownCoin;

    void OnEnable () {
        show(GamePref.getCoin());
    }

    /// <summary>
    /// After delay real seconds, each label counts from what it shows to the balance over duration.
    /// </summary>
    public static void UpdateUIAll (float delay, float duration) {
        foreach (CoinController controller in FindObjectsOfType<CoinController>()) {
            controller.updateUI(delay, duration);
        }
    }

    void updateUI (float delay, float duration) {
        StartCoroutine(UniGOFunc.delayCoroutineRealtime(() => {
            long from = shownCoin, to = GamePref.getCoin();
            TweenAction.addTweenAction(gameObject, (value) => {
                show(from + (long) ((to - from) * value));
            }, new Vector2(0, 1), duration, null).ignoreTimeScale(true);
        }, delay));
    }

    void show (long coin) {
        shownCoin = coin;
        text.text = coin.ToString();
    }
}
