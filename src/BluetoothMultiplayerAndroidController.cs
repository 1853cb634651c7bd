using UnityEngine;

/// <summary>
/// Lives across scene loads and ties the Bluetooth plugin's events to Unity networking.
/// </summary>
public class BluetoothMultiplayerAndroidController : MonoBehaviour
{


	/// <summary>
	/// After the Bluetooth link is made, the client opens its Unity connection to this loopback
	/// address on Port.
	/// </summary>
	const string LocalIp = "127.0.0.1";
	const int Port = 28000;
	bool isPc = false;//Not in use
	public GameObject ActorPrefab;
	bool _initResult;
	BluetoothMultiplayerMode _desiredMode;

	public static int count = 0;
	public static NetworkPlayer mySelfPlayer;
	public static NetworkPlayer opponentPlayer;


	void Awake ()
	{
		
		// Only the first instance counts itself, persists and subscribes. Later copies return
		// before subscribing, so no handler runs twice.
		if (FindObjectsOfType (typeof(BluetoothMultiplayerAndroidController)).Length > 1) {
			// cleanup to prevent having multiple instances of this manager class in scene at once
			DestroyImmediate (this.gameObject);
			Debug.LogError ("Multiple BluetoothMultiplayerAndroidManager instance found, destroying");
			return;
		}

		count++;
		Object.DontDestroyOnLoad (this);

		// Initializes 'BluetoothMultiplayerAndroid' plugin.
		_initResult = BluetoothMultiplayerAndroid.Init ("051087e3-10fa-4df3-81d9-e47eb396a3d6");
		Debug.LogError ("failed to init server " + _initResult);
	
		// If you want to see more details regarding BluetoothMultiplayer issues/results - enable this feature.
		BluetoothMultiplayerAndroid.SetVerboseLog (true);
		
		// Setup all callback functions so you can have information about library status/state.
		BluetoothMultiplayerAndroidManager.onBluetoothListeningStartedEvent += onBluetoothListeningStarted;
		// These events belong to the plugin's manager class and outlive this object. Each += needs
		// its -= in OnDestroy.
		BluetoothMultiplayerAndroidManager.onBluetoothListeningCanceledEvent += onBluetoothListeningCanceled;
		BluetoothMultiplayerAndroidManager.onBluetoothAdapterEnabledEvent += onBluetoothAdapterEnabled;
		BluetoothMultiplayerAndroidManager.onBluetoothAdapterEnableFailedEvent += onBluetoothAdapterEnableFailed;
		BluetoothMultiplayerAndroidManager.onBluetoothAdapterDisabledEvent += onBluetoothAdapterDisabled;
		BluetoothMultiplayerAndroidManager.onBluetoothConnectedToServerEvent += onBluetoothConnectedToServer;
		BluetoothMultiplayerAndroidManager.onBluetoothConnectToServerFailedEvent += onBluetoothConnectToServerFailed;
		BluetoothMultiplayerAndroidManager.onBluetoothDisconnectedFromServerEvent += onBluetoothDisconnectedFromServer;
		BluetoothMultiplayerAndroidManager.onBluetoothClientConnectedEvent += onBluetoothClientConnected;
		BluetoothMultiplayerAndroidManager.onBluetoothClientDisconnectedEvent += onBluetoothClientDisconnected;
		BluetoothMultiplayerAndroidManager.onBluetoothDevicePickedEvent += onBluetoothDevicePicked;
	}

	void OnDestroy ()
	{
		// Remove all callback functions.
		BluetoothMultiplayerAndroidManager.onBluetoothListeningStartedEvent -= onBluetoothListeningStarted;
		BluetoothMultiplayerAndroidManager.onBluetoothListeningCanceledEvent -= onBluetoothListeningCanceled;
		BluetoothMultiplayerAndroidManager.onBluetoothAdapterEnabledEvent -= onBluetoothAdapterEnabled;
		BluetoothMultiplayerAndroidManager.onBluetoothAdapterEnableFailedEvent -= onBluetoothAdapterEnableFailed;
		BluetoothMultiplayerAndroidManager.onBluetoothAdapterDisabledEvent -= onBluetoothAdapterDisabled;
		BluetoothMultiplayerAndroidManager.onBluetoothConnectedToServerEvent -= onBluetoothConnectedToServer;
		BluetoothMultiplayerAndroidManager.onBluetoothConnectToServerFailedEvent -= onBluetoothConnectToServerFailed;
		BluetoothMultiplayerAndroidManager.onBluetoothDisconnectedFromServerEvent -= onBluetoothDisconnectedFromServer;
		BluetoothMultiplayerAndroidManager.onBluetoothClientConnectedEvent -= onBluetoothClientConnected;
		BluetoothMultiplayerAndroidManager.onBluetoothClientDisconnectedEvent -= onBluetoothClientDisconnected;
		BluetoothMultiplayerAndroidManager.onBluetoothDevicePickedEvent -= onBluetoothDevicePicked;
	}





