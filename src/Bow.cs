using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

/// <summary>
/// All grab behaviour comes from XRGrabInteractable; this type gives the bow its own component.
/// </summary>
public class Bow : XRGrabInteractable
{
}
