/*
 * A fixed list of quick chat phrases, addressed by index, with both lookups clamped into range.
 */
using System.Linq;
using UnityEngine;

public static class OnlineChatMessageList
{
    public static Message[] messages = new Message[]
    {
        new Message(){ text="Hello"},
        new Message(){ text="Good luck!"},
        new Message(){ text="Nice shoot!"},
        new Message(){ text="Good"},
        new Message(){ text="Nice"},
        new Message(){ text="Well played!"}
    };
    public static int getIndex(string str)
    {
        // FindIndex gives -1 for an unknown string, and the clamp turns that into 0. For example,
        // getIndex("xyz") returns the index of "Hello".
        int index = messages.ToList().FindIndex(message => message.text.Equals(str));
        return Mathf.Clamp(index, 0, messages.Length - 1);
    }
    public static string getString(int index)
    {
        // Out-of-range indexes are clamped: index 9 reads index 5, "Well played!", and -2 reads
        // "Hello".
        return messages[Mathf.Clamp(index, 0, messages.Length - 1)].text;
    }
    public class Message
    {
        public string text;
    }
}
