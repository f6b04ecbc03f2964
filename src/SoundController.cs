using UnityEngine;

/// <summary>
/// The source sound effects play on, kept across scenes; created on first use.
/// </summary>
public class SoundController : MonoBehaviour {
    public static SoundController i {
        get {
            if (_i == null) {
                _i = new GameObject("SoundController").AddComponent<SoundController>();
                DontDestroyOnLoad(_i.gameObject);
            }
            return _i;
        }
    }
    private static SoundController _i;

    public AudioSource AudioSource;

    void Awake () {
        _i = this;
        if (AudioSource == null) AudioSource = gameObject.AddComponent<AudioSource>();
    }
}
