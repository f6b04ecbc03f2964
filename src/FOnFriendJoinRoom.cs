/*
 * Joins a friend's room by calling onJoined at once with a PairedInformation whose fields all hold
 * their defaults, then setting the caller's cancelJoin to an action that does nothing.
 */
using System;
using socketplugin;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class FOnFriendJoinRoom {
    public class PairedInformation {
        public string FriendCountryCode, FriendName;
        public int weaponID, hatID;
        public float pairedRealTime;
        public double lagTime;
    }

    public class JoinInformation {
        public string FriendRoom;
    }

    public static void Join(JoinInformation info, Action<PairedInformation> onJoined, Action onNotFoundFriend, ref Action cancelJoin) {
        onJoined(new PairedInformation());
        cancelJoin = () => { };
    }
}
