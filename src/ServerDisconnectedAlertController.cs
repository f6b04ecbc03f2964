/*
 * Alert popup for server maintenance. It puts time into the localized message, closes on the
 * button, and destroys itself when disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServerDisconnectedAlertController : MonoBehaviour
{
    public float time;
    public Text Description;
    public Popup popup;

    void Start()
    {
        Description.text = string.Format(GameLanguage.getText("OnlineServerMaintenanceDescription"), time);
    }

    public static ServerDisconnectedAlertController ShowPopup()
	{
        return UniGOFunc.InstantiatePopupAdsSize<ServerDisconnectedAlertController>("Server Disconnected Alert");
	}

	public void ButtonClicked()
	{
		popup.hide();
	}

	/// <summary>
	/// A disabled alert is destroyed rather than reused, so each ShowPopup call creates a new one.
	/// </summary>
	void OnDisable()
    {
        Destroy(this.gameObject);
    }
}
