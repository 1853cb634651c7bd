using UnityEngine;

public class BTMarble : MonoBehaviour {
	public GameEnum.PlayerType myPlayerType;
	public GameObject CurrentNode;

	/// <summary>
	/// May its player pick it now. Player1 moves first.
	/// </summary>
	public bool IsMovable { get; private set; }

	void Start () {
		IsMovable = myPlayerType == GameEnum.PlayerType.Player1;
		// The marble stands one unit in front of its node. Only the spawning phone linked the node, so
		// the other phone's node learns its marble here.
		foreach (BTNodeScript node in FindObjectsOfType (typeof(BTNodeScript))) {
			if (node.transform.position == transform.position - Vector3.back) {
				node.myMarble = gameObject;
				CurrentNode = node.gameObject;
			}
		}
	}

	// A captured marble leaves the board: it is put beside it, off every node, and moves no more.
	public void MovetoBoard () {
		transform.position = new Vector3 (myPlayerType == GameEnum.PlayerType.Player1 ? -2 : 6, transform.position.y, -1);
		CurrentNode = null;
		IsMovable = false;
	}

	// The turn passes: the other player's marbles on the board become movable...
	public void BroadCastMarbleEnable () {
		SetMovable (false, true);
	}

	// ...and the mover's stop.
	public void BroadCastMarbleDisable () {
		SetMovable (true, false);
	}

	public void OnEnableMarble () {
		IsMovable = true;
	}

	void SetMovable (bool mine, bool movable) {
		foreach (BTMarble marble in FindObjectsOfType (typeof(BTMarble))) {
			if ((marble.myPlayerType == myPlayerType) == mine && marble.CurrentNode != null) {
				marble.IsMovable = movable;
			}
		}
	}
}
