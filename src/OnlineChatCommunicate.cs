/*
 * Connects the chat UI to the chat room. Start opens the room, which can supply the send and
 * release delegates. Messages from the opponent go to the competitor bubble, and local messages go
 * to the player bubble.
 */
using System;
using UnityEngine;

public class OnlineChatCommunicate : MonoBehaviour
{
    public OnlineChatController controller;

    // Use this for initialization
    void Start()
    {
        FOnChat.ChatStartInformation info = new FOnChat.ChatStartInformation();

        Action<FOnChat.ChatMessage> _competitorMessage = (message) =>
        {
            controller.viewPanel.addCompetitorMessage(message.message);
        };

        // StartRoom takes both delegates by ref, so it can replace the no-op defaults declared
        // below.
        FOnChat.StartRoom(controller, info, _competitorMessage, ref pushMessage, ref release);
    }
    private void OnDestroy()
    {
        release();
    }

    /// <summary>
    /// The no-op defaults keep sendMessage and OnDestroy callable even if the room never assigns
    /// them.
    /// </summary>
    System.Action<FOnChat.ChatMessage> pushMessage = (message) => { };
    System.Action release = () => { };

    public void sendMessage(string str)
    {
        // The player's own bubble is shown locally before the message is pushed out.
        controller.viewPanel.addPlayerMessage(str);
        pushMessage(new FOnChat.ChatMessage { message = str });
    }
}
