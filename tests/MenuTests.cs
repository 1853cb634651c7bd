/*
 * Checks the menu scene and the board layout on single in-process phones. It covers the scrolling
 * background and spinning coin, creating a game as Bluetooth server, leaving and failing to join,
 * the menu controller staying single, and how each board point links to its neighbours.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests {
	[Fact]
	public void MenuBackgroundScrollsAndCoinSpins () {
		Phone phone = new Phone ();
		Material background = Phone.Find<MyMath> ().renderer.material;
		float offset = background.mainTextureOffset.y;
		phone.Run (1);
		// The texture scrolls by about a tenth of its height per second.
		Assert.InRange (background.mainTextureOffset.y - offset, 0.09f, 0.11f);
		Assert.NotEqual (0, Phone.Find<Rotation3DScript> ().transform.eulerAngles.y);
	}

	[Fact]
	public void CreateMakesThisPhoneTheServer () {
		Phone phone = new Phone ();
		Program.Type ("create");
		phone.Run (0.1f);
		Assert.Equal (BluetoothMultiplayerMode.HOST_SERVER, BluetoothMultiplayerAndroid.CurrentMode ());
		Assert.True (Network.isServer);
		Assert.Contains ("message: Please Connect Another\n  Device\n", Program.Look ());
		Assert.False (BetPopUpScript.Instance.gameObject.activeSelf);
	}

	[Fact]
	public void CreateWithBluetoothOffSwitchesItOnFirst () {
		// Starts the phone with Bluetooth off; the finally block clears the variable again so
		// later tests start without it.
		Environment.SetEnvironmentVariable ("BLUETOOTH", "off");
		try {
			Phone phone = new Phone ();
			Assert.False (BluetoothMultiplayerAndroid.IsBluetoothEnabled ());
			Program.Type ("create");
			Assert.True (BluetoothMultiplayerAndroid.IsBluetoothEnabled ());
			Assert.True (Network.isServer);
		} finally {
			Environment.SetEnvironmentVariable ("BLUETOOTH", null);
		}
	}

	[Fact]
	public void BackStopsAndDisconnectsSoCreateWorksAgain () {
		Phone phone = new Phone ();
		Program.Type ("create");
		Program.Type ("back");
		Assert.Equal (BluetoothMultiplayerMode.IDLE, BluetoothMultiplayerAndroid.CurrentMode ());
		Assert.False (Network.isServer);
		Program.Type ("create");
		Assert.True (Network.isServer);
	}

	[Fact]
	public void JoinWithNoPhoneHostingFailsAndGoesBackToIdle () {
		Phone phone = new Phone ();
		Program.Type ("join");
		phone.Run (0.1f);
		Assert.Contains ("Can't connect to the networking server", phone.output.ToString ());
		Assert.Equal (BluetoothMultiplayerMode.IDLE, BluetoothMultiplayerAndroid.CurrentMode ());
		Program.Type ("join");
		phone.Run (0.1f);
		// Splitting on the phrase gives one more piece than there are matches, so 2 means each
		// join printed the failure.
		Assert.Equal (2, phone.output.ToString ().Split ("Can't connect").Length - 1);
	}

	[Fact]
	public void SecondControllerInTheMenuDestroysItself () {
		new Phone ();
		Object first = Phone.Find<BluetoothMultiplayerAndroidController> ();
		// Loading scene 0 again brings a second controller, and the first must remain as the only
		// one.
		Engine.Load (0);
		Assert.Equal (new[] { first }, Object.FindObjectsOfType (typeof(BluetoothMultiplayerAndroidController)));
	}

	[Fact]
	public void BoardLinksEachPointToTheNeighbourItsDirectionsName () {
		new Phone ("TwoPlayerBluetooth");
		// Direction index i steps by (stepX[i], stepY[i]): 0 is +y, then clockwise through +x,
		// ending at the diagonal (-1, +1) at 7.
		int[] stepX = { 0, 1, 1, 1, 0, -1, -1, -1 }, stepY = { 1, 1, 0, -1, -1, -1, 0, 1 };
		BTNodeScript[] nodes = Object.FindObjectsOfType (typeof(BTNodeScript)).Cast<BTNodeScript> ().ToArray ();
		// 3+3+25+3+3 points, matching the rows the board prints.
		Assert.Equal (37, nodes.Length);
		foreach (BTNodeScript node in nodes)
			for (int i = 0; i < 8; i++) {
				Transform linked = node.nodeTransform [i];
				if (node.myDirections [i] == GameEnum.NodeDirection.None)
					Assert.Null (linked);
				else
					Assert.Equal (node.transform.position + new Vector3 (stepX [i], stepY [i], 0), linked.position);
			}
	}
}
