// Stands in for the device's share sheet (a platform feature): it prints what would be shared.
using UnityEngine;

public static class GlobalFunction {
    public static void onePlayerShareScore () {
        Debug.Log("Share: my best score is " + GamePref.getScore());
    }
}
