/*
 * The popup that holds the quick phrase and emoticon buttons. The item buttons find it in their
 * parents, reach the chat controller through it, and call hide after sending.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineChatSelectMessageController : MonoBehaviour
{
    public Popup popup;
    OnlineChatController _controller;
    public OnlineChatController controller
    {
        get
        {
            // Resolved from the parents on first use and cached once found.
            if (_controller == null)
            {
                _controller = GetComponentInParent<OnlineChatController>();
            }
            return _controller;
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    public void show()
    {
        popup.show();
    }
    public void hide()
    {
        popup.hide();
    }
}
