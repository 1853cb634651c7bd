/*
 * Keeps the most recently awakened instance and its two tap sounds in statics.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour {
	public static AudioManager Instance;
	public AudioSource wrongTapSound;
	public AudioSource correctTapSound;

	void Awake () {
		Instance = this;
	}
}
