using UnityEngine.XR.Interaction.Toolkit;

namespace _PROJECT.Multiplayer.NewXRPlayerTest
{
    /// <summary>
    /// The arrow that the quiver spawns and a hand holds. All grab behaviour comes from
    /// XRGrabInteractable; its flight is ArrowCaster's.
    /// </summary>
    public class Arrow : XRGrabInteractable
    {
    }
}
