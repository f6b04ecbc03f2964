/*
 * Routes player and opponent chat messages to their own bubble controllers.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class OnlineChatViewPanelController : MonoBehaviour
{
    public OnlineChatViewBubbleMessageController playerBubble;
    public OnlineChatViewBubbleMessageController competitorBubble;
    public Text text;
    public Animator anim;
    public ScrollRect scrollRect;
    // Use this for initialization
    void Start()
    {

    }

    public void addPlayerMessage(string str)
    {
        playerBubble.showMessage(str);
    }
    public void addCompetitorMessage(string str)
    {
        competitorBubble.showMessage(str);
    }
    /// <summary>
    /// Shows the panel, scrolls it to the newest line and plays its show animation.
    /// </summary>
    void addNewMessage()
    {
        gameObject.SetActive(true);
        StartCoroutine(scrollDown());
        anim.SetTrigger("show");
    }
    IEnumerator scrollDown()
    {
        // Waits until the end of the frame so the layout reflects new content before scrolling. On
        // a vertical ScrollRect, 0 is the bottom.
        yield return new WaitForEndOfFrame();
        scrollRect.verticalNormalizedPosition = 0;
    }
}
