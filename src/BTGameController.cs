/*
 * Keeps the most recently awakened controller in a static field; game over only prints the winner
 * and value.
 */
using UnityEngine;

public class BTGameController : MonoBehaviour {
	public static BTGameController instance;
	public GameObject selectedNode1;

	void Awake () {
		instance = this;
	}

	public void OnGameOver (GameEnum.PlayerType winner, int value) {
		print ("Game over: " + winner + " wins, " + value);
	}
}
