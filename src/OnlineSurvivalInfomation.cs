/*
 * Plain per-match counters; constructing one makes it the shared instance reached through the
 * static field i.
 */
using UnityEngine;

public class OnlineSurvivalInfomation {
    public static OnlineSurvivalInfomation i;

    public int playerScore;
    public int playerKill;
    public int playerHeadshot;
    public int competitorScore;
    public int competitorHeadshot;

    public OnlineSurvivalInfomation (){
        i = this;
    }
}
