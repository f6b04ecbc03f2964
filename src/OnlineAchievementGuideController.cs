/*
 * Fills five leaderboard reward labels once at start, each from the localized reward format with
 * its place number and the bonus coin of the OnlineTopAchievement asset loaded from Resources
 * under the matching numbered name.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineAchievementGuideController : MonoBehaviour
{
    public Text Top1;
    public Text Top2;
    public Text Top3;
    public Text Top4;
    public Text Top5;

    void Start()
    {
        // Places 1 to 3 also append a fixed "+ 1" after the coin amount; places 4 and 5 show coins
        // only.
        Top1.text = string.Format(GameLanguage.getText("OnlineTopPlayerRewardText"), 1) + " " + Resources.Load<OnlineTopAchievement>("OnlineTopAchievement1").getBonusCoin() + "    + 1";
        Top2.text = string.Format(GameLanguage.getText("OnlineTopPlayerRewardText"), 2) + " " + Resources.Load<OnlineTopAchievement>("OnlineTopAchievement2").getBonusCoin() + "    + 1";
        Top3.text = string.Format(GameLanguage.getText("OnlineTopPlayerRewardText"), 3) + " " + Resources.Load<OnlineTopAchievement>("OnlineTopAchievement3").getBonusCoin() + "    + 1";
        Top4.text = string.Format(GameLanguage.getText("OnlineTopPlayerRewardText"), 4) + " " + Resources.Load<OnlineTopAchievement>("OnlineTopAchievement4").getBonusCoin();
        Top5.text = string.Format(GameLanguage.getText("OnlineTopPlayerRewardText"), 5) + " " + Resources.Load<OnlineTopAchievement>("OnlineTopAchievement5").getBonusCoin();
    }


}
