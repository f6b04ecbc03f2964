using System;
using UnityEngine;

/// <summary>
/// Drives a value from fromTo.x to fromTo.y over duration seconds, shaped by curve (linear when
/// null), then calls onFinish and removes itself.
/// </summary>
public class TweenAction : MonoBehaviour {
    public Action onFinish;
    /// <summary>
    /// When above 0, the longest step a frame may take, so a slow frame does not skip the tween.
    /// </summary>
    public float clampDeltaTime;

    Action<float> onValue;
    Vector2 fromTo;
    float duration;
    AnimationCurve curve;
    bool unscaledTime;
    float elapsed;

    public static TweenAction addTweenAction (GameObject target, Action<float> onValue, Vector2 fromTo, float duration, AnimationCurve curve) {
        TweenAction tween = target.AddComponent<TweenAction>();
        tween.onValue = onValue;
        tween.fromTo = fromTo;
        tween.duration = duration;
        tween.curve = curve;
        return tween;
    }

    public TweenAction ignoreTimeScale (bool ignore) {
        unscaledTime = ignore;
        return this;
    }

    void Update () {
        float deltaTime = unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        if (clampDeltaTime > 0) deltaTime = Mathf.Min(deltaTime, clampDeltaTime);
        elapsed += deltaTime;

        float progress = duration > 0 ? Mathf.Clamp01(elapsed / duration) : 1;
        if (curve != null) progress = curve.Evaluate(progress);
        onValue(fromTo.x + (fromTo.y - fromTo.x) * progress);

        if (elapsed >= duration) {
            enabled = false;
            if (onFinish != null) onFinish();
            Destroy(this);
        }
    }
}
