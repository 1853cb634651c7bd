/*
 * Spins the object each physics step while rotate is set, in a direction chosen at random at
 * start.
 */
using UnityEngine;


public class Rotation3DScript : MonoBehaviour
{
	public bool rotate;
	public float speed = 1.0f;
	private Transform myTransform;
	
	// Use this for initialization
	void Start () {
		myTransform = transform;
        // Half the time the spin direction is reversed.
        if (Random.value > .5)
            speed = -speed;
		
	}
	
	bool rand;
	void ApplyForce(){
		float xc = Random.Range(3f, -3f);
		float yc = Random.Range(3f, 4f);
		
		rigidbody.AddForce(new Vector3(xc, yc, 0f), ForceMode.Impulse );
	}
	
	void FixedUpdate () {
		if(!rotate) return;
		
		// Turns speed degrees about y and 0.8 times that about z each step.
		myTransform.Rotate(new Vector3(0f, speed, speed*0.8f));
	}
}