	void CreateServer ()
	{
		// Acts only from IDLE. With Bluetooth off it stores HOST_SERVER and finishes in
		// onBluetoothAdapterEnabled.
		if (_initResult) {

			if (BluetoothMultiplayerAndroid.CurrentMode () == BluetoothMultiplayerMode.IDLE) {
				
				if (BluetoothMultiplayerAndroid.IsBluetoothEnabled ()) {
                                                BetPopUpScript.Instance.OnCreateServer_JoinClick();
						// Any Unity session is closed before the plugin starts listening.
						Network.Disconnect ();
						BluetoothMultiplayerAndroid.InitializeServer (Port);
						Debug.Log("Init Server");

				} else {
						_desiredMode = BluetoothMultiplayerMode.HOST_SERVER;
						BluetoothMultiplayerAndroid.RequestBluetoothEnable ();
				}
			}
		}
	}

	void JoinServer ()
	{ 
		if (_initResult) {                         
			Debug.Log("Current Mode "+BluetoothMultiplayerAndroid.CurrentMode());
			// counter stops a second join while one waits in IDLE; it is cleared when the join
			// ends.
			if (BluetoothMultiplayerAndroid.CurrentMode () == BluetoothMultiplayerMode.IDLE && counter == 0) {
				counter++;
				if (BluetoothMultiplayerAndroid.IsBluetoothEnabled ()) {
						Network.Disconnect ();

						BluetoothMultiplayerAndroid.ShowDeviceList ();
						Debug.Log("Showing Device List");
                                        BetPopUpScript.Instance.OnCreateServer_JoinClick();
				} else {
						_desiredMode = BluetoothMultiplayerMode.JOIN_SERVER;
						BluetoothMultiplayerAndroid.RequestBluetoothEnable ();
						Debug.Log("Enabling Bluetooth");
				}
			}
		}
	}


	private int counter = 0;

	void OnBackButtonClick ()
	{
		counter = 0;
		// Plugin errors are swallowed so leaving the screen is never blocked.
		try {
			BluetoothMultiplayerAndroid.StopDiscovery ();
			BluetoothMultiplayerAndroid.Disconnect ();
		} catch {
					
		}
	}

	void OnPlayerDisconnected (NetworkPlayer player)
	{
		Debug.Log ("Player disconnected: " + player.GetHashCode ());
		// The leaving player's buffered RPCs and objects are removed before returning to scene 0.
		Network.RemoveRPCs (player);
		Network.DestroyPlayerObjects (player);
		Application.LoadLevel (0);
	}

	void OnPlayerConnected (NetworkPlayer player)
	{
		opponentPlayer = player;
		Debug.Log ("Player Connected:" + player.GetHashCode ());
		// Ends with the message queue running and group 0 sending on, whatever a previous scene
		// left set.
		Network.isMessageQueueRunning = false;
		Network.SetSendingEnabled (0, false);
		Network.isMessageQueueRunning = true;
		Network.SetSendingEnabled (0, true);

		// Each side sends its bet and name once it is connected.
		UpdateSetting ();
	}

	void OnFailedToConnect (NetworkConnectionError error)
	{
		Debug.Log ("Can't connect to the networking server");
		BluetoothMultiplayerAndroid.Disconnect ();
	}

	void OnDisconnectedFromServer ()
	{
		Debug.Log ("Disconnected from server");
		BluetoothMultiplayerAndroid.Disconnect ();
	}

	void OnConnectedToServer ()
	{

		mySelfPlayer = Network.player;
		Network.isMessageQueueRunning = false;
		Network.SetSendingEnabled (0, false);
		Network.isMessageQueueRunning = true;
		Network.SetSendingEnabled (0, true);
		UpdateSetting ();

		
	}

	void OnServerInitialized ()
	{
		Debug.Log ("OnServerInitialized");
		if (Network.isServer) {

		}
		
	}

	#region Unity Multiplayer Events
	
	// Callback invoked when listening for other devices find us. So server is as "discoverable".
	void onBluetoothListeningStarted ()
	{

		Debug.Log ("onBluetoothListeningStarted()");	
		GUICameraMovement.instance.gameObject.transform.FindChild ("Message").GetComponent<TextMesh> ().text = "Please Connect Another\n  Device";

		// Uses the same port the plugin was given, with up to four connections and no NAT.
		Network.InitializeServer (4, Port, false);
		
		

	}
	
