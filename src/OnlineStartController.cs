using System;
using System.Globalization;
using socketplugin;
using UnityEngine;

/// <summary>
/// The start of the online part ("Start Menu" scene): opens the session to the game server that
/// the setting GAME_SERVER names ("host:port", 127.0.0.1:5055 when unset) and takes the player's
/// country from the machine's region.
/// </summary>
public class OnlineStartController : MonoBehaviour {
    void Start () {
        string server = Environment.GetEnvironmentVariable("GAME_SERVER");
        if (string.IsNullOrEmpty(server)) server = "127.0.0.1:5055";
        int separator = server.LastIndexOf(':');
        // A first connect that fails is retried on the address the socket client keeps.
        ShareNetWork.connect(server.Substring(0, separator), int.Parse(server.Substring(separator + 1)));
        FOnStatus.IPPortConnected = true;

        // "IV" is the invariant region of a machine set to no country.
        string region = RegionInfo.CurrentRegion.TwoLetterISORegionName;
        FOnUsername.countryID = region == "IV" ? "US" : region;
    }
}
