/*
 * On wake, sends the player back to mode selection when there is no opponent pairing.
 */
using UnityEngine;

public class LoadInitializedValue : MonoBehaviour
{
    void Awake()
    {
        if (OnlineLoadingCommunicate.pairedInformation == null)
        {
            OnlineSceneManager.loadSelectMode();
        }
    }
}
