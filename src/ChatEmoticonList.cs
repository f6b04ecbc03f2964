/*
 * Holds a table of ten chat emoticons that is built on first use. Each entry pairs a text key,
 * sent as the chat message, with a sprite name under Resources. Looking up a received message by
 * key lets it be shown as an image instead of text.
 */
using UnityEngine;
using System;
public static class ChatEmoticonList
{
    private static Emo[] _emos;
    public static Emo[] emos
    {
        get
        {
            // The array is built on first access and then reused, so every caller shares the same
            // instance.
            if (_emos == null)
            {
                _emos = new[] {
                new Emo(){key = "::emo1::", resource="camxuc 1" },
                new Emo(){key = "::emo2::", resource="camxuc 2" },
                new Emo(){key = "::emo3::", resource="camxuc 3" },
                new Emo(){key = "::emo4::", resource="camxuc 4" },
                new Emo(){key = "::emo5::", resource="camxuc 5" },
                new Emo(){key = "::emo6::", resource="camxuc 6" },
                new Emo(){key = "::emo7::", resource="camxuc 7" },
                new Emo(){key = "::emo8::", resource="camxuc 8" },
                new Emo(){key = "::emo9::", resource="camxuc 9" },
                new Emo(){key = "::emo10::", resource="camxuc 10" }
            };
            }
            return _emos;
        }
    }
    public static Emo getEmoticon(string key)
    {
        // The key must match exactly, including case. Returns null when no key matches, which
        // callers use to tell plain text from an emoticon.
        return Array.Find(emos, (Emo emo) => { return emo.key.Equals(key); });
    }
    public class Emo
    {
        public string key;
        public string resource;
        public Sprite getImage()
        {
            // Loads the sprite again on every call and returns null if no sprite of that name
            // exists.
            return Resources.Load<Sprite>(resource);
        }
    }
}
