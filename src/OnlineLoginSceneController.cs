/*
 * Scene component whose Start and Update are empty, so it does nothing.
 */
using UnityEngine;

public class OnlineLoginSceneController : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
