using UnityEngine;

/// <summary>
/// The settings and the score that the scenes share.
/// </summary>
public class Game {
	public static int player1Score, player2Score, totalCoins, myBetAmount, opponentBetAmount;
	public static string myName, opponentName, offlineUserName, facebookUserName;

	public static void SaveGameSettings () {
		PlayerPrefs.SetInt ("totalCoins", totalCoins);
		PlayerPrefs.SetInt ("myBetAmount", myBetAmount);
		PlayerPrefs.SetString ("offlineUserName", offlineUserName);
		PlayerPrefs.Save ();
	}
}
