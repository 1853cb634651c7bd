using UnityEngine;

public class BetPopUpScript : MonoBehaviour {
	public static BetPopUpScript Instance;

	void Awake () {
		Instance = this;
	}

	// Create and Join leave the bet pop-up.
	public void OnCreateServer_JoinClick () {
		gameObject.SetActive (false);
	}
}
