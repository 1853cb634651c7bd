/*
 * Each node is one board point. It finds its neighbours by raycast in Awake and turns taps into
 * selecting and moving marbles, shared through BTGameController.instance.selectedNode1. A first
 * tap on a movable marble of this device's side selects it, and a second tap on that node
 * deselects it. A tap on another node tries a one-step move to an empty neighbour, or a jump over
 * an opponent's marble to the empty node beyond, which removes that marble and scores. Taps that
 * pass the ownership check are also sent by RPC, so the opponent runs the same steps.
 */
using UnityEngine;

public class BTNodeScript : MonoBehaviour
{
		/// <summary>
		/// Directions this node links to, set in the inspector; Awake fills nodeTransform at the
		/// same indices.
		/// </summary>
		public GameEnum.NodeDirection[]						myDirections;
		/// <summary>
		/// Neighbour for each direction slot, found by raycast; a slot stays null when its
		/// direction is None or nothing is hit.
		/// </summary>
		public Transform[] 									nodeTransform;
		public GameObject 									myMarble;
		bool 											haveMarble 												= false;
		bool 											isMovable 												= false;
		Vector3 										southWest 												= new Vector3 (-1, -1, 0);

		/// <summary>
		/// Recomputed from myMarble on every read, so assigning myMarble is what changes it.
		/// </summary>
		public bool  HaveMarble {
				get {
						if (myMarble != null) {
								haveMarble = true;
						} else {
								haveMarble = false;
						}
						return haveMarble;
				}
		}

		public Vector3 SouthWest {
			get{
				return southWest;
			}
		}

		//RPC : only for Input on Tap in multiplayer.... _OnMouseDown() is attached to (in BTNodeScript script)
		//BTMarble Script _OnMouseDown() {RPC of these are been used from BTNodeScript Script on server side and client side}

		[RPC] void _OnMouseDown (NetworkViewID _networkviewId)
		{
				// The RPC carries the sender's view ID, and only the node with a matching ID acts.
				// This replays the opponent's tap without the ownership check the sender already
				// made; a marble that may not move now is selected on neither device.
				if (_networkviewId != networkView.viewID) {
						return;
				}

				if (BTGameController.instance.selectedNode1 == null && HaveMarble && myMarble.GetComponent<BTMarble> ().IsMovable) {
						iTween.ScaleTo (myMarble, iTween.Hash ("x", 1.2f, "y", 1.2f, "z", 1.2f, "time", 0.2F));

						BTGameController.instance.selectedNode1 = gameObject;
				} else if (BTGameController.instance.selectedNode1 != null && BTGameController.instance.selectedNode1 == gameObject) {
						iTween.ScaleTo (myMarble, iTween.Hash ("x", 1, "y", 1, "time", 0.2F));
						BTGameController.instance.selectedNode1 = null;
				} else if (BTGameController.instance.selectedNode1 != null && BTGameController.instance.selectedNode1 != gameObject) {
						// Uses this device's selectedNode1, which the earlier forwarded tap set,
						// so the move repeats on the opponent's device.
						MoveSelectedMarbleHere ();
				}

		}




		private void OnMouseDown ()
		{

				// The server plays Player1 and the client plays Player2, as in the spawning code.
				// A tap on the other side's marble only plays the wrong sound and is not
				// forwarded.
				if (myMarble != null && myMarble.GetComponent<BTMarble> ().myPlayerType == GameEnum.PlayerType.Player1 && Network.isClient) {
						AudioManager.Instance.wrongTapSound.Play ();
						return;
				} else if (myMarble != null && myMarble.GetComponent<BTMarble> ().myPlayerType == GameEnum.PlayerType.Player2 && Network.isServer) {
						AudioManager.Instance.wrongTapSound.Play ();
						return;
				}

				// Sent before the local steps, for every tap that passed the check, including taps
				// that end up selecting or moving nothing.
				networkView.RPC ("_OnMouseDown", BluetoothMultiplayerAndroidController.opponentPlayer, networkView.viewID);

				if (BTGameController.instance.selectedNode1 == null && HaveMarble && myMarble.GetComponent<BTMarble> ().IsMovable) {
						iTween.ScaleTo (myMarble, iTween.Hash ("x", 1.2f, "y", 1.2f, "time", 0.2F));

						if (Network.isServer && myMarble.GetComponent<BTMarble> ().myPlayerType == GameEnum.PlayerType.Player1) {
								BTGameController.instance.selectedNode1 = gameObject;
								AudioManager.Instance.correctTapSound.Play ();
						} else if (Network.isClient && myMarble.GetComponent<BTMarble> ().myPlayerType == GameEnum.PlayerType.Player2) {
								BTGameController.instance.selectedNode1 = gameObject;
								AudioManager.Instance.correctTapSound.Play ();
						}
				} else if (BTGameController.instance.selectedNode1 != null && BTGameController.instance.selectedNode1 == gameObject) {
						iTween.ScaleTo (myMarble, iTween.Hash ("x", 1, "y", 1, "time", 0.2F));
						BTGameController.instance.selectedNode1 = null;
				} else if (BTGameController.instance.selectedNode1 != null && BTGameController.instance.selectedNode1 != gameObject) {
						MoveSelectedMarbleHere ();
				}
		}


