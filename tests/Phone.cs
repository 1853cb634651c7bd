/*
 * Gives each test a fresh phone. The constructor clears objects, network and scores, captures
 * console output, starts the program, and for any scene but the menu first becomes the server.
 * Run, Find and Node then step frames and look up objects.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// One phone in this process: the example's scenes, run frame by frame from a clean start.
/// </summary>
public class Phone {
	public StringWriter output = new StringWriter ();

	public Phone (string scene = "Menu") {
		foreach (GameObject go in Engine.objects.ToArray ())
			Object.Destroy (go);
		BluetoothMultiplayerAndroid.Disconnect ();
		// Unity's Destroy completes at frame end, so a zero-length frame lets the old objects go
		// before the restart.
		Engine.Frame (0);
		Game.player1Score = Game.player2Score = Game.totalCoins = 0;
		Console.SetOut (output);
		Program.Begin ();
		if (scene != "Menu") {
			Network.InitializeServer (4, 28000, false);
			Application.LoadLevel (scene);
		}
		Run (0.02f);
	}

	public void Run (float seconds) {
		for (float t = 0; t < seconds; t += 0.02f)
			Engine.Frame (0.02f);
	}

	public static T Find<T> () where T : Object {
		return (T)Object.FindObjectsOfType (typeof(T)).First ();
	}

	public static BTNodeScript Node (int x, int y) {
		// Throws unless exactly one point lies at (x, y, 0).
		return Object.FindObjectsOfType (typeof(BTNodeScript)).Cast<BTNodeScript> ().Single (n => n.transform.position == new Vector3 (x, y, 0));
	}
}