	// When created server is, for example, discoverable for 2 minutes and that time elapses tnen you will get this callback.
	void onBluetoothListeningCanceled ()
	{
		Debug.Log ("onBluetoothListeningCanceled()");
		BluetoothMultiplayerAndroid.Disconnect ();	
	}
	
	// This callback return us BluetoothDevice instance which we picked up from list of devices in our spscific devices' list
	// for server it will be instance of BluetoothDevice to which we want to connect, for client this will be BluetoothDevice instance
	// who is looking for us.
	void onBluetoothDevicePicked (BluetoothDevice device)
	{//called for client
		Debug.Log ("onBluetoothDevicePicked(): " + device.name + " [" + device.address + "]");
		// Port is 28000, which fits in a ushort.
		BluetoothMultiplayerAndroid.Connect (device.address, Port);
	}
	
	// For server: client/BluetoothDevice instance disconnected.
	void onBluetoothClientDisconnected (BluetoothDevice device)
	{
		Debug.Log ("onBluetoothClientDisconnected(): " + device.name + " [" + device.address + "]");
		
	}
	
	// For server: got new client/BluetoothDevice instance connected.
	void onBluetoothClientConnected (BluetoothDevice device)
	{
		Debug.Log ("onBluetoothClientConnected(): " + device.name + " [" + device.address + "]");
	}
	
	// For client: Disconnected from server/BluetoothDevice instance.
	void onBluetoothDisconnectedFromServer (BluetoothDevice device)
	{//called for client when network disconnects for  server
		Debug.Log ("onBluetoothDisconnectedFromServer(): " + device.name + " [" + device.address + "]");
		Network.Disconnect ();

	}
	
	// Fot client: Connection to server/BluetoothDevice instance failed
	void onBluetoothConnectToServerFailed (BluetoothDevice device)
	{//Called for client if server not created
		Debug.Log ("onBluetoothConnectToServerFailed(): " + device.name + " [" + device.address + "]");
		counter = 0;
	}
	
	// We are not "discoverable", but connected to BT instance, only for client.
	void onBluetoothConnectedToServer (BluetoothDevice device)
	{//called for client

		Debug.Log ("onBluetoothConnectedToServer(): " + device.name + " [" + device.address + "]");
		counter = 0;
		
		// The Unity client connects to loopback, and the plugin carries the traffic over
		// Bluetooth.
		Network.Connect (LocalIp, Port);
	}
	
	void onBluetoothAdapterDisabled ()
	{
		Debug.Log ("onBluetoothAdapterDisabled()");
	}
	
	void onBluetoothAdapterEnableFailed ()
	{
		Debug.Log ("onBluetoothAdapterEnableFailed()");
	}
	
	void onBluetoothAdapterEnabled ()
	{
		Debug.Log ("onBluetoothAdapterEnabled()");
		
		// On bluetooth adapter enabled we go with next operations..
		switch (_desiredMode) {
		case BluetoothMultiplayerMode.HOST_SERVER:
				Network.Disconnect ();
				BluetoothMultiplayerAndroid.InitializeServer (Port);
				break;
		case BluetoothMultiplayerMode.JOIN_SERVER:
				Network.Disconnect ();
				Debug.Log ("BluetoothMultiplayerAndroid.ShowDeviceList()");
				BluetoothMultiplayerAndroid.ShowDeviceList ();
				break;
		}
		_desiredMode = BluetoothMultiplayerMode.IDLE;
	}
	
	#endregion	

	internal void UpdateSetting ()
	{
		// The name comes from Facebook when logged in and is also kept as the local player's name.
		string name = FB.IsLoggedIn ? Game.facebookUserName : Game.offlineUserName;
		Game.myName = name;
		if (Network.isClient) {
			// The client sends only to the server. With one client, the server's Others reaches
			// the same peer.
			networkView.RPC ("_UpdateSetting", RPCMode.Server, Game.myBetAmount, name);
		} else if (Network.isServer) {
			networkView.RPC ("_UpdateSetting", RPCMode.Others, Game.myBetAmount, name);
		}
	}

	[RPC]
	void _UpdateSetting (int betAmount,string name)
	{
		Game.opponentBetAmount = betAmount;
		Game.opponentName = name;


		// The view stops synchronizing but still carries RPCs, so a later connection exchanges
		// settings again.
		this.networkView.enabled = false;
		// Each device leaves for the game scene only after it has received the opponent's bet and
		// name.
		Application.LoadLevel ("TwoPlayerBluetooth");
	}

}
