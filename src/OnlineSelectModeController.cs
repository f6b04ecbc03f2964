/*
 * Second step of online setup. Choosing countdown or survival stores the mode in
 * OnlineLoadingCommunicate.mode, hides this view and shows the bet view, whose back button returns
 * here. Each time this view is enabled it shows the online player count for both modes.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineSelectModeController : MonoBehaviour
{
    public OnlineSelectBetController selectBetView;
    public Text countdownNumber;
    public Text survivalNumber;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void show  (){
        gameObject.SetActive (true);
    }

    public void hide  (){
        gameObject.SetActive (false);
    }

    public void Countdown(){
        OnlineLoadingCommunicate.mode = OnlineLoadingCommunicate.GameMode.countdown;
        hide ();

        selectBetView.show ();
    }

    public void Survival(){
        OnlineLoadingCommunicate.mode = OnlineLoadingCommunicate.GameMode.survival;
        hide ();

        selectBetView.show ();
    }

    void OnEnable (){
        // The labels are left as they are until both Text fields are assigned and
        // OnlineLoginUIController.successInfo is set.
        if (countdownNumber == null || survivalNumber == null || OnlineLoginUIController.successInfo == null)
            return;
        countdownNumber.text = GameLanguage.getText ("OnlinePeopleCount") + " " + socketplugin.ShareNetWork.timesmodenumberonline + "";
        survivalNumber.text = GameLanguage.getText ("OnlinePeopleCount") + " " + socketplugin.ShareNetWork.survalmodenumberonline + "";
    }
}
