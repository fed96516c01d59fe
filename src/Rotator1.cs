/*
 * Spins the object around its local x axis at speed degrees per second.
 */
using UnityEngine;

public class Rotator1 : MonoBehaviour
{
    public float speed = 60;
    void Start()
    {
        
    }

    void Update()
    {
        transform.Rotate(Time.deltaTime * speed, 0, 0);
    }
}
