using System;
using UnityEngine;

/// <summary>
/// The game's texts by key, loaded once from the "GameLanguage" resource. A key without a text
/// gives the key itself.
/// </summary>
public class GameLanguage : ScriptableObject {
    [Serializable]
    public class Entry {
        public string key;
        public string text;
    }

    public Entry[] texts;

    static GameLanguage loaded;

    public static string getText (string key) {
        if (loaded == null) {
            loaded = Resources.Load<GameLanguage>("GameLanguage");
        }
        foreach (Entry entry in loaded.texts) {
            if (entry.key == key) return entry.text;
        }
        return key;
    }
}
