/*
 * Spins the object around its local y axis at speed degrees per second.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    public float speed = 60;
    void Start()
    {
        
    }

    void Update()
    {
        transform.Rotate(0, Time.deltaTime * speed, 0);
    }
}
