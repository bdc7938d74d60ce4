/*
 * Network half of the multiplayer interaction manager. Clients call the server RPCs with the
 * NetworkObjects of the interactor and the interactable. The server applies the select or exit
 * through the manager's base methods and repeats it on every observer through the matching
 * ObserversRpc. Each step resolves the XR components on the receiving side from the NetworkObjects
 * and skips with a warning when either is missing.
 */
using FishNet.Connection;
using FishNet.Object;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

namespace _PROJECT.Multiplayer
{
    public class XRMultiplayerInteractionManagerBehavior : NetworkBehaviour
    {
        /// <summary>
        /// Taken from a parent in Awake, so this component must sit below an
        /// XRMultiplayerInteractionManager.
        /// </summary>
        private XRMultiplayerInteractionManager _manager;

        /// <summary>
        /// RequireOwnership = false lets any client request a selection, not only the owner of this
        /// object.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        public void RequestSelectEnterBroadcastRPC(NetworkObject interactor, NetworkObject interactable,
            NetworkConnection conn = null)
        {
            Debug.Log($"[SERVER] Received SelectEnter for {interactable.name} to {interactor.name}");

            var ixrInteractable = interactable.transform.GetComponent<IXRSelectInteractable>();
            var ixrInteractor = interactor.transform.GetComponent<IXRSelectInteractor>();

            if (ixrInteractable == null || ixrInteractor == null)
            {
                Debug.LogWarning("[SERVER] Unexpected null interactable or interactor in RequestSelectEnterBroadcastRPC.");
                return;
            }

            // The server applies the selection on its own manager before the broadcast repeats it
            // on observers.
            _manager.BaseSelectEnter(ixrInteractor, ixrInteractable);
            SelectEnterBroadcastRPC(interactor, interactable);
        }

        /// <summary>
        /// Runs on clients that observe this object; each applies the selection through the base
        /// method so it does not re-enter the networked override.
        /// </summary>
        [ObserversRpc]
        public void SelectEnterBroadcastRPC(NetworkObject interactor, NetworkObject interactable)
        {
            Debug.Log($"[CLIENT] Recieved SelectEnter from server for {interactable.name} to {interactor.name}");
            
            var ixrInteractable = interactable.transform.GetComponent<IXRSelectInteractable>();
            var ixrInteractor = interactor.transform.GetComponent<IXRSelectInteractor>();

            if (ixrInteractable == null || ixrInteractor == null)
            {
                Debug.LogWarning("[CLIENT] Unexpected null interactable or interactor in SelectEnterBroadcastRPC.");
                return;
            }

            _manager.BaseSelectEnter(ixrInteractor, ixrInteractable);
        }

        /// <summary>
        /// Mirrors the select enter request for releases and can also be called by any client.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        public void RequestSelectExitBroadcastRPC(NetworkObject nInteractor, NetworkObject nInteractable)
        {
            Debug.Log($"[SERVER] Received SelectExit for {nInteractable.name} to {nInteractor.name}");

            var ixrInteractable = nInteractable.transform.GetComponent<IXRSelectInteractable>();
            var ixrInteractor = nInteractor.transform.GetComponent<IXRSelectInteractor>();

            if (ixrInteractable == null || ixrInteractor == null)
            {
                Debug.LogWarning("[SERVER] Unexpected null interactable or interactor in RequestSelectExitBroadcastRPC.");
                return;
            }

            _manager.BaseSelectExit(ixrInteractor, ixrInteractable);
            SelectExitBroadcastRPC(nInteractor, nInteractable);
        }

        /// <summary>
        /// Client side of the release broadcast, applied through BaseSelectExit so no new request
        /// is sent.
        /// </summary>
        [ObserversRpc]
        public void SelectExitBroadcastRPC(NetworkObject nInteractor, NetworkObject nInteractable)
        {
            Debug.Log($"[CLIENT] Recieved SelectExit from server for {nInteractable.name} to {nInteractor.name}");

            var ixrInteractable = nInteractable.transform.GetComponent<IXRSelectInteractable>();
            var ixrInteractor = nInteractor.transform.GetComponent<IXRSelectInteractor>();

            if (ixrInteractable == null || ixrInteractor == null)
            {
                Debug.LogWarning("[CLIENT] Unexpected null interactable or interactor in SelectExitBroadcastRPC.");
                return;
            }

            _manager.BaseSelectExit(ixrInteractor, ixrInteractable);
        }

        public override void Awake()
        {
            _manager = GetComponentInParent<XRMultiplayerInteractionManager>();
        }
    }
}
