/*
 * Fills a two-sided match header when the scene starts. For each side it spawns an avatar prefab,
 * chosen by hat id, under that side's online-avatar container, shows the name, and shows a flag
 * when the country code resolves. Scores are kept only in the two score Text fields: the getters
 * parse the text back and the setters write plain integers.
 */
using UnityEngine;
using UnityEngine.UI;

public class CountdownScoreViewController : MonoBehaviour
{
	public Text playerName;
	public Text playerScore;
	public Image playerAvatar;
	public RectTransform PlayerOnlineAvatar;
	public Image playerFlag;
	public ScoreViewHealthController playerHealth;
	public ScoreViewEffectController playerEffects;

	public Text competitorName;
	public Text competitorScore;
	public Image competitorAvatar;
	public RectTransform CompetitorOnlineAvatar;
	public Image competitorFlag;
	public ScoreViewHealthController competitorHealth;
	public ScoreViewEffectController competitorEffects;

	void Start()
	{
		// The resource path is "Online Avatar " plus the hat id, so hat 3 loads "Online Avatar 3".
		// Passing false keeps the prefab's local layout inside the container.
		var PlayerSpine = Instantiate(Resources.Load<OnlineCharacterSpineAvatarController>("Online Avatar " + OnlineLoadingCommunicate.playerInfo.hatid), PlayerOnlineAvatar, false);
		var CompetitorSpine = Instantiate(Resources.Load<OnlineCharacterSpineAvatarController>("Online Avatar " + OnlineLoadingCommunicate.pairedInformation.hatID), CompetitorOnlineAvatar, false);

		playerName.text = FOnUsername.getUsername();
		competitorName.text = OnlineLoadingCommunicate.pairedInformation.name;

		CountryList.CountryInfo country = CountryList.getCountryByCode(FOnUsername.countryID);
		// An unknown country code gives null, and the flag then keeps whatever sprite it already
		// had.
		if (country != null)
		{
			playerFlag.sprite = country.getFlag();
		}
		country = CountryList.getCountryByCode(OnlineLoadingCommunicate.pairedInformation.countryCode);
		if (country != null)
		{
			competitorFlag.sprite = country.getFlag();
		}
	}

	public void initContent()
    {

    }

	public int getPlayerScore()
	{
		int score = 0;
		// TryParse fails on text that is not a whole number, such as an empty field, and the
		// method then returns 0.
		int.TryParse(playerScore.text, out score);
		return score;
	}

	public void setPlayerScore(int score)
	{
		playerScore.text = score + "";	
	}

	public int getCompetitorScore()
	{
		int score = 0;
		int.TryParse(competitorScore.text, out score);
		return score;
	}

	public void setCompetitorScore(int score)
	{
		competitorScore.text = score + "";	
	}
}
