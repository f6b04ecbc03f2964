using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts the match time up in scaled time and shows it as "m:ss" until stopCount.
/// </summary>
public class CountupController : MonoBehaviour
{
    public Text text;

    [System.NonSerialized] public float currentTime;

    bool stopped;

    void Start()
    {
        showTime();
    }

    void Update()
    {
        if (stopped)
        {
            return;
        }

        currentTime += Time.deltaTime;
        showTime();
    }

    /// <summary>
    /// Restarts the count from elapsed seconds.
    /// </summary>
    public void resetTime(float elapsed)
    {
        currentTime = elapsed;
        showTime();
    }

    public void stopCount()
    {
        stopped = true;
    }

    void showTime()
    {
        text.text = CountdownController.secondsToString(currentTime);
    }
}
