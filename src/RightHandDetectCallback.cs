/*
 * Fires onRightHand once at Awake when GamePref reports right-hand mode, then removes itself
 * through its own public Destroy wrapper around Object.Destroy.
 */
using UnityEngine;
using UnityEngine.Events;

public class RightHandDetectCallback : MonoBehaviour
{
    public UnityEvent onRightHand;

    void Awake()
    {
        if (!GamePref.isLeftHand())
        {
            onRightHand.Invoke();
        }

        Destroy(this);
    }

    public void Destroy(Object gameObject)
    {
        Object.Destroy(gameObject);
    }
}
