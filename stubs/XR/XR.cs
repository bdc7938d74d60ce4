// Stand-in for the engine's XR device layer (UnityEngine.XR): no headset is attached, so XR is off
// and the eye nodes hold no device. The device only records the cameras it must not drive.
using System.Collections.Generic;

namespace UnityEngine.XR;

public enum XRNode { LeftEye, RightEye }

public static class XRSettings
{
    public static bool enabled => false;
}

public struct InputDevice
{
    public bool isValid => false;
}

public static class InputDevices
{
    public static InputDevice GetDeviceAtXRNode(XRNode node) => default;
}

public static class XRDevice
{
    public static readonly HashSet<Camera> untrackedCameras = new();

    public static void DisableAutoXRCameraTracking(Camera camera, bool disabled)
    {
        if (disabled) untrackedCameras.Add(camera);
        else untrackedCameras.Remove(camera);
    }
}
