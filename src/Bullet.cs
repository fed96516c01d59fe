/*
 * Moves a projectile at a constant speed toward the point given to Init, and destroys it on
 * arrival.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {

    public float speed = 10;
    private Vector3 target;
	void Start () {
		
	}
	
	void Update () {
	    
        transform.position = Vector3.MoveTowards(transform.position, target, Time.deltaTime * speed);
        // Destroys the bullet within 0.2 units rather than waiting for an exact match.
        if(Vector3.Distance(transform.position, target) < 0.2f)
        {
            Destroy(gameObject);
        }
	}

    public void Init(Vector3 target)
    {
        this.target = target;
    }
}
