using UnityEngine;

/// <summary>
/// A popup window: shown and hidden by activating its object.
/// </summary>
public class Popup : MonoBehaviour {
    public void show () {
        gameObject.SetActive(true);
    }

    public void hide () {
        gameObject.SetActive(false);
    }
}
