/*
 * Scene root for online mode selection. It shows the initialize view on Awake, sets time scale
 * back to 1, and handles the back, reconnect and create-room buttons.
 */
using UnityEngine;

public class OnlineSelectPlayModeSceneController : MonoBehaviour
{
    public OnlineInitializeUIController initializeView;
    public OnlineSelectBetController betController;

    private void Awake()
    {
        initializeView.gameObject.SetActive(true);
    }

    void Start()
    {
        Time.timeScale = 1;
    }

    public void backButton()
    {
        // While the bet panel is open, back goes to the panel's own handler instead of logging
        // out.
        if (betController.gameObject.activeInHierarchy)
        {
            betController.backButton();
            return;
        }

        OnlineCommunicateLoginController.i.LogOut();
        SceneManager.startMenu();
    }

    public void Reconnect()
    {
        OnlineInitializeUIController.ForceInitialize = true;
        OnlineCommunicateLoginController.i.LogOut();

        OnlineSceneManager.loadSelectMode();
    }

    public void CreateRoomButton()
    {
        OnlineSceneManager.loadFriendPlay();
    }
}
