using UnityEngine;


public class MyMath : MonoBehaviour {
	private Transform myTransform;	
	PackedSprite sp;
	public float scrollSpeed = 0.1f;

	// Use this for initialization
	void Start () {
		myTransform = transform;	
	}
	
	// Update is called once per frame
	void Update () {
		// Offset grows without bound: at speed 0.1, ten seconds gives 1.0, one full texture
		// height.
		float offset = Time.time * scrollSpeed;
        renderer.material.mainTextureOffset = new Vector2(0, offset);
	}
}
