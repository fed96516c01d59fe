/*
 * Bundles references to a joystick, a look pad and several buttons into one serializable group of
 * input controls.
 */
using UnityEngine;

[System.Serializable]
public class Inputs
{
    public FP_Joystick moveJoystick;
    public FP_Lookpad lookPad;
    public FP_Button runButton;
    public FP_Button jumpButton;
    public FP_Button crouchButton;
    public FP_Button shotButton;
    public FP_Button reloadButton;
    public UIButtonGetItem buttonGetItem;
}
