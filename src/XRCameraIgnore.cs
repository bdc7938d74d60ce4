/*
 * Stops XR from driving this camera's pose automatically.
 */
using UnityEngine;
using UnityEngine.XR;

[RequireComponent(typeof(Camera))]
public class XRCameraIgnore : MonoBehaviour
{
	private void Awake()
	{
		XRDevice.DisableAutoXRCameraTracking(GetComponent<Camera>(), true);
	}
}
