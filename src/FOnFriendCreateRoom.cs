/*
 * Calls onCreatedRoom synchronously with a new, empty RoomInformation, then assigns LeaveRoom an
 * empty action, replacing whatever delegate the caller passed in.
 */
using UnityEngine;

public static class FOnFriendCreateRoom
{
    public class RoomInformation
    {
    }

    public class Info
    {
        public int weaponID;
        public int hatID;
    }

    public static void CreateRoom (
            Info info,
            System.Action<RoomInformation> onCreatedRoom,
            System.Action<FOnFriendJoinRoom.PairedInformation> onFriendInvite,
            ref System.Action LeaveRoom) {
        onCreatedRoom(new RoomInformation());

        LeaveRoom = ()=>{
        };
    }
}
