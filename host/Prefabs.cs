/*
 * Registers with EngineHost a factory for each named prefab, building its object tree from
 * SceneKit parts instead of an asset file. Register adds the two popups, the coin shop, one avatar
 * per hat and the two chat layouts. Chat builds the message picker and the view panel, and Bubbles
 * and Bubble add each player's bubble place with its left and right templates. Components are
 * linked by assigning their fields directly, and buttons are wired to controller methods through
 * MatchScenes.Button or an added Button's onClick.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    // The prefabs: those src/ loads from Resources by path, and the two chat layouts the match
    // scenes reference. Each is built once, as an asset, on its first load.
    internal static class Prefabs
    {
        /// <summary>
        /// Each constant is both the registered prefab name and the root object's name passed to
        /// Chat, so the two always match.
        /// </summary>
        public const string LeftHandChat = "Online Chat Left Hand";
        public const string RightHandChat = "Online Chat Right Hand";

        // The hats the shop gives (ShopArmorList.GetNextUseArmor): each has its avatar.
        const int HatCount = 10;

        public static void Register()
        {
            EngineHost.RegisterPrefab("Reconnect Popup", () =>
            {
                var popup = SceneKit.Make<OnlineGameplayReconnectController>("Reconnect Popup");
                SceneKit.Label("Description", popup.transform, "Connection lost.");
                var reconnect = SceneKit.Make<OnlineReconnectButtonController>("Reconnect Button", popup.transform);
                // The Button sits on the same object as the reconnect controller, so a click on
                // that object calls its Reconnect.
                reconnect.gameObject.AddComponent<Button>().onClick.AddListener(reconnect.Reconnect);
                return popup.gameObject;
            });
            EngineHost.RegisterPrefab("Server Disconnected Alert", () =>
            {
                var alert = SceneKit.Make<ServerDisconnectedAlertController>("Server Disconnected Alert");
                // The alert's popup is the Popup on its own root, and its Description label and OK
                // button are children of that root.
                alert.popup = alert.gameObject.AddComponent<Popup>();
                alert.time = 30;
                alert.Description = SceneKit.Label("Description", alert.transform);
                MatchScenes.Button("OK Button", alert.transform, alert.ButtonClicked);
                return alert.gameObject;
            });
            // Hidden until show opens it.
            EngineHost.RegisterPrefab("ShopCoins", () =>
            {
                var shop = SceneKit.Make<ShopCoinController>("ShopCoins", null, false);
                var popup = shop.gameObject.AddComponent<Popup>();
                // Close hides the Popup on the shop's own root instead of destroying the object.
                MatchScenes.Button("Close Button", shop.transform, popup.hide);
                return shop.gameObject;
            });
            for (int hat = 0; hat < HatCount; hat++)
            {
                // name is declared inside the loop so each factory captures its own string. A for
                // loop shares hat across iterations, so capturing hat would make every factory see
                // 10. Hat 3 registers and builds "Online Avatar 3".
                string name = "Online Avatar " + hat;
                EngineHost.RegisterPrefab(name, () =>
                {
                    var avatar = SceneKit.Make<OnlineCharacterSpineAvatarController>(name);
                    avatar.SkeletonGraphic = SceneKit.Make<SkeletonGraphic>("Skeleton", avatar.transform);
                    return avatar.gameObject;
                });
            }
            // Left hand passes side -1: the chat button goes to x -500, the player's bubbles to x
            // 300 and the competitor's to x -300.
            EngineHost.RegisterPrefab(LeftHandChat, () => Chat(LeftHandChat, -1));
            EngineHost.RegisterPrefab(RightHandChat, () => Chat(RightHandChat, 1));
        }

        // The in-match chat: the button opening the phrase and emoticon list, and the bubbles of
        // both players. side 1 puts the chat button on the right and the player's bubbles on the
        // left; -1 mirrors it.
        static GameObject Chat(string name, int side)
        {
            var chat = SceneKit.Make<OnlineChatController>(name);
            // The controller and its communicate component point at each other, and both sit on
            // the chat root.
            chat.serverCommunicate = chat.gameObject.AddComponent<OnlineChatCommunicate>();
            chat.serverCommunicate.controller = chat;

            chat.selectMessage = SceneKit.Make<OnlineChatSelectMessageController>("Select Message", chat.transform);
            // The picker's Popup starts inactive, and every message, emoticon and the close button
            // are parented to it, so they show and hide together.
            chat.selectMessage.popup = SceneKit.Make<Popup>("Popup", chat.selectMessage.transform, false);
            Transform list = chat.selectMessage.popup.transform;
            for (int i = 0; i < OnlineChatMessageList.messages.Length; i++)
            {
                var item = SceneKit.Make<OnlineChatSelectMessageItemController>("Message " + i, list);
                // messageID is the index into OnlineChatMessageList.messages. The emoticon loop
                // reuses the same field for indexes into ChatEmoticonList.emos, so both kinds
                // start at 0 and only the item type tells them apart.
                item.messageID = i;
                item.message = SceneKit.Label("Text", item.transform);
                MatchScenes.Button("Button", item.transform, item.sendMessage);
            }
            for (int i = 0; i < ChatEmoticonList.emos.Length; i++)
            {
                var item = SceneKit.Make<OnlineChatSelectEmoticonItemController>("Emoticon " + i, list);
                item.messageID = i;
                item.emoticon = SceneKit.Make<Image>("Image", item.transform);
                MatchScenes.Button("Button", item.transform, item.sendMessage);
            }
            MatchScenes.Button("Close Button", list, chat.selectMessage.hide);
            // side scales x: side 1 puts the button at (500, -300) and side -1 at (-500, -300).
            MatchScenes.Button("Chat Button", chat.transform, chat.selectMessage.show)
                .transform.localPosition = new Vector3(side * 500, -300, 0);

            var panel = chat.viewPanel = SceneKit.Make<OnlineChatViewPanelController>("View Panel", chat.transform);
            panel.anim = panel.gameObject.AddComponent<Animator>();
            panel.scrollRect = SceneKit.Make<ScrollRect>("Scroll", panel.transform);
            panel.scrollRect.content = SceneKit.Obj("Content", panel.scrollRect.transform).GetComponent<RectTransform>();
            panel.text = SceneKit.Label("Text", panel.scrollRect.content);
            panel.playerBubble = Bubbles("Player Bubble", panel.transform, -side * 300);
            panel.competitorBubble = Bubbles("Competitor Bubble", panel.transform, side * 300);
            return chat.gameObject;
        }

        // One player's bubble place, at x, with a hidden bubble template for each side it can
        // point to.
        static OnlineChatViewBubbleMessageController Bubbles(string name, Transform parent, float x)
        {
            var place = SceneKit.Make<OnlineChatViewBubbleMessageController>(name, parent);
            place.transform.localPosition = new Vector3(x, 0, 0);
            place.prefabLeft = Bubble("Bubble Left", place.transform);
            place.prefabRight = Bubble("Bubble Right", place.transform);
            return place;
        }

        /// <summary>
        /// The template is created inactive. Its text bubble child is active and its emoticon
        /// bubble child starts inactive, so text is the part shown until the emoticon part is
        /// turned on.
        /// </summary>
        static OnlineChatViewBubbleController Bubble(string name, Transform parent)
        {
            var bubble = SceneKit.Make<OnlineChatViewBubbleController>(name, parent, false);
            bubble.gameObject.AddComponent<Animator>();
            bubble.textBubble = SceneKit.Obj("Text Bubble", bubble.transform).transform;
            bubble.content = SceneKit.Label("Content", bubble.textBubble);
            bubble.emoticonBubble = SceneKit.Obj("Emoticon Bubble", bubble.transform, false).transform;
            bubble.emoticon = SceneKit.Make<Image>("Emoticon", bubble.emoticonBubble);
            return bubble;
        }
    }
}
