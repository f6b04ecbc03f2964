/*
 * A single quick-phrase button. It shows the phrase at its index and, when pressed, sends that
 * text through the chat communicator and closes the picker.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineChatSelectMessageItemController : MonoBehaviour
{
    public int messageID;
    public Text message;
    OnlineChatSelectMessageController _selectMessageController;
    public OnlineChatSelectMessageController selectMessageController
    {
        get
        {
            if (_selectMessageController == null)
            {
                _selectMessageController = GetComponentInParent<OnlineChatSelectMessageController>();
            }
            return _selectMessageController;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Indexes the array directly, so this line does not clamp messageID the way getString
        // does.
        message.text = OnlineChatMessageList.messages[messageID].text;
    }

    public void sendMessage()
    {
        // Sends the phrase text itself; it appears as a text bubble because it matches no emoticon
        // key.
        selectMessageController.controller.serverCommunicate.sendMessage(OnlineChatMessageList.getString(messageID));
        selectMessageController.hide();
    }
}
