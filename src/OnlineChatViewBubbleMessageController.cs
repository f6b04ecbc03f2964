/*
 * Shows one chat bubble at a time for one speaker. Each new message triggers the hide animation on
 * the previous bubble before a new one is shown.
 */
using UnityEngine;

public class OnlineChatViewBubbleMessageController : MonoBehaviour
{
    public OnlineChatViewBubbleController prefabRight;
    public OnlineChatViewBubbleController prefabLeft;

    OnlineChatViewBubbleController oldMessage;
    // Use this for initialization
    void Start()
    {

    }

    public void showMessage(string str)
    {
        if (oldMessage != null)
        {
            // The previous bubble must carry an Animator for this trigger to work.
            oldMessage.GetComponent<Animator>().SetTrigger("hide");
            oldMessage = null;
        }

        // The prefab is chosen by this object's world x position: prefabLeft when x is 0 or more,
        // prefabRight when x is below 0.
        if (transform.position.x >= 0)
        {
            oldMessage = prefabLeft.showPopup(str);
        }
        else
        {
            oldMessage = prefabRight.showPopup(str);
        }
    }
}
