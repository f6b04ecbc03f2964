/*
 * Statistics for a single match. Creating an instance makes it the current one in the static field
 * i.
 */
using UnityEngine;

public class OnlineCountdownInformation
{
    public static OnlineCountdownInformation i;
    public int playerScore;
    public int playerKill;
    public int playerHeadshot;
    public int competitorScore;
    public int competitorHeadshot;
    public OnlineCountdownInformation()
    {
        i = this;
    }
}
