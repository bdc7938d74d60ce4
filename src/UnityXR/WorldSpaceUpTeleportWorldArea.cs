using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

namespace UnityXR
{
    /// <summary>
    /// A teleportation area that always keeps the user aligned to world space up.
    /// </summary>
    /// <seealso cref="TeleportationProvider"/>
    public class WorldSpaceUpTeleportWorldArea : TeleportationArea
    {
        /// <summary>
        /// Generates a teleport request based on the raycast hit.
        /// </summary>
        /// <param name="interactor">The interactor initiating the teleport request.</param>
        /// <param name="raycastHit">The raycast hit that the interactor selected.</param>
        /// <param name="teleportRequest">(Out) The generated teleport request.</param>
        /// <returns>Returns <see langword="true"/> if the teleport request was generated.</returns>
        protected override bool GenerateTeleportRequest(IXRInteractor interactor, RaycastHit raycastHit, ref TeleportRequest teleportRequest)
        {
            teleportRequest.destinationPosition = raycastHit.point;
            // The rig's up axis is aligned to world up rather than to the surface normal of the
            // hit.
            teleportRequest.matchOrientation = MatchOrientation.WorldSpaceUp;
            // Identity rotation has world up as its up axis, consistent with WorldSpaceUp.
            teleportRequest.destinationRotation = Quaternion.identity;
            // Any hit on this area yields a request; the hit is never rejected.
            return true;
        }
    }
}
