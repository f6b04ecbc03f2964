/*
 * Popup that tells the player how many coins a bet needs and can open the coin shop.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineSelectBetNotEnoughCoinController : MonoBehaviour
{
    public Text Description;
    public Popup popup;

    private ShopCoinController shopCoin;

    void Start()
    {

    }

    public void show(int index)
    {
        // Index 0 needs 1000 coins and any other index needs 5000. The amount fills the
        // placeholder in the localized description.
        int require = index == 0 ? 1000 : 5000;
        Description.text = string.Format(GameLanguage.getText("OnlineNECDescription"), require);
        popup.show();
    }

    public void showShopCoin()
    {
        // The coin shop is created once on the upper canvas and reused after that.
        if (shopCoin == null)
        {
            shopCoin = Instantiate(Resources.Load<ShopCoinController>("ShopCoins"), UniGOFunc.uppderCanvas().transform, false);
        }

        shopCoin.show(1);
        popup.hide();
    }
}
