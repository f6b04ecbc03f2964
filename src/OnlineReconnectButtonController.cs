/*
 * Reconnect forces a new connection setup, logs out, and reloads the select-mode scene.
 */
using UnityEngine;

public class OnlineReconnectButtonController : MonoBehaviour
{
    void Start()
    {

    }

    public void Reconnect()
    {
        OnlineInitializeUIController.ForceInitialize = true;
        OnlineCommunicateLoginController.i.LogOut();

        OnlineSceneManager.loadSelectMode();
    }
}
