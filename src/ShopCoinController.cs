using UnityEngine;

/// <summary>
/// The coin shop window. Its offers belong to the game's shop, outside the online part; show
/// opens the window (page: the shop's tab to open on).
/// </summary>
public class ShopCoinController : MonoBehaviour {
    public void show (int page) {
        gameObject.SetActive(true);
    }
}
