using UnityEngine;

public class OnlineGameplayReconnectController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public static OnlineGameplayReconnectController ShowPopup()
    {
        return UniGOFunc.InstantiatePopupAdsSize<OnlineGameplayReconnectController>("Reconnect Popup");
    }
}
