/*
 * Supplies leaderboard data. A PlayerList is built from socketplugin.ShareNetWork.liranking,
 * either at once if it is already filled or when the ranking-done event fires. Separately, a
 * PlayerList is saved to and loaded from PlayerPrefs as JSON under the TopPlayer key.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable] public static class FOnTopPlayer {
		[Serializable] public class PlayerList {
			/// <summary>
			/// Position of the local player's entry within playersInformation, or -1 when none
			/// matches.
			/// </summary>
			public int					 playerIndex;
			public PlayerInformation[] playersInformation;
	}
		[Serializable] public class PlayerInformation {
			public int		 rank;
			public string name;
			public int		 coin;
			public string countryCode;
	}

	static string playerListKey = "TopPlayer";





	/// <summary>
	/// Returns the PlayerList stored in PlayerPrefs; fresh ranking data arrives only through
	/// updateInfo. release is assigned, replacing any earlier value, and only when waiting for the
	/// ranking.
	/// </summary>
	public static PlayerList requestTopPlayerInformation(
		object receiveObject,
		Action<PlayerList> updateInfo, ref Action release
	) {
		if(socketplugin.ShareNetWork.liranking != null && socketplugin.ShareNetWork.liranking.Count != 0) {
			updateInfo(getRanking());
		} else {
			OCAction success = new OCAction{ obj = receiveObject, action = () => {
				updateInfo(getRanking());
			}};
			OnlineCommunicateLoginController.i.onDoneRanking.Add(success);
			release = () => { OnlineCommunicateLoginController.i.onDoneRanking.Remove(success); };
		}
		return getPlayerList();
	}


	public static PlayerList getPlayerList () {
			string json = PlayerPrefs.GetString(playerListKey, string.Empty);
			return JsonUtility.FromJson<PlayerList>(json);
	}
	public static void setPlayerList (PlayerList playerList) {
			string json = JsonUtility.ToJson(playerList);
			PlayerPrefs.SetString(playerListKey, json);
			PlayerPrefs.Save();
	}







	public static PlayerList getRanking() {
		// Score is cast to int, so any fractional part is dropped.
		PlayerInformation[] playerList = socketplugin.ShareNetWork.liranking.Select (rankInformation => new PlayerInformation{
			rank		 			= rankInformation.i,
			name 		 		  = rankInformation.name,
			coin 		 		  = (int)rankInformation.score,
			countryCode = rankInformation.countrycode,
		}).ToArray();
		// Matches on rank rather than array position; FindIndex returns -1 if no rank equals
		// yourindexranking.
		int playerIndex = playerList.ToList().FindIndex(player => player.rank == socketplugin.ShareNetWork.yourindexranking);
		return new PlayerList {
			 playerIndex = playerIndex,
			playersInformation = playerList,
		};
	}
}
