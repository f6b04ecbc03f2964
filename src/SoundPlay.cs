/*
 * Plays a Resources AudioClip, looked up by name, once through the shared SoundController source.
 */
using UnityEngine;

public class SoundPlay : MonoBehaviour
{
    void Start()
    {
    }

    public void PlaySound(string name)
    {
        SoundController.i.AudioSource.PlayOneShot(Resources.Load<AudioClip>(name));
    }
}
