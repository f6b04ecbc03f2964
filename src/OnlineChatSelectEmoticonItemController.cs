/*
 * A single emoticon button in the chat picker. It shows the sprite at its index and, when pressed,
 * sends that emoticon's key through the chat communicator and closes the picker.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineChatSelectEmoticonItemController : MonoBehaviour
{
    /// <summary>
    /// Index into ChatEmoticonList.emos, valid from 0 to 9. It is used directly, with no clamping.
    /// </summary>
    public int messageID;
    public Image emoticon;
    OnlineChatSelectMessageController _selectMessageController;
    public OnlineChatSelectMessageController selectMessageController
    {
        get
        {
            // Looked up in the parents once, then cached.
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
        emoticon.sprite = ChatEmoticonList.emos[messageID].getImage();
    }

    public void sendMessage()
    {
        // Sends the key rather than the image; the bubble view turns a known key back into a
        // sprite.
        selectMessageController.controller.serverCommunicate.sendMessage(ChatEmoticonList.emos[messageID].key);
        selectMessageController.hide();
    }
}