		void MoveSelectedMarbleHere ()
		{
				bool isMove = false;
				bool CheckForMarbleKill = false;
			

				BTNodeScript source = BTGameController.instance.selectedNode1.GetComponent<BTNodeScript> ();
				// This vector points from this node (the target) to the selected source.
				// CustomNormalized cuts each axis to its sign, so a jump of (2,-2,0) and a step
				// of (1,-1,0) both map to SouthEat.
				Vector3 direction = (BTGameController.instance.selectedNode1.transform.position) - (transform.position);

				direction = CustomNormalized (direction);
				GameEnum.NodeDirection dirEnum = GetEnumOfADirection (direction);
			
				// This node must list the direction back toward the source. With the source at
				// (0,0) and this node at (2,2), the vector (-2,-2) becomes (-1,-1), so this node
				// must list SouthWest. If it doesn't, the selection is dropped.
				if (!CheckMarbleIsMovable (dirEnum)) {
						BTGameController.instance.selectedNode1 = null;
						return;
				}


				// Flipped to point from the source toward this node, NorthEat in the example, so
				// the source's links can be walked.
				direction *= -1f;
				dirEnum = GetEnumOfADirection (direction);

				Transform target1st = source.GetNodeInADirection (dirEnum);
				BTNodeScript script1st = target1st != null ? target1st.GetComponent<BTNodeScript> () : null;
				// Plain step: the source's neighbour in that direction is this node, and it is
				// empty.
				if (target1st != null && target1st == transform && !script1st.HaveMarble) {
					isMove = true;
				}
				else {				
					Transform target2nd = null;
					// Jump: the middle node must link onward in the same direction, and its next
					// node must be this empty node. In the example the middle node is (1,1).
					if (script1st != null && script1st.CheckMarbleIsMovable (dirEnum)) {			
						target2nd = target1st.GetComponent<BTNodeScript> ().GetNodeInADirection (dirEnum);
						if(target2nd != null && target2nd == transform && !target2nd.GetComponent<BTNodeScript>().HaveMarble)	{
							GameEnum.PlayerType sourcePlayerType = source.myMarble.GetComponent<BTMarble> ().myPlayerType;
							// Only an opponent's marble can be jumped. An empty middle or one of
							// the mover's own marbles leaves isMove false.
							if (script1st.HaveMarble && script1st.myMarble.GetComponent<BTMarble> ().myPlayerType != sourcePlayerType) {
								// Scored before the jumped marble leaves, so on the sixteenth
								// capture OnGameOver runs before MovetoBoard.
								UpdateScore (sourcePlayerType);
									script1st.myMarble.GetComponent<BTMarble> ().MovetoBoard ();
									script1st.myMarble = null;
									isMove = true;//condition for doing normal move
									CheckForMarbleKill = true;//condition for cheacking an extra move
							}
						}				
					}				
				}

				if (isMove) {

						// Ownership moves to this node before the extra check, because
						// CheckMarbleIsMovable_Extra reads this node's myMarble.
						myMarble = source.myMarble;
						BTMarble mymarbleScript = myMarble.GetComponent<BTMarble> ();
						mymarbleScript.CurrentNode = gameObject;
						source.myMarble = null;

						iTween.ScaleTo (myMarble.gameObject, iTween.Hash ("x", 1, "y", 1, "time", 0.2F));
					

					iTween.MoveTo (myMarble, iTween.Hash (
									"x", transform.position.x, "y", transform.position.y, "z", -1,
									"time", 0.5F));

						// Both branches send the same two broadcasts. Only after a capture with
						// another capture open from here does the marble also get OnEnableMarble.
						if (CheckForMarbleKill && CheckMarbleIsMovable_Extra ()) {
							print ("CheckMarbleIsMovable_Extra if ");
								mymarbleScript.BroadCastMarbleEnable ();
							mymarbleScript.BroadCastMarbleDisable ();
								mymarbleScript.OnEnableMarble ();

						} else {
							 print ("CheckMarbleIsMovable_Extra else ");
								mymarbleScript.BroadCastMarbleEnable ();
								mymarbleScript.BroadCastMarbleDisable ();
						}

				}

				// Reached after every attempt that passes the first check, whether or not a marble
				// moved, so each attempt needs a fresh selection.
				BTGameController.instance.selectedNode1 = null;
		}

