/*
 * A template speech bubble. showPopup clones it beside itself and sets the clone to show either an
 * emoticon image or the text, depending on whether the string is a known emoticon key.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineChatViewBubbleController : MonoBehaviour
{
    public string text;
    public Text content;
    public Image emoticon;
    public Transform textBubble;
    public Transform emoticonBubble;
    // Use this for initialization
    void Start()
    {
        // The clone's Start runs after showPopup has set its text field, so the label shows the
        // message.
        content.text = text;
    }
    public OnlineChatViewBubbleController showPopup(string text)
    {
        // The template is left unchanged; each message gets a new clone under the same parent.
        OnlineChatViewBubbleController bubble = Instantiate(this, transform.parent, false);

        // For a known key such as "::emo3::", the image bubble is shown and the text bubble is
        // hidden. Any other string shows the text bubble.
        if (ChatEmoticonList.getEmoticon(text) != null)
        {
            if (bubble.emoticon != null)
            {
                bubble.emoticon.sprite = ChatEmoticonList.getEmoticon(text).getImage();
            }
            if (bubble.textBubble != null)
            {
                bubble.textBubble.gameObject.SetActive(false);
            }
            if (bubble.emoticonBubble != null)
            {
                bubble.emoticonBubble.gameObject.SetActive(true);
            }
        }
        else
        {
            bubble.text = text;
            if (textBubble != null)
            {
                bubble.textBubble.gameObject.SetActive(true);
            }
            if (bubble.emoticonBubble != null)
            {
                bubble.emoticonBubble.gameObject.SetActive(false);
            }
        }
        // The clone is activated last, so it becomes visible only after its contents are set.
        bubble.gameObject.SetActive(true);

        return bubble;
    }
}
