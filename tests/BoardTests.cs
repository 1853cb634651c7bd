/*
 * Plays the server phone's board with typed taps and checks the printed board, the selection,
 * score, sound and coins. The constructor gives every test a phone with Player1's sixteen marbles
 * placed, Place adds more over the network, and Board and MarbleAt read the result back. Board
 * rows run from y=6 at the top down to y=-2, with x from 0 to 4; '.' is an empty point and a space
 * is no point.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The board on one phone, the server, as the example builds it; Player1's marbles are placed when a test starts.
/// </summary>
public class BoardTests {
	Phone phone = new Phone ("TwoPlayerBluetooth");
	int placedBeforeTwoSeconds;

	public BoardTests () {
		// Counting just before two seconds and then running past the mark lets the first test see
		// that placement waits for it.
		phone.Run (1.9f);
		placedBeforeTwoSeconds = Object.FindObjectsOfType (typeof(BTMarble)).Length;
		phone.Run (0.2f);
	}

	/// <summary>
	/// Prefab 0 gives Player1 marbles and prefab 1 the opponent's. Marbles sit at z=-1, in front of
	/// their node, and one frame runs so later taps and lookups see them.
	/// </summary>
	static void Place (int prefab, params int[] xy) {
		for (int i = 0; i < xy.Length; i += 2)
			Network.Instantiate (Phone.Find<BTMarblesGenerator> ().marblePrefab [prefab], new Vector3 (xy [i], xy [i + 1], -1), Quaternion.identity, prefab);
		Engine.Frame (0.02f);
	}

	static void Tap (params int[] xy) {
		for (int i = 0; i < xy.Length; i += 2)
			Program.Type ("tap " + xy [i] + " " + xy [i + 1]);
	}

	/// <summary>
	/// Skips the screen's first three lines, leaving only the board rows.
	/// </summary>
	static string Board () {
		return string.Join ("\n", Program.Look ().Split ('\n').Skip (3));
	}

	static BTMarble MarbleAt (int x, int y) {
		GameObject marble = Phone.Node (x, y).myMarble;
		return marble ? marble.GetComponent<BTMarble> () : null;
	}

	[Fact]
	public void ServerPlacesPlayer1MarblesOnceTwoSecondsAfterStart () {
		Assert.Equal (0, placedBeforeTwoSeconds);
		BTMarble[] marbles = Object.FindObjectsOfType (typeof(BTMarble)).Cast<BTMarble> ().ToArray ();
		Assert.Equal (16, marbles.Length);
		foreach (BTMarble marble in marbles) {
			Assert.Equal (GameEnum.PlayerType.Player1, marble.myPlayerType);
			Assert.Equal ("Player1Marbles", marble.transform.parent.gameObject.name);
			Assert.Equal (marble.gameObject, marble.CurrentNode.GetComponent<BTNodeScript> ().myMarble);
			Assert.Equal (marble.CurrentNode.transform.position + Vector3.back, marble.transform.position);
		}
		// Still 16 after two more seconds, so placement happens once.
		phone.Run (2);
		Assert.Equal (16, Object.FindObjectsOfType (typeof(BTMarble)).Length);
		Assert.Equal (". . .\n ... \n.....\n.....\n.....\n11111\n11111\n 111 \n1 1 1\n", Board ());
	}

	[Fact]
	public void TappingTheOpponentsMarbleSoundsWrongAndSelectsNothing () {
		Place (1, 2, 3);
		Tap (2, 3);
		Assert.Contains ("Sound: WrongTap", phone.output.ToString ());
		Assert.Null (BTGameController.instance.selectedNode1);
	}

	[Fact]
	public void TapSelectsOwnMarbleAndASecondTapDeselectsIt () {
		Tap (1, 1);
		Assert.Equal (Phone.Node (1, 1).gameObject, BTGameController.instance.selectedNode1);
		Assert.Equal (1.2f, MarbleAt (1, 1).transform.localScale.x);
		Assert.Contains ("Sound: CorrectTap", phone.output.ToString ());
		Tap (1, 1);
		Assert.Null (BTGameController.instance.selectedNode1);
		Assert.Equal (1f, MarbleAt (1, 1).transform.localScale.x);
	}

	[Fact]
	public void MoveToAnEmptyNeighbourPassesTheTurn () {
		Place (1, 2, 3);
		BTMarble mover = MarbleAt (1, 1);
		// A one-point step onto the empty (1,2). Afterwards the opponent's marble can move and
		// Player1's tap at (0,1) selects nothing.
		Tap (1, 1, 1, 2);
		Assert.Equal (new Vector3 (1, 2, -1), mover.transform.position);
		Assert.Equal (". . .\n ... \n.....\n..2..\n.1...\n1.111\n11111\n 111 \n1 1 1\n", Board ());
		Assert.True (MarbleAt (2, 3).IsMovable);
		Tap (0, 1);
		Assert.Null (BTGameController.instance.selectedNode1);
	}

	[Fact]
	public void JumpOverAnOpposingMarbleCapturesIt () {
		Place (1, 2, 2);
		BTMarble captured = MarbleAt (2, 2), jumper = MarbleAt (2, 1);
		// Jumping the opponent at (2,2) lands on the empty (2,3); with nothing left to capture,
		// the jumper stops.
		Tap (2, 1, 2, 3);
		Assert.Equal (1, Game.player1Score);
		Assert.Null (captured.CurrentNode);
		Assert.Equal (". . .\n ... \n.....\n..1..\n.....\n11.11\n11111\n 111 \n1 1 1\n", Board ());
		Assert.False (jumper.IsMovable);
	}

	[Theory]
	[InlineData (1, false, true)]
	[InlineData (1, true, false)]
	[InlineData (0, false, false)]
	public void AfterACaptureTheSameMarbleGoesOnOnlyOverAnOpponentToAnEmptyPoint (int nextPrefab, bool beyondTaken, bool goesOn) {
		// An opponent at (2,4) with (2,5) empty lets the jumper go again and score 2. If (2,5) is
		// taken, or Player1's own marble is at (2,4), the score stays at 1.
		Place (1, 2, 2);
		Place (nextPrefab, 2, 4);
		if (beyondTaken)
			Place (1, 2, 5);
		BTMarble jumper = MarbleAt (2, 1);
		Tap (2, 1, 2, 3);
		Assert.Equal (goesOn, jumper.IsMovable);
		Tap (2, 3, 2, 5);
		Assert.Equal (goesOn ? 2 : 1, Game.player1Score);
	}

	[Theory]
	[InlineData (GameEnum.PlayerType.Player1, 150)]
	[InlineData (GameEnum.PlayerType.Player2, 50)]
	public void SixteenthCaptureEndsTheGameAndMovesTheServersBet (GameEnum.PlayerType winner, int coins) {
		Game.myBetAmount = 50;
		Game.totalCoins = 100;
		// Starting scores of 15-5 or 5-15 let one capture bring the winner to 16. The 100 coins
		// gain the 50 bet to reach 150, or lose it to fall to 50.
		Game.player1Score = winner == GameEnum.PlayerType.Player1 ? 15 : 5;
		Game.player2Score = 20 - Game.player1Score;
		if (winner == GameEnum.PlayerType.Player1) {
			Place (1, 2, 2);
			Tap (2, 1, 2, 3);
		} else {
			// The opponent's taps arrive as the RPC that its phone sends.
			Place (1, 2, 3);
			// Stepping from (2,1) to (2,2) passes the turn and frees (2,1) for the opponent at
			// (2,3) to jump into.
			Tap (2, 1, 2, 2);
			foreach (BTNodeScript node in new[] { Phone.Node (2, 3), Phone.Node (2, 1) })
				node.gameObject.SendMessage ("_OnMouseDown", node.networkView.viewID);
		}
		Assert.Contains ("Game over: " + winner + " wins, 27", phone.output.ToString ());
		Assert.Equal (coins, Game.totalCoins);
		Assert.Contains ("totalCoins=" + coins, File.ReadAllLines ("PlayerPrefs.txt"));
	}

	[Theory]
	[InlineData (0, 1, 1, 2)]
	[InlineData (0, 1, 0, 3)]
	[InlineData (0, 0, 0, 1)]
	[InlineData (1, 0, 1, 2)]
	[InlineData (2, 1, 2, 3)]
	public void RefusedMoveChangesNothingAndClearsTheSelection (int fromX, int fromY, int toX, int toY) {
		// Each case is refused. (0,0) to (0,1) targets Player1's own marble, and (0,1) to (0,3)
		// crosses the empty (0,2). (1,0) to (1,2) jumps Player1's own marble, and (2,1) to (2,3)
		// jumps the opponent onto Player1's marble.
		Place (1, 2, 2);
		Place (0, 2, 3);
		string before = Board ();
		Tap (fromX, fromY, toX, toY);
		Assert.Equal (before, Board ());
		Assert.Null (BTGameController.instance.selectedNode1);
		Assert.Equal (0, Game.player1Score);
	}
}
