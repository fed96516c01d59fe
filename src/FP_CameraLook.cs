using UnityEngine;

[System.Serializable]
public class FP_HeadBob
{
    public Transform MainCamera;
}

/// <summary>
/// Turns the rig about Y and the player's camera about X from FP_Input's look input.
/// </summary>
public class FP_CameraLook : MonoBehaviour
{
    public FP_HeadBob headBob = new FP_HeadBob();
    public float sensitivity = 0.2f;
    public float minPitch = -80f;
    public float maxPitch = 80f;
    public FP_Input input;
    private float pitch;

    private void Start()
    {
        if (input == null)
        {
            input = GetComponent<FP_Input>();
        }
    }

    private void Update()
    {
        Vector2 look = input.GetLook() * sensitivity;
        transform.Rotate(0f, look.x, 0f);
        pitch = Mathf.Clamp(pitch - look.y, minPitch, maxPitch);
        if (headBob.MainCamera != null)
        {
            headBob.MainCamera.localEulerAngles = new Vector3(pitch, 0f, 0f);
        }
    }
}
