using UnityEngine;

/// <summary>
/// The archer's body. alive goes false when it is killed.
/// </summary>
public class StickmanArcherController : MonoBehaviour
{
    public bool alive = true;
}
