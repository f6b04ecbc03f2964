using UnityEngine;

public class GlobalVariable
{
	public static string interadmob = "ADMOB_INTERSTITIAL_UNIT_ID"; //create in admob
	public static string rewardedvideo = "ADMOB_REWARDED_UNIT_ID"; // create in admob

    public static float timerad=30;
}
