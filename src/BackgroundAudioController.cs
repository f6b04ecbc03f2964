/*
 * Keeps one background music player that survives scene loads, made on first access when none
 * exists; EnableSound mutes or unmutes it.
 */
using UnityEngine;

/// <summary>
/// The background music, kept across scenes; created on first use.
/// </summary>
public class BackgroundAudioController : MonoBehaviour {
    public static BackgroundAudioController i {
        get {
            if (_i == null) {
                _i = new GameObject("BackgroundAudioController").AddComponent<BackgroundAudioController>();
                DontDestroyOnLoad(_i.gameObject);
            }
            return _i;
        }
    }
    private static BackgroundAudioController _i;

    public AudioSource AudioSource;

    void Awake () {
        // Whichever instance wakes last becomes the one i returns.
        _i = this;
        if (AudioSource == null) AudioSource = gameObject.AddComponent<AudioSource>();
    }

    public void EnableSound (bool enable) {
        // Muting leaves the clip playing silently, so turning sound back on resumes where playback
        // has reached.
        AudioSource.mute = !enable;
    }
}
