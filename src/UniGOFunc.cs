using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Coroutine and GameObject helpers.
/// </summary>
public static class UniGOFunc {
    public static IEnumerator endFrameCoroutine (Action action) {
        yield return new WaitForEndOfFrame();
        action();
    }

    /// <summary>
    /// Waits in scaled time.
    /// </summary>
    public static IEnumerator delayCoroutine (Action action, float delay) {
        yield return new WaitForSeconds(delay);
        action();
    }

    /// <summary>
    /// Waits in real time, so it also runs out while the time scale is 0.
    /// </summary>
    public static IEnumerator delayCoroutineRealtime (Action action, float delay) {
        yield return new WaitForSecondsRealtime(delay);
        action();
    }

    /// <summary>
    /// Adds a component of the original's type to destination and copies the original's fields,
    /// the engine's own base classes excepted.
    /// </summary>
    public static T CopyComponent<T> (T original, GameObject destination) where T : Component {
        Type type = original.GetType();
        Component copy = destination.AddComponent(type);
        for (Type declaring = type; declaring.Assembly != typeof(Component).Assembly; declaring = declaring.BaseType) {
            foreach (FieldInfo field in declaring.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
                field.SetValue(copy, field.GetValue(original));
            }
        }
        return copy as T;
    }

    /// <summary>
    /// The popup prefab at resource, instantiated under the upper canvas.
    /// </summary>
    public static T InstantiatePopupAdsSize<T> (string resource) where T : Component {
        return UnityEngine.Object.Instantiate(Resources.Load<T>(resource), uppderCanvas().transform, false);
    }

    /// <summary>
    /// The active canvas drawn on top (highest sorting order); a new one when the scene has none.
    /// </summary>
    public static Canvas uppderCanvas () {
        Canvas upper = null;
        foreach (Canvas canvas in UnityEngine.Object.FindObjectsOfType<Canvas>()) {
            if (upper == null || canvas.sortingOrder > upper.sortingOrder) upper = canvas;
        }
        if (upper == null) {
            upper = new GameObject("Upper Canvas").AddComponent<Canvas>();
        }
        return upper;
    }
}
