using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Plays the host's part, as Unity would: it builds the game's two scenes in code and runs frames in
/// real time. One process is one phone; its arguments are the player's name and bet.
/// </summary>
public static class Program {
	static readonly int[] stepX = { 0, 1, 1, 1, 0, -1, -1, -1 }, stepY = { 1, 1, 0, -1, -1, -1, 0, 1 };

	public static void Main (string[] args) {
		Game.offlineUserName = args [0];
		Game.myBetAmount = int.Parse (args [1]);
		Begin ();
		// End of input comes through the queue as null, after every line typed before it.
		ConcurrentQueue<string> typed = new ConcurrentQueue<string> ();
		new Thread (() => {
			string line;
			while ((line = Console.ReadLine ()) != null)
				typed.Enqueue (line);
			typed.Enqueue (null);
		}) { IsBackground = true }.Start ();
		Stopwatch clock = Stopwatch.StartNew ();
		for (float last = 0; ; Thread.Sleep (20)) {
			string line;
			while (typed.TryDequeue (out line)) {
				if (line == null)
					return;
				Type (line);
			}
			float now = (float)clock.Elapsed.TotalSeconds;
			Engine.Frame (now - last);
			last = now;
		}
	}

	public static void Begin () {
		Engine.scenes = new System.Collections.Generic.List<(string name, Action build)> { ("Menu", Menu), ("TwoPlayerBluetooth", Board) };
		Engine.Load (0);
	}

	/// <summary>One typed line: a menu button, a touch on a board point, or a look at the screen.</summary>
	public static void Type (string line) {
		string[] words = line.Split (' ');
		if (words [0] == "create")
			Press ("CreateServer");
		else if (words [0] == "join")
			Press ("JoinServer");
		else if (words [0] == "back")
			Press ("OnBackButtonClick");
		else if (words [0] == "look")
			Console.Write (Look ());
		else if (words [0] == "tap") {
			RaycastHit hit;
			if (Physics.Raycast (new Vector3 (float.Parse (words [1]), float.Parse (words [2]), -10), Vector3.forward, out hit, 100))
				hit.collider.gameObject.SendMessage ("OnMouseDown");
		}
	}

	static void Press (string button) {
		foreach (BluetoothMultiplayerAndroidController controller in Object.FindObjectsOfType (typeof(BluetoothMultiplayerAndroidController)))
			controller.gameObject.SendMessage (button);
	}

	/// <summary>The screen: the scene, the message, the players and the board from the top, read from the marbles' positions.</summary>
	public static string Look () {
		GUICameraMovement camera = GUICameraMovement.instance;
		string screen = "scene: " + Application.loadedLevelName + "\nmessage: " + (camera ? camera.transform.FindChild ("Message").GetComponent<TextMesh> ().text : "")
			+ "\nme: " + Game.myName + " " + Game.myBetAmount + ", opponent: " + Game.opponentName + " " + Game.opponentBetAmount
			+ ", score: " + Game.player1Score + "-" + Game.player2Score + "\n";
		BTMarble[] marbles = Object.FindObjectsOfType (typeof(BTMarble)).Cast<BTMarble> ().ToArray ();
		for (int y = 6; y >= -2 && Application.loadedLevelName == "TwoPlayerBluetooth"; y--) {
			for (int x = 0; x <= 4; x++) {
				BTMarble on = marbles.FirstOrDefault (m => m.transform.position == new Vector3 (x, y, -1));
				screen += !IsPoint (x, y) ? " " : on == null ? "." : on.myPlayerType == GameEnum.PlayerType.Player1 ? "1" : "2";
			}
			screen += "\n";
		}
		return screen;
	}

	static bool IsPoint (int x, int y) {
		if (y >= 0 && y <= 4)
			return x >= 0 && x <= 4;
		if (y == -1 || y == 5)
			return x >= 1 && x <= 3;
		return (y == -2 || y == 6) && x % 2 == 0 && x >= 0 && x <= 4;
	}

	static void Menu () {
		GameObject controller = new GameObject ("BluetoothMultiplayerAndroidController");
		controller.AddComponent<NetworkView> ();
		controller.AddComponent<BluetoothMultiplayerAndroidController> ();
		GameObject camera = new GameObject ("GUICamera");
		camera.AddComponent<GUICameraMovement> ();
		GameObject message = new GameObject ("Message");
		message.AddComponent<TextMesh> ();
		message.transform.parent = camera.transform;
		new GameObject ("BetPopUp").AddComponent<BetPopUpScript> ();
		GameObject background = new GameObject ("Background");
		background.AddComponent<MeshRenderer> ();
		background.AddComponent<MyMath> ();
		GameObject coin = new GameObject ("Coin");
		coin.AddComponent<Rigidbody> ();
		coin.AddComponent<Rotation3DScript> ().rotate = true;
	}

	static void Board () {
		GameObject[] rows = new GameObject[9];
		for (int y = -2; y <= 6; y++) {
			rows [y + 2] = new GameObject ("Row " + y);
			for (int x = 0; x <= 4; x++) {
				if (!IsPoint (x, y))
					continue;
				GameObject node = new GameObject ("Node " + x + " " + y);
				node.transform.position = new Vector3 (x, y, 0);
				node.transform.parent = rows [y + 2].transform;
				node.AddComponent<MeshRenderer> ();
				node.AddComponent<SphereCollider> ();
				node.AddComponent<NetworkView> ();
				BTNodeScript script = node.AddComponent<BTNodeScript> ();
				// Slot i holds direction i where a point lies one step that way; diagonals only where x + y is even.
				script.myDirections = new GameEnum.NodeDirection[8];
				for (int i = 0; i < 8; i++) {
					bool diagonal = stepX [i] != 0 && stepY [i] != 0;
					script.myDirections [i] = IsPoint (x + stepX [i], y + stepY [i]) && (!diagonal || (x + y) % 2 == 0) ? (GameEnum.NodeDirection)i : GameEnum.NodeDirection.None;
				}
			}
		}
		BTMarblesGenerator generator = new GameObject ("MarblesGenerator").AddComponent<BTMarblesGenerator> ();
		generator.marblePrefab = new GameObject[] { Marble ("Marble1"), Marble ("Marble2") };
		generator.marblePrefab [1].GetComponent<BTMarble> ().myPlayerType = GameEnum.PlayerType.Player2;
		generator.player1MarblesRef = new GameObject[] { rows [0], rows [1], rows [2], rows [3] };
		generator.player2MarblesRef = new GameObject[] { rows [8], rows [7], rows [6], rows [5] };
		new GameObject ("GameController").AddComponent<BTGameController> ();
		AudioManager audio = new GameObject ("AudioManager").AddComponent<AudioManager> ();
		audio.wrongTapSound = new GameObject ("WrongTap").AddComponent<AudioSource> ();
		audio.correctTapSound = new GameObject ("CorrectTap").AddComponent<AudioSource> ();
	}

	/// <summary>A marble prefab: not in play itself, it is cloned by Network.Instantiate.</summary>
	static GameObject Marble (string name) {
		GameObject marble = new GameObject (name);
		marble.AddComponent<BTMarble> ();
		marble.AddComponent<NetworkView> ();
		marble.SetActive (false);
		return marble;
	}
}
