/*
 * Polls the login connection once per real-time second. On the first failure it raises
 * OnDisconnected, shows the reconnect popup, stops polling and removes this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class OnlineConnectionCheckController : MonoBehaviour
{
    public UnityEvent OnDisconnected = new UnityEvent();

    IEnumerator CheckConnectionCoroutine;

    void Start()
    {
        CheckConnectionCoroutine = CheckConnection();
        StartCoroutine(CheckConnectionCoroutine);
    }

    IEnumerator CheckConnection() {
        while (true) {
            yield return new WaitForSecondsRealtime(1);

            if (!OnlineCommunicateLoginController.IsConnecting()) {
                Disconnected();
                break;
            }
        }
    }

    /// <summary>
    /// Can also be called directly; Destroy removes only this component, not its GameObject.
    /// </summary>
    public void Disconnected()
    {
        OnDisconnected.Invoke();

        OnlineGameplayReconnectController.ShowPopup();

        StopCoroutine(CheckConnectionCoroutine);

        Destroy(this);
    }
}
