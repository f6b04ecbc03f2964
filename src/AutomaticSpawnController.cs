using UnityEngine;

/// <summary>
/// Spawns the enemy archers. Its first two children are the places it spawns them at.
/// </summary>
public class AutomaticSpawnController : MonoBehaviour
{
    /// <summary>
    /// When true, the spawned archers move.
    /// </summary>
    public bool isStickmanMove;

    // When true, the spawned archers have super health.
    bool isSuperHealth;

    /// <summary>
    /// Gives this spawner's archers super health. Returns false when they already had it.
    /// </summary>
    public bool superHealth()
    {
        if (isSuperHealth)
        {
            return false;
        }
        isSuperHealth = true;
        return true;
    }
}