		/// <summary>
		/// Adds one capture for the given side and ends the game when a side reaches exactly 16. On
		/// a Player1 win the server gains its own bet and the client loses opponentBetAmount, the
		/// bet it received from the server; a Player2 win reverses this. Settings are saved after
		/// every capture.
		/// </summary>
		void UpdateScore (GameEnum.PlayerType p)
		{

				if (p == GameEnum.PlayerType.Player1)
						Game.player1Score++;
				else if (p == GameEnum.PlayerType.Player2)
						Game.player2Score++;

				if (Game.player1Score == 16) {
						if (Network.isServer) {
								Game.totalCoins += Game.myBetAmount;
						} else {
								Game.totalCoins -= Game.opponentBetAmount;		
						}
						// Passes 32 minus the loser's score; with Player2 at 5, that is 27.
						BTGameController.instance.OnGameOver (GameEnum.PlayerType.Player1, (32 - Game.player2Score));
				} else if (Game.player2Score == 16) {
						if (Network.isServer) {
								Game.totalCoins -= Game.myBetAmount;		
						} else {
								Game.totalCoins += Game.opponentBetAmount;
						}
						BTGameController.instance.OnGameOver (GameEnum.PlayerType.Player2, (32 - Game.player1Score));
				}
				Game.SaveGameSettings ();
		}


		/// <summary>
		/// True when the direction appears at any index of myDirections; the result is also kept in
		/// isMovable.
		/// </summary>
		bool CheckMarbleIsMovable (GameEnum.NodeDirection direction)
		{
				int result = DirectionIsPossible (direction);
				if (result == -1) {
						isMovable = false;
						return isMovable;
				} else {
						isMovable = true;
						return isMovable;
				}
		}

		/// <summary>
		/// Looks for another capture from this node. For each neighbour holding the other side's
		/// marble, that neighbour's slot with the same index must hold an empty node, which is the
		/// next node along the same line when slots follow enum order.
		/// </summary>
		bool CheckMarbleIsMovable_Extra ()
		{
				for (int i = 0; i < nodeTransform.Length; ++i) {
						if (nodeTransform [i] == null) {
								continue;
						}
						BTNodeScript script1st = nodeTransform [i].GetComponent<BTNodeScript> ();
						if (nodeTransform [i] && script1st.myMarble) {
								GameEnum.PlayerType playerType = script1st.myMarble.GetComponent<BTMarble> ().myPlayerType;



								if (myMarble.GetComponent<BTMarble> ().myPlayerType != playerType && script1st.nodeTransform [i] && script1st.nodeTransform [i].GetComponent<BTNodeScript> ().myMarble == null) {
										return true;
								}
						}	
				}
				return false;
		}

		/// <summary>
		/// Reads the slot at the enum's integer value and returns null when that slot is None. The
		/// node returned lies in the wanted direction only when myDirections keeps each direction
		/// at its own enum index.
		/// </summary>
		Transform GetNodeInADirection (GameEnum.NodeDirection direction)
		{

				if (myDirections [(int)direction] != GameEnum.NodeDirection.None) {
						return nodeTransform [(int)direction];
				}

				return null;
		}

