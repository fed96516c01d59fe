/*
 * Each frame, moves and turns the camera toward the target transform, capped at speedMove units
 * and speedRotate degrees per second.
 */
using UnityEngine;

public class MenuCamera : MonoBehaviour
{
    private Transform target;
    public float speedMove;
    public float speedRotate;

    void Start()
    {
        
    }


    void Update()
    {
        // Target starts unset, so SetTarget must run before Update reads it.
        transform.position = Vector3.MoveTowards(transform.position, target.position, Time.deltaTime * speedMove);
        transform.rotation = Quaternion.RotateTowards(transform.rotation, target.rotation, Time.deltaTime * speedRotate);
    }

    public void SetTarget(Transform target)
    {
        this.target = target;
    }
}
