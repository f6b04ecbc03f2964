/*
 * Makes the device vibrate through Unity's Handheld API each time it is called.
 */
using UnityEngine;

public static class VibrateButtonController {
    public static void Vibrate () {
        Handheld.Vibrate();
    }
}
