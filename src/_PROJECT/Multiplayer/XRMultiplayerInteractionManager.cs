/*
 * Routes XR select and deselect through the network when both the interactor and the interactable
 * carry a FishNet NetworkObject. Instead of selecting locally, it asks the server through the
 * child XRMultiplayerInteractionManagerBehavior, which applies the change and broadcasts it back.
 * If either side lacks a NetworkObject, the base manager handles the change locally.
 * BaseSelectEnter and BaseSelectExit let the behavior run the base logic directly.
 */
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

namespace _PROJECT.Multiplayer
{
    public class XRMultiplayerInteractionManager : XRInteractionManager
    {
        /// <summary>
        /// Found among the children in Awake; the networked paths assume it exists.
        /// </summary>
        private XRMultiplayerInteractionManagerBehavior _networkBehavior;

        private void Awake()
        {
            base.Awake();
            _networkBehavior = GetComponentInChildren<XRMultiplayerInteractionManagerBehavior>();
        }

        public override void SelectEnter(IXRSelectInteractor interactor, IXRSelectInteractable interactable)
        {
            Debug.Log(interactor);
            Debug.Log(interactable);
            Debug.Log($"SelectEnter called on {interactable.transform.name} by {interactor.transform.name}");

            var objectToTake = GetNetworkObject(interactable);
            if (objectToTake == null)
            {
                // Fallback: if the interactable doesn't have a NetworkObject, proceed with the selection
                base.SelectEnter(interactor, interactable);
                return;
            }

            var objectOwner = GetNetworkObject(interactor);
            if (objectOwner == null)
            {
                // Fallback: if the interactor doesn't have a NetworkObject, proceed with the selection
                base.SelectEnter(interactor, interactable);
                return;
            }

            // No local selection happens here; it takes effect only when the server's RPC and its
            // broadcast reach this peer.
            _networkBehavior.RequestSelectEnterBroadcastRPC(objectOwner, objectToTake);
        }

        public override void SelectExit(IXRSelectInteractor interactor, IXRSelectInteractable interactable)
        {
            Debug.Log($"SelectExit called on {interactable.transform.name} by {interactor.transform.name}");

            var objectToRelease = GetNetworkObject(interactable);
            if (objectToRelease == null)
            {
                // Fallback: if the interactable doesn't have a NetworkObject, proceed with the selection release
                base.SelectExit(interactor, interactable);
                return;
            }

            var objectOwner = GetNetworkObject(interactor);
            if (objectOwner == null)
            {
                // Fallback: if the interactor doesn't have a NetworkObject, proceed with the selection release
                base.SelectExit(interactor, interactable);
                return;
            }

            // As with select enter, the release is applied only through the server round trip.
            _networkBehavior.RequestSelectExitBroadcastRPC(objectOwner, objectToRelease);
        }
        
        private static FishNet.Object.NetworkObject GetNetworkObject(IXRInteractable interactable)
        {
            // Looks only on the object's own transform, not its parents or children, so a
            // NetworkObject placed elsewhere sends the call down the local fallback.
            return interactable.transform.GetComponent<FishNet.Object.NetworkObject>();
        }

        private static FishNet.Object.NetworkObject GetNetworkObject(IXRInteractor interactor)
        {
            return interactor.transform.GetComponent<FishNet.Object.NetworkObject>();
        }

        /// <summary>
        /// Calls the base implementation directly; going through the override instead would send
        /// another RPC rather than apply the selection.
        /// </summary>
        public void BaseSelectEnter(IXRSelectInteractor iInteractor, IXRSelectInteractable iInteractable)
        {
            base.SelectEnter(iInteractor, iInteractable);
        }

        public void BaseSelectExit(IXRSelectInteractor iInteractor, IXRSelectInteractable iInteractable)
        {
            base.SelectExit(iInteractor, iInteractable);
        }
    }
}
