/*
 * Spawns each side's marbles onto the board's start nodes once a networked game is running. The
 * server places Player1 marbles from prefab 0 in group 0, and the client places Player2 marbles
 * from prefab 1 in group 1. Each marble is linked to its node through BTNodeScript.myMarble and
 * placed under a per-player parent created in Start, so Start must run before GenerateMarbles.
 */
using UnityEngine;

public class BTMarblesGenerator : MonoBehaviour
{

	public GameObject[] marblePrefab;
	private float startTime;
	public  GameObject[] player1MarblesRef;
	public  GameObject[] player2MarblesRef;


	private GameObject player1Marbles;
	private GameObject player2Marbles;

	void Start ()
	{
		startTime = Time.time;
		player1Marbles = new GameObject ("Player1Marbles");
		player2Marbles = new GameObject ("Player2Marbles");
		// Marbles are placed once, two seconds after Start.
		Invoke ("GenerateMarbles", 2);
	}

	void GenerateMarbles ()
	{
				// Both reference arrays are read at indices 0 to 3, so each needs at least four
				// groups. The children of each group are the nodes to fill.
				for (int i = 0; i < 4; i++) {
						if (Network.isServer) {

						
							print ("server is Generating");
								for (int j = 0; j < player1MarblesRef[i].transform.childCount; j++) {
										// Adding Vector3.back shifts the marble one unit toward
										// negative z, in front of its node.
										GameObject go = (GameObject)Network.Instantiate (marblePrefab [0], player1MarblesRef [i].transform.GetChild (j).position + Vector3.back, Quaternion.identity, 0);
										go.GetComponent<BTMarble> ().myPlayerType = GameEnum.PlayerType.Player1;
										player1MarblesRef [i].transform.GetChild (j).GetComponent<BTNodeScript> ().myMarble = go;
										go.transform.parent = player1Marbles.transform;

								}


						} else if (Network.isClient) {
							print ("Client is generating ");
								for (int j = 0; j < player2MarblesRef[i].transform.childCount; j++) {
										GameObject go = (GameObject)Network.Instantiate (marblePrefab [1], player2MarblesRef [i].transform.GetChild (j).position + Vector3.back, Quaternion.identity, 1);
										go.GetComponent<BTMarble> ().myPlayerType = GameEnum.PlayerType.Player2;
										player2MarblesRef [i].transform.GetChild (j).GetComponent<BTNodeScript> ().myMarble = go;
										go.transform.parent = player2Marbles.transform;
								}

						}
				}
		}
}
