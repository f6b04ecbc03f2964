/*
 * Lays out a leaderboard inside a ScrollRect and animates the local player's move to a new rank.
 * setView rebuilds one row per entry from two inactive templates, using the player template at
 * playerIndex, then sizes the content and scrolls to the player's row. AnimateArrange, which needs
 * the items and playersInformation from setView, starts the player's row at its old slot and
 * tweens it home. Meanwhile each row it passes slides one slot, all in unscaled time.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static FOnTopPlayer;

public class OnlineTopPlayerArranger : MonoBehaviour
{

    public float paddingTop;
    public float paddingBottom;
    public float space;
    public AnimationCurve playerMoveCurve;
    public AnimationCurve anotherPlayerMoveDownCurve;
    public AnimationCurve anotherPlayerMoveUpCurve;
    public OnlineTopPlayerItemController player;
    public OnlineTopPlayerItemController anotherPlayer;

    RectTransform _rectTransform;
    OnlineTopPlayerItemController[] items;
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

    [System.NonSerialized]
    public FOnTopPlayer.PlayerList playersInformation;

    void Awake()
    {
        player.gameObject.SetActive(false);
        anotherPlayer.gameObject.SetActive(false);
        scrollRect = GetComponentInParent<ScrollRect>();
        scrollRectTransform = scrollRect.GetComponent<RectTransform>();
    }

    ScrollRect scrollRect;
    RectTransform scrollRectTransform;
    public float OffsetY;
    public void setView(FOnTopPlayer.PlayerList playersInformation)
    {
        this.playersInformation = playersInformation;
        // Walks children from the end, deleting every earlier row but keeping both templates.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            if (transform.GetChild(i) != player.transform && transform.GetChild(i) != anotherPlayer.transform)
                Destroy(transform.GetChild(i).gameObject);
        }

        // Stays 0 when playerIndex is not in the list, which scrolls to the top.
        float pos = 0;

        var lst = playersInformation.playersInformation;
        items = new OnlineTopPlayerItemController[lst.Length];
        for (int i = 0; i < lst.Length; i++)
        {
            OnlineTopPlayerItemController template = (i == playersInformation.playerIndex) ? player : anotherPlayer;
            var item = Instantiate<OnlineTopPlayerItemController>(template, template.transform.parent, false);
            // Rows step down from the top: with paddingTop 20 and space 100, row 0 sits at -70 and
            // row 2 at -270.
            item.rectTransform.anchoredPosition = new Vector2(item.rectTransform.anchoredPosition.x, -(paddingTop + space / 2 + space * i));
            item.setValue(lst[i], lst[i].rank);
            item.gameObject.SetActive(true);
            items[i] = item;
            if (i == playersInformation.playerIndex)
            {
                pos = item.rectTransform.anchoredPosition.y;
            }
        }
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lst.Length * space + paddingTop + paddingBottom);
        updateScrollRectCenter(pos);
    }

    /// <summary>
    /// value is a row's anchored y, negative downward. Rows within half a viewport of the top
    /// scroll to the top, and rows that far past the scrollable range scroll to the bottom. Others
    /// map linearly: viewport 400, content 1000 and distance 500 give (500 − 200) / 600 = 0.5. A
    /// zero range never reaches the division.
    /// </summary>
    void updateScrollRectCenter(float value)
    {
        float distanceToTop = Mathf.Abs(value + OffsetY);
        float maxDistanceToTop = Mathf.Max(scrollRect.content.rect.height - scrollRectTransform.rect.height, 0);
        float normalizedFromTop = 0;
        if (distanceToTop <= scrollRectTransform.rect.height / 2)
        {
            normalizedFromTop = 0;
        }
        else if (distanceToTop >= scrollRectTransform.rect.height / 2 + maxDistanceToTop)
        {
            normalizedFromTop = 1;
        }
        else
        {
            normalizedFromTop = (distanceToTop - (scrollRectTransform.rect.height / 2)) / maxDistanceToTop;
        }
        // verticalNormalizedPosition is 1 at the top, hence the inversion.
        scrollRect.verticalNormalizedPosition = 1 - normalizedFromTop;
    }

    public void AnimateArrange(int _playerIndex, int oldRank, int _oldIndex, float speed, float delay)
    {
        int playerIndex = Mathf.Min(_playerIndex, playersInformation.playersInformation.Length-1);
        int oldIndex = Mathf.Min(_oldIndex, playersInformation.playersInformation.Length - 1);
        PlayerInformation player = playersInformation.playersInformation[playerIndex];
        // Orders entries with the player's rank swapped for oldRank; the player's place in that
        // order is where its row starts. A valid oldIndex whose entry still holds oldRank
        // overrides it.
        var oldRankArr = playersInformation.playersInformation.OrderBy(info => info == player ? oldRank : info.rank).ToList();
        int newIndex = oldRankArr.IndexOf(player);
        if(oldIndex >= 0 && playersInformation.playersInformation[oldIndex].rank == oldRank)
        {
            newIndex = oldIndex;
        }
        OnlineTopPlayerItemController playerItem = items[playerIndex];
        float playerY = playerItem.rectTransform.anchoredPosition.y;
        OnlineTopPlayerItemController anotherPlayerItem = items[newIndex];
        float newPlayerY = anotherPlayerItem.rectTransform.anchoredPosition.y;
        // Three rows of spacing 100 give 300 units, which at speed 155 take about 1.94 s.
        float duration = Mathf.Abs(playerY - newPlayerY) / speed;

        // The row jumps to its old slot at once and, after delay, tweens back to its real slot
        // while keeping the scroll centred on it.
        playerItem.rectTransform.anchoredPosition = new Vector2(playerItem.rectTransform.anchoredPosition.x, newPlayerY);
        updateScrollRectCenter(newPlayerY);
        playerItem.StartCoroutine(UniGOFunc.delayCoroutineRealtime(() =>
        {
            TweenAction.addTweenAction(playerItem.gameObject, (value) =>
            {
                playerItem.rectTransform.anchoredPosition = new Vector2(playerItem.rectTransform.anchoredPosition.x, value);
                updateScrollRectCenter(value);
            }
            , new Vector2(newPlayerY, playerY), duration, playerMoveCurve).ignoreTimeScale(true);
        }, delay));

        // Player rose: rows between its real and old slot shift up a slot at once. Each then
        // tweens down a slot over 0.8 of the per-row time, later for rows nearer the player's
        // final slot, so each slides as the player's row passes it.
        if (playerIndex < newIndex)
        {
            var i = playerIndex + 1;
            int step = 0;
            while (i <= newIndex)
            {
                // Declared inside the loop, so each closure captures its own row.
                var item = items[i];
                var distance = Mathf.Abs(playerIndex - newIndex);
                float _duration = duration / distance;
                item.rectTransform.anchoredPosition = new Vector2(item.rectTransform.anchoredPosition.x, item.rectTransform.anchoredPosition.y + space);
                // Delay example: distance 3 and per-row time 0.5 give 1.1, 0.6 and 0.1 s for steps
                // 0, 1 and 2, plus delay.
                item.StartCoroutine(UniGOFunc.delayCoroutineRealtime(() =>
                {
                    TweenAction.addTweenAction(item.gameObject, (value) =>
                    {
                        item.rectTransform.anchoredPosition = new Vector2(item.rectTransform.anchoredPosition.x, value);
                    }
                    , new Vector2(item.rectTransform.anchoredPosition.y, item.rectTransform.anchoredPosition.y - space), _duration * 0.8f, anotherPlayerMoveUpCurve).ignoreTimeScale(true);
                }, Mathf.Max((distance - step) * _duration - _duration * 0.8f, 0) + delay));
                i++;
                step++;
            }
        }
        else if (playerIndex > newIndex)
        {
            // Player fell: the mirror case, shifting rows down a slot and tweening them back up.
            var i = playerIndex - 1;
            int step = 0;
            while (i >= newIndex)
            {
                var item = items[i];
                var distance = Mathf.Abs(playerIndex - newIndex);
                float _duration = duration / distance;
                item.rectTransform.anchoredPosition = new Vector2(item.rectTransform.anchoredPosition.x, item.rectTransform.anchoredPosition.y - space);

                item.StartCoroutine(UniGOFunc.delayCoroutineRealtime(() =>
                {
                    TweenAction.addTweenAction(item.gameObject, (value) =>
                    {
                        item.rectTransform.anchoredPosition = new Vector2(item.rectTransform.anchoredPosition.x, value);
                    }
                    , new Vector2(item.rectTransform.anchoredPosition.y, item.rectTransform.anchoredPosition.y + space), _duration * 0.8f, anotherPlayerMoveDownCurve).ignoreTimeScale(true);
                }, Mathf.Max((distance - step) * _duration - _duration * 0.8f, 0) + delay));
                i--;
                step++;
            }
        }
        // The player's row animates its rank from oldRank with the same duration and delay.
        items[playerIndex].animateRank(oldRank, duration, delay);

    }
}
