/*
 * Fills one leaderboard row from a FOnTopPlayer.PlayerInformation and can animate its rank number
 * counting from an earlier rank to the current one.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineTopPlayerItemController : MonoBehaviour
{
	public Transform[] rankIndexs;
	public Text number;
	public Text playerName;
	public Text score;
	public Image flag;
	public Image background;
	public Sprite[] backgroundSprite;
	public int maxNameSize;
	[System.NonSerialized]
	public FOnTopPlayer.PlayerInformation info;

	private RectTransform _rectTransform;

	public RectTransform rectTransform
	{
		get
		{
			if (_rectTransform == null)
			{
				_rectTransform = GetComponent<RectTransform>();
			}

			return _rectTransform;
		}
	}

	// Start is called before the first frame update
	void Start()
	{

	}

	public void setValue(FOnTopPlayer.PlayerInformation info, int index)
	{
		this.info = info;

		number.text = (info.rank + 1).ToString();
		// Names longer than maxNameSize are cut to that length and get "..." appended. For
		// example, with maxNameSize 8, "abcdefghijk" becomes "abcdefgh...".
		playerName.text = maxNameSize < info.name.Length ? info.name.Substring(0, Mathf.Min(maxNameSize, info.name.Length)) + "..." : info.name;
		score.text = info.coin.ToString();
		flag.sprite = CountryList.getCountryByCode(info.countryCode).getFlag();

		// The index cycles through the background sprites by modulo and shows a single rank badge.
		// Any index past the last badge shows the last one.
		background.sprite = backgroundSprite[index % backgroundSprite.Length];
		foreach (Transform transform in rankIndexs)
		{
			transform.gameObject.SetActive(false);
		}
		rankIndexs[Mathf.Min(index, rankIndexs.Length - 1)].gameObject.SetActive(true);
	}

	public void animateRank(int rankFrom, float duration, float delay)
	{
		// Ranks are stored 0-based and shown 1-based. After the delay, the tween runs in real time
		// regardless of timeScale and rounds each interpolated value for display.
		number.text = (rankFrom + 1).ToString();
		StartCoroutine(UniGOFunc.delayCoroutine(() =>
		{
			TweenAction action = TweenAction.addTweenAction(gameObject, (value) =>
			{
				number.text = Mathf.RoundToInt(value).ToString();
			}, new Vector2(rankFrom + 1, info.rank + 1), duration, null).ignoreTimeScale(true);

			action.clampDeltaTime = 0.03f;
		}, delay));
	}
}
