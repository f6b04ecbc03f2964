/*
 * Fills an image from 0 to 1 over a duration of 30 and restarts from empty each time ResetCount is
 * called.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingController : MonoBehaviour
{
    public Image Image;
    TweenAction tweenAction;

    void Start()
    {
        ResetCount();
    }

    // Reset Timer
    public void ResetCount()
    {
        // The previous tween is destroyed first so that two tweens never write the same fill at
        // once.
        if (tweenAction != null)
        {
            Destroy(tweenAction);
        }

        tweenAction = TweenAction
            .addTweenAction(this.gameObject, delegate (float value)
            {
                SetValue(value);
            }, new Vector2(0.0f, 1.0f), 30, null)
            .ignoreTimeScale(true);

        tweenAction.onFinish += delegate
        {

        };
    }

    void SetValue(float normalizedTime)
    {
        Image.fillAmount = normalizedTime;
    }
}
