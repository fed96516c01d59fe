/*
 * Turns the object each frame to face the main camera's position.
 */
using UnityEngine;

public class Billboard : MonoBehaviour {

	void Start () {
	    
	}
	
	void Update () {
        transform.LookAt(Camera.main.transform.position);
	    
	}
}
