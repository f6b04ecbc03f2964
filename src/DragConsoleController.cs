using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The player's aiming console. It sits beside the StickmanUpdater under the same player object
/// and invokes onDie when that player's archer dies.
/// </summary>
public class DragConsoleController : MonoBehaviour
{
    public UnityEvent onDie = new UnityEvent();

    void Start()
    {
        StickmanUpdater stickmanUpdater = transform.parent.GetComponentInChildren<StickmanUpdater>(true);
        stickmanUpdater.onDie.AddListener(()=>{
            onDie.Invoke();
        });
    }
}
