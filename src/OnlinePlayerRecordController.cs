/*
 * Shows the player's online record in a row of labels. If requestPlayerRecord returns a record
 * right away, it is shown at once. Records delivered later through the callback are shown at the
 * end of that frame. Every record shown is also passed to saveRecord.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OnlinePlayerRecordController : MonoBehaviour
{
    public Text win;
    public Text draw;
    public Text lose;
    public Text mwin;
    public Text win_ratio;
    public Text kills;
    public Text headshot;
    public Text survival_score;
    public Text countdown_score;

	void Start()
	{
        FOnPlayerRecord.Records currentRecords = FOnPlayerRecord.requestPlayerRecord(delegate (FOnPlayerRecord.Records records)
        {
            StartCoroutine(_setRecord(records));
        });

        if (currentRecords != null)
        {
            setRecord(currentRecords);
        }
	}

    IEnumerator _setRecord(FOnPlayerRecord.Records records)
    {
        yield return new WaitForEndOfFrame();
        setRecord(records);
    }

	public void setRecord(FOnPlayerRecord.Records records)
    {
        FOnPlayerRecord.saveRecord(records);

		win.text = records.win + "";
		draw.text = records.draw + "";
		lose.text = records.lose + "";
		mwin.text = records.mwin + "";

		// Draws are not counted: 6 wins and 2 losses give 75%. With no wins or losses the division
		// is 0/0, which gives NaN and shows as 0%.
		float ratio = (float)(records.win) / (records.win + records.lose);

        if (float.IsNaN(ratio))
        {
            ratio = 0;
        }

		win_ratio.text = Mathf.RoundToInt(ratio * 100) + "%";
		kills.text = records.kills + "";
        headshot.text = records.headshot + "";
        // The best survival time is formatted by CountdownController.secondsToString, not shown as
        // a raw number.
        survival_score.text = CountdownController.secondsToString(records.best_survival_time);
        countdown_score.text = records.best_countdown_score + "";
	}
}
