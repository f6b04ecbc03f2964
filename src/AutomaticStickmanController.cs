using UnityEngine;

/// <summary>
/// The computer-controlled enemy archer. Its difficulty is shared by all of them: the range of
/// shots it takes before a perfect one, and the seconds between shots.
/// </summary>
public class AutomaticStickmanController : MonoBehaviour
{
    public static int perfectShotCountMin = 3;
    public static int perfectShotCountMax = 6;
    public static float shootDelay = 4.5f;
}
