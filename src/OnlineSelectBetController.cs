/*
 * Stake picker for online play. The single button bets a fixed 1000 coins, and the all-in button
 * bets the whole balance but needs at least 5000. If the player has too few coins, the shortfall
 * popup opens instead. The stake is stored in OnlineLoadingCommunicate.betCoin before
 * OnlineSceneManager.loadLoading is called, and the back button returns to the mode view.
 */
using UnityEngine;

public class OnlineSelectBetController : MonoBehaviour
{
    public OnlineSelectModeController selectMode;
    public OnlineSelectBetNotEnoughCoinController notEnoughCoinPopup;
    // Start is called before the first frame update
    void Start()
    {
    }

    public void singleButton()
    {
        if (GamePref.getCoin() < 1000)
        {
            notEnoughCoinPopup.show(0);
            return;
        }
        OnlineLoadingCommunicate.betCoin = 1000;
        goLoading();
    }

    public void allinButton()
    {
        if (GamePref.getCoin() < 5000)
        {
            notEnoughCoinPopup.show(1);
            return;
        }
        OnlineLoadingCommunicate.betCoin = GamePref.getCoin();
        goLoading();
    }

    private void goLoading()
    {
        OnlineSceneManager.loadLoading();
    }

    public void backButton()
    {
        gameObject.SetActive(false);
        selectMode.gameObject.SetActive(true);
    }

    public void show()
    {
        gameObject.SetActive(true);
    }
}
