using UnityEngine;

/// <summary>
/// Player input from the touch controls in inputs and from keyboard and mouse. Any touch control
/// may be null.
/// </summary>
public class FP_Input : MonoBehaviour
{
    public Inputs inputs = new Inputs();
    private bool isCrouch;
    private Vector2 look;
    private Vector3 lastMousePos;

    private void Start()
    {
        lastMousePos = Input.mousePosition;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.C) || (inputs.crouchButton != null && inputs.crouchButton.GetClick()))
        {
            isCrouch = !isCrouch;
        }

        // Look is the lookpad's drag and the mouse movement since the last frame.
        Vector3 mousePos = Input.mousePosition;
        look = new Vector2(mousePos.x - lastMousePos.x, mousePos.y - lastMousePos.y);
        if (inputs.lookPad != null)
        {
            look += inputs.lookPad.GetDelta();
        }
        lastMousePos = mousePos;
    }

    public Vector2 GetMove()
    {
        if (inputs.moveJoystick != null && inputs.moveJoystick.direction.magnitude > 0f)
        {
            return inputs.moveJoystick.direction;
        }
        float x = (Input.GetKey(KeyCode.D) ? 1f : 0f) - (Input.GetKey(KeyCode.A) ? 1f : 0f);
        float y = (Input.GetKey(KeyCode.W) ? 1f : 0f) - (Input.GetKey(KeyCode.S) ? 1f : 0f);
        return new Vector2(x, y);
    }

    public Vector2 GetLook()
    {
        return look;
    }

    public bool Shoot()
    {
        return (inputs.shotButton != null && inputs.shotButton.isPressed) || Input.GetMouseButton(0);
    }

    /// <summary>
    /// True once per press of the get-item button or of E.
    /// </summary>
    public bool GetItem()
    {
        if (inputs.buttonGetItem != null && inputs.buttonGetItem.isOn)
        {
            inputs.buttonGetItem.isOn = false;
            return true;
        }
        return Input.GetKeyDown(KeyCode.E);
    }

    public bool Crouch()
    {
        return isCrouch;
    }

    public void ResetCrouch()
    {
        isCrouch = false;
    }
}