		Transform SetNodeInADirection (GameEnum.NodeDirection direction)
		{
				RaycastHit hit = new RaycastHit ();
				Vector3 directionToRayCast = GetVectorOfADirection (direction);
				
				// Takes the first collider within 1.4 units along the vector, so linked nodes must
				// be that close.
				if (Physics.Raycast (transform.position, directionToRayCast, out hit, 1.4f))
						return hit.collider.gameObject.transform;
				
				return null;
		}


		Vector3 GetVectorOfADirection (GameEnum.NodeDirection direction)
		{
				Vector3 directionToRayCast = Vector3.zero;

				if (direction == GameEnum.NodeDirection.Up) {
						directionToRayCast = Vector3.up;
				} else if (direction == GameEnum.NodeDirection.NorthEat) {
						directionToRayCast = new Vector3 (1, 1, 0);
				} else if (direction == GameEnum.NodeDirection.Right) {
						directionToRayCast = Vector3.right;
				} else if (direction == GameEnum.NodeDirection.SouthEat) {
						directionToRayCast = new Vector3 (1, -1, 0);
				} else if (direction == GameEnum.NodeDirection.Down) {
						directionToRayCast = Vector3.down;
				} else if (direction == GameEnum.NodeDirection.SouthWest) {
						directionToRayCast = southWest;
				} else if (direction == GameEnum.NodeDirection.Left) {
						directionToRayCast = Vector3.left;
				} else if (direction == GameEnum.NodeDirection.NorthWest) {
						directionToRayCast = new Vector3 (-1, 1, 0);
				}
				return directionToRayCast;
		}

		/// <summary>
		/// Exact matches only. Input from CustomNormalized has components of -1, 0 or 1, and
		/// anything unlisted, such as (0,0,1), gives None.
		/// </summary>
		GameEnum.NodeDirection GetEnumOfADirection (Vector3 direction)
		{
				GameEnum.NodeDirection directionToReturn = GameEnum.NodeDirection.None;
				if (direction == Vector3.up) {
						directionToReturn = GameEnum.NodeDirection.Up;
				} else if (direction == new Vector3 (1, 1, 0)) {
						directionToReturn = GameEnum.NodeDirection.NorthEat;
				} else if (direction == Vector3.right) {
						directionToReturn = GameEnum.NodeDirection.Right;
				} else if (direction == new Vector3 (1, -1, 0)) {
						directionToReturn = GameEnum.NodeDirection.SouthEat;
				} else if (direction == Vector3.down) {
						directionToReturn = GameEnum.NodeDirection.Down;
				} else if (direction == southWest) {
						directionToReturn = GameEnum.NodeDirection.SouthWest;
				} else if (direction == Vector3.left) {
						directionToReturn = GameEnum.NodeDirection.Left;
				} else if (direction == new Vector3 (-1, 1, 0)) {
						directionToReturn = GameEnum.NodeDirection.NorthWest;
				}
				return directionToReturn;
		}

		int DirectionIsPossible (GameEnum.NodeDirection direction)
		{
				for (int i = 0; i < myDirections.Length; ++i) {
						if (myDirections [i] == direction) {
								return i;
						}
				}
				return -1;
		}

		Vector3 CustomNormalized (Vector3 value)
		{
				// Each axis becomes its sign and zero stays zero, so (0,-3,0) gives (0,-1,0),
				// which is Down.
				float newXValue = value.x != 0 ? value.x / Mathf.Abs (value.x) : 0;
				float newYValue = value.y != 0 ? value.y / Mathf.Abs (value.y) : 0;
				float newZValue = value.z != 0 ? value.z / Mathf.Abs (value.z) : 0;
			
				return new Vector3 (newXValue, newYValue, newZValue);			
		}

		void Awake ()
		{
				
				// Scene objects run Awake before Start, so the raycasts here use the colliders
				// before Start widens them to 4.8. myDirections must have at most eight entries to
				// fit this array.
				nodeTransform = new Transform[8];
				for (int i = 0; i < myDirections.Length; ++i) {
						if (myDirections [i] == GameEnum.NodeDirection.None) {
								continue;
						}
						nodeTransform [i] = SetNodeInADirection (myDirections [i]);
				}
		}

		void Start ()
		{

				// The node's mesh is hidden; the node serves only as a tap and raycast target.
				GetComponent<MeshRenderer> ().enabled = false;
				//expanding node collider radius for multiplayer reapeated hit from touch issue
				GetComponent<SphereCollider> ().radius = 4.8f;
		}
}
