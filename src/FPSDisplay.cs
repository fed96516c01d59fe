/*
 * Shows frame time and frame rate from an average that moves 10% toward each frame's unscaled
 * delta.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSDisplay : MonoBehaviour {
	public Text textFps;

	private float deltaTime = 0.0f;

	void Update () {
		deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		var text = string.Format ("{0:0.0} ms ({1:0.} fps)", msec, fps);
		textFps.text = text;
	}

}
