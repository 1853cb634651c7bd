// Stand-in for the iTween animation plug-in: MoveTo and ScaleTo set the end value at once, keeping what the hash does not give.
using System;
using System.Collections;
using UnityEngine;

public class iTween {
	public static Hashtable Hash (params object[] args) {
		Hashtable hash = new Hashtable ();
		for (int i = 0; i < args.Length; i += 2)
			hash [args [i]] = args [i + 1];
		return hash;
	}

	public static void MoveTo (GameObject target, Hashtable args) {
		target.transform.position = End (target.transform.position, args);
	}

	public static void ScaleTo (GameObject target, Hashtable args) {
		target.transform.localScale = End (target.transform.localScale, args);
	}

	static Vector3 End (Vector3 from, Hashtable args) {
		return new Vector3 (Get (args, "x", from.x), Get (args, "y", from.y), Get (args, "z", from.z));
	}

	static float Get (Hashtable args, string key, float keep) {
		return args.ContainsKey (key) ? Convert.ToSingle (args [key]) : keep;
	}
}
