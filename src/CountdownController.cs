using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Counts the match time down from duration in scaled time and shows what is left as "m:ss".
/// onFinish is invoked once, when the time runs out.
/// </summary>
public class CountdownController : MonoBehaviour
{
    public Text text;
    public float duration;
    public UnityEvent onFinish = new UnityEvent();

    float currentTime;
    bool finished;

    void Start()
    {
        showTime();
    }

    void Update()
    {
        if (finished)
        {
            return;
        }

        currentTime += Time.deltaTime;
        showTime();

        if (currentTime >= duration)
        {
            finished = true;
            onFinish.Invoke();
        }
    }

    /// <summary>
    /// Restarts the count as if elapsed seconds had already gone by.
    /// </summary>
    public void resetTime(float elapsed)
    {
        currentTime = elapsed;
        showTime();
    }

    void showTime()
    {
        // Rounded up, so 0:00 shows only when the time is out.
        text.text = secondsToString(Mathf.Ceil(Mathf.Max(duration - currentTime, 0)));
    }

    /// <summary>
    /// Whole minutes and two-digit seconds: 75.6 gives "1:15".
    /// </summary>
    public static string secondsToString(float seconds)
    {
        int totalSeconds = Mathf.FloorToInt(Mathf.Max(seconds, 0));
        return (totalSeconds / 60) + ":" + (totalSeconds % 60).ToString("00");
    }
}
