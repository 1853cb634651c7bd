/*
 * Runs two copies of the program as separate processes, Ann betting 50 and Bob betting 30 going by
 * the expected screens, and plays them through typed commands. Meet has the host create and the
 * guest join until both show the board. Look polls each screen, and Dispose kills both processes
 * after every test.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using Xunit;

/// <summary>
/// Two phones, each its own example process, used through their standard input and output.
/// </summary>
public class TwoPhoneTests : IDisposable {
	const string FullBoard = "2 2 2\n 222 \n22222\n22222\n.....\n11111\n11111\n 111 \n1 1 1\n";
	PhoneProcess host = new PhoneProcess ("Ann 50"), guest = new PhoneProcess ("Bob 30");

	class PhoneProcess {
		public Process process;
		StringBuilder output = new StringBuilder ();

		public PhoneProcess (string arguments) {
			process = Process.Start (new ProcessStartInfo ("dotnet", "example.dll " + arguments) { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = AppContext.BaseDirectory });
			// Lines arrive on another thread, so every use of the buffer takes its lock.
			process.OutputDataReceived += (sender, e) => {
				lock (output)
					output.Append (e.Data + "\n");
			};
			process.BeginOutputReadLine ();
		}

		public void Type (params string[] lines) {
			foreach (string line in lines)
				process.StandardInput.WriteLine (line);
		}

		/// <summary>Looks at the screen until it shows the text, for ten seconds at most.</summary>
		public void Look (string text) {
			// The text may match anywhere in the output since the last Forget, older screens
			// included; each miss types look to get a fresh screen and then waits 100 ms.
			for (int i = 0; i < 100 && !Output ().Contains (text); i++) {
				Type ("look");
				Thread.Sleep (100);
			}
			Assert.Contains (text, Output ());
		}

		public void Forget () {
			lock (output)
				output.Clear ();
		}

		public string Output () {
			lock (output)
				return output.ToString ();
		}
	}

	void Meet () {
		// Drops any network state this test process holds before the phones meet.
		UnityEngine.Network.Disconnect ();
		host.Type ("create");
		host.Look ("Please Connect Another");
		guest.Type ("join");
		host.Look ("scene: TwoPlayerBluetooth");
		guest.Look ("scene: TwoPlayerBluetooth");
	}

	public void Dispose () {
		host.process.Kill ();
		guest.process.Kill ();
		// Waiting for exit makes sure both processes are gone before the next test starts its
		// pair.
		host.process.WaitForExit ();
		guest.process.WaitForExit ();
	}

	[Fact]
	public void CreateAndJoinExchangeBetsAndNamesAndOpenTheBoard () {
		Meet ();
		host.Look ("me: Ann 50, opponent: Bob 30");
		guest.Look ("me: Bob 30, opponent: Ann 50");
	}

	[Fact]
	public void EachPhonePlacesItsOwnMarblesAndBothShowAll () {
		Meet ();
		host.Look (FullBoard);
		guest.Look (FullBoard);
	}

	[Fact]
	public void TapsAreReplayedOnTheOtherPhone () {
		Meet ();
		guest.Look (FullBoard);
		// The last tap is on a marble of the host's that may not move now: neither phone selects it.
		host.Type ("tap 2 3", "tap 2 1", "tap 2 2", "tap 1 1");
		guest.Look ("2 2 2\n 222 \n22222\n22222\n..1..\n11.11\n11111\n 111 \n1 1 1\n");
		guest.Type ("tap 2 3", "tap 2 1");
		// The guest's marble at (2,3) jumps the host's marble at (2,2) into (2,1), making the
		// score 0-1.
		const string Captured = "score: 0-1\n2 2 2\n 222 \n22222\n22.22\n.....\n11211\n11111\n 111 \n1 1 1\n";
		guest.Look (Captured);
		host.Look (Captured);
		Assert.Contains ("Sound: WrongTap", host.Output ());
	}

	[Fact]
	public void WhenTheGuestLeavesTheHostReturnsToTheMenuAndTheGuestCanJoinAgain () {
		Meet ();
		guest.Type ("back");
		host.Look ("Player disconnected: 1");
		host.Look ("scene: Menu");
		// Clearing both outputs makes the next Looks match only what the rejoin prints.
		host.Forget ();
		guest.Forget ();
		guest.Type ("join");
		host.Look ("scene: TwoPlayerBluetooth");
		guest.Look ("Client is generating");
	}
}
