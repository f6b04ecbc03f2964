using UnityEngine;

/// <summary>
/// An archer in play: its body, how its last kill was made, and its shield.
/// </summary>
public class StickmanArcherCharacter : MonoBehaviour
{
    public enum HealthChangeType
    {
        damage,
        headshot,
        boom,
        buffHealth
    }

    public StickmanArcherController archer;

    /// <summary>
    /// True when the last arrow this archer hit with struck the head.
    /// </summary>
    public bool lastHitHeadshot;

    /// <summary>
    /// Seconds of shield left, in scaled time; infinite for a shield that does not wear off.
    /// </summary>
    [System.NonSerialized] public float shieldTime;

    void Awake()
    {
        if (archer == null)
        {
            archer = GetComponent<StickmanArcherController>();
        }
    }

    void Update()
    {
        shieldTime = Mathf.Max(shieldTime - Time.deltaTime, 0);
    }

    /// <summary>
    /// enable false removes the shield. Otherwise the shield lasts at least the given seconds, or
    /// for good when permanent.
    /// </summary>
    public void addShield(bool enable, bool permanent, float seconds)
    {
        if (!enable)
        {
            shieldTime = 0;
            return;
        }
        shieldTime = permanent ? float.PositiveInfinity : Mathf.Max(shieldTime, seconds);
    }
}
