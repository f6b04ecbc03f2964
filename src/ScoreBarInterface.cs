using UnityEngine;

/// <summary>
/// The score bar a match scene counts its kills on.
/// </summary>
public interface ScoreBarInterface
{
    void initValue(int score);

    /// <summary>
    /// position is where the points were won, on screen.
    /// </summary>
    void addScore(int add, Vector2 position);
}
