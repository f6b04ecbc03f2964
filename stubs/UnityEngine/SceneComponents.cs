// Stand-in for the Unity engine's Animator, Canvas, 2D physics types and AudioSource: they keep the values
// set on them (no animation, rendering, physics or sound here).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Keeps the parameters set on it; Parameters lets a host show them.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public IReadOnlyDictionary<string, object> Parameters => parameters;

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder;
    }

    public class Collider2D : Behaviour { }

    /// <summary>A contact: the collider that was hit.</summary>
    public class Collision2D
    {
        public Collider2D collider { get; set; }
    }

    /// <summary>Plays nothing; PlayOneShot prints the clip's name.</summary>
    public class AudioSource : Behaviour
    {
        public bool mute;

        public void PlayOneShot(AudioClip clip)
            => EngineHost.Output?.Invoke("AudioSource.PlayOneShot: " + (clip ? clip.name : "null"));
    }
}
