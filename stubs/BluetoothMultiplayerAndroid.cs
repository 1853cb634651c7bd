// Stand-in for the Bluetooth multiplayer plug-in (a device): this machine is the one device, and its events are raised at once.
using System;
using UnityEngine;

public enum BluetoothMultiplayerMode { IDLE, HOST_SERVER, JOIN_SERVER }

public class BluetoothDevice {
	public string name, address;
}

public static class BluetoothMultiplayerAndroidManager {
	public static Action onBluetoothListeningStartedEvent, onBluetoothListeningCanceledEvent, onBluetoothAdapterEnabledEvent, onBluetoothAdapterEnableFailedEvent, onBluetoothAdapterDisabledEvent;
	public static Action<BluetoothDevice> onBluetoothConnectedToServerEvent, onBluetoothConnectToServerFailedEvent, onBluetoothDisconnectedFromServerEvent, onBluetoothClientConnectedEvent, onBluetoothClientDisconnectedEvent, onBluetoothDevicePickedEvent;
}

public static class BluetoothMultiplayerAndroid {
	static BluetoothMultiplayerMode mode;
	static bool adapterOn;
	static BluetoothDevice thisMachine = new BluetoothDevice { name = Environment.MachineName, address = "localhost" };

	/// <summary>The adapter is on unless the setting BLUETOOTH=off is given.</summary>
	public static bool Init (string uuid) {
		adapterOn = Environment.GetEnvironmentVariable ("BLUETOOTH") != "off";
		return true;
	}

	public static void SetVerboseLog (bool verbose) { }

	public static BluetoothMultiplayerMode CurrentMode () { return mode; }

	public static bool IsBluetoothEnabled () { return adapterOn; }

	public static void RequestBluetoothEnable () {
		adapterOn = true;
		BluetoothMultiplayerAndroidManager.onBluetoothAdapterEnabledEvent ();
	}

	public static void InitializeServer (ushort port) {
		mode = BluetoothMultiplayerMode.HOST_SERVER;
		BluetoothMultiplayerAndroidManager.onBluetoothListeningStartedEvent ();
	}

	public static void ShowDeviceList () {
		BluetoothMultiplayerAndroidManager.onBluetoothDevicePickedEvent (thisMachine);
	}

	public static void Connect (string address, ushort port) {
		mode = BluetoothMultiplayerMode.JOIN_SERVER;
		BluetoothMultiplayerAndroidManager.onBluetoothConnectedToServerEvent (thisMachine);
	}

	public static void StopDiscovery () {
		mode = BluetoothMultiplayerMode.IDLE;
	}

	/// <summary>The plug-in carries the game's network traffic, so this ends an open Network connection too.</summary>
	public static void Disconnect () {
		mode = BluetoothMultiplayerMode.IDLE;
		Network.Disconnect ();
	}
}
