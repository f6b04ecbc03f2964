using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the match score in a Text.
/// </summary>
public class ScoreBarController : MonoBehaviour, ScoreBarInterface
{
    public Text text;

    int score;

    public void initValue(int score)
    {
        this.score = score;
        showScore();
    }

    public void addScore(int add, Vector2 position)
    {
        score += add;
        showScore();
    }

    void showScore()
    {
        text.text = score + "";
    }
}
