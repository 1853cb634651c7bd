using UnityEngine;

// The menu's GUI camera; its child "Message" holds the TextMesh that the controller writes.
public class GUICameraMovement : MonoBehaviour {
	public static GUICameraMovement instance;

	void Awake () {
		instance = this;
	}
}
