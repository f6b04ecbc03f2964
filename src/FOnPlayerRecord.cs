/*
 * Collects per-mode results from FOnUserPref into one Records value and stores it as JSON in
 * PlayerPrefs under a single key. requestPlayerRecord passes a freshly built Records to the
 * caller's callback and then reads back what is stored, so the value it returns includes the
 * callback's work only if that callback called saveRecord.
 */
using System;
using UnityEngine;

[Serializable]
public static class FOnPlayerRecord
{
    [Serializable]
    public class Records
    {
        public int win, draw, lose, mwin, kills, headshot, best_countdown_score;
        public float best_survival_time;
    }

    private static string playerRecordsKey = "PlayerRecords";
    
    /// <summary>
    /// The returned record is re-read from PlayerPrefs, not the object handed to updateRecord.
    /// Wins, draws, losses, kills and headshots add the countdown and survival totals together,
    /// while the two bests come from one mode each.
    /// </summary>
    public static Records requestPlayerRecord(Action<Records> updateRecord)
    {
        updateRecord.Invoke(new Records
        {
            win = FOnUserPref.CountdownScore.getWin() + FOnUserPref.SurvivalScore.getWin(),
            draw = FOnUserPref.CountdownScore.getDraw() + FOnUserPref.SurvivalScore.getDraw(),
            lose = FOnUserPref.CountdownScore.getLose() + FOnUserPref.SurvivalScore.getLose(),
            mwin = FOnUserPref.getMultiWin(),
            kills = FOnUserPref.CountdownScore.getKills() + FOnUserPref.SurvivalScore.getKills(),
            headshot = FOnUserPref.CountdownScore.getHeadshots() + FOnUserPref.SurvivalScore.getHeadshots(),
            best_survival_time = FOnUserPref.SurvivalScore.getBestTime(),
            best_countdown_score = FOnUserPref.CountdownScore.getBestScore()
        });
        return getPlayerRecord();
    }
    
    public static Records getPlayerRecord()
    {
        return JsonUtility.FromJson<Records>(PlayerPrefs.GetString(playerRecordsKey, string.Empty));
    }
    
    public static void saveRecord(Records records)
    {
        PlayerPrefs.SetString(playerRecordsKey, JsonUtility.ToJson(records));
        // Save writes PlayerPrefs out immediately instead of waiting for the application to quit.
        PlayerPrefs.Save();
    }
}
