using UnityEngine;

/// <summary>
/// Walks the rig over the ground in its facing direction from FP_Input's move input.
/// </summary>
public class FP_Controller : MonoBehaviour
{
    public float walkSpeed = 3f;
    public float kSpeed = 1f;
    public FP_Input input;
    private float speed;

    private void Start()
    {
        if (input == null)
        {
            input = GetComponent<FP_Input>();
        }
    }

    private void Update()
    {
        Vector2 move = input.GetMove();
        // Diagonals are no faster than straight moves.
        float len = Mathf.Min(move.magnitude, 1f);
        speed = walkSpeed * kSpeed * len;
        Vector3 dir = transform.right * move.x + transform.forward * move.y;
        dir.y = 0f;
        if (dir.magnitude > 0.001f)
        {
            transform.position += dir.normalized * speed * Time.deltaTime;
        }
    }

    public float GetSpeed()
    {
        return speed;
    }
}
