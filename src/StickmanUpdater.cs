using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Builds the archer named stickmanName as its child when it starts, then invokes onInitialized.
/// onDie is invoked once, when that archer dies.
/// </summary>
public class StickmanUpdater : MonoBehaviour
{
    [System.Serializable]
    public class InitializedEvent : UnityEvent<StickmanUpdater>
    {
    }

    public string stickmanName;

    [System.NonSerialized] public StickmanArcherCharacter stickman;

    public InitializedEvent onInitialized = new InitializedEvent();
    public UnityEvent onDie = new UnityEvent();

    bool died;

    void Start()
    {
        GameObject stickmanObject = new GameObject(stickmanName);
        stickmanObject.layer = gameObject.layer;
        stickmanObject.transform.SetParent(transform, false);
        stickmanObject.AddComponent<StickmanArcherController>();
        stickman = stickmanObject.AddComponent<StickmanArcherCharacter>();

        onInitialized.Invoke(this);
    }

    void Update()
    {
        if (died || stickman == null || stickman.archer.alive)
        {
            return;
        }
        died = true;
        onDie.Invoke();
    }
}
