/*
 * Fills the yesterday leaderboard items once ShareNetWork.historyranking holds at least five
 * entries. While enabled it retries every two real-time seconds, and after filling the items it
 * removes itself.
 */
using System.Collections;
using socketplugin;
using UnityEngine;

public class TopYesterdayController : MonoBehaviour
{
    public TopYesterdayItemController[] items;
    
    private bool initialized;

    void Start()
    {
        InitValue();
    }

    void OnEnable()
    {
        StopAllCoroutines();
        StartCoroutine(UpdateValue());
    }

    IEnumerator UpdateValue()
    {
        yield return new WaitForSecondsRealtime(2);
        InitValue();
        StartCoroutine(UpdateValue());
    }

    void InitValue()
    {
        if(initialized) return;
        if (ShareNetWork.historyranking != null && ShareNetWork.historyranking.Length >= 5)
        {
            // Each item reads the entry at its own index, so items must not be longer than
            // historyranking.
            for (int i = 0; i < items.Length; i++)
            {
                items[i].setValue(ShareNetWork.historyranking[i]);
            }
            initialized = true;
            Destroy(this);
        }
    }
}
