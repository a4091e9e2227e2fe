/*
 * Spins the object with the active InControl device's left stick at up to 500 degrees per second
 * and tints it from two face buttons.
 */
using UnityEngine;


namespace BasicExample
{
	public class BasicExample : MonoBehaviour
	{
		void Update()
		{
			var inputDevice = InControl.InputManager.ActiveDevice;

			transform.Rotate ( Vector3.down,  500.0f * Time.deltaTime * inputDevice.LeftStickX, Space.World );
			transform.Rotate ( Vector3.right, 500.0f * Time.deltaTime * inputDevice.LeftStickY, Space.World );
			
			var currentColor = inputDevice.Action1.IsPressed ? Color.red : Color.white;
			var fadeColor    = inputDevice.Action2.IsPressed ? Color.green : Color.white;
			
			// Both buttons held gives an even red-green mix; neither gives white.
			GetComponent<Renderer>().material.color = Color.Lerp( currentColor, fadeColor, 0.5f);
		}
	}
}
