/*
 * Gathers the chat's picker, view panel and communicator so child items can reach each other
 * through this one parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineChatController : MonoBehaviour
{
    public OnlineChatSelectMessageController selectMessage;
    public OnlineChatViewPanelController viewPanel;
    public OnlineChatCommunicate serverCommunicate;

    // Use this for initialization
    void Start()
    {

    }
}
