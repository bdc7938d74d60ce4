// Stand-in for the XR Interaction Toolkit (UnityEngine.XR.Interaction.Toolkit): interactables and
// the hands that select, release and activate them, the interaction manager that pairs them, and
// teleportation. The XR device's part, pressing a hand's grip and trigger, is the example's input.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.XR.Interaction.Toolkit;

public interface IXRInteractor
{
    Transform transform { get; }
}

public interface IXRSelectInteractor : IXRInteractor
{
    List<IXRSelectInteractable> interactablesSelected { get; }
}

public interface IXRInteractable
{
    Transform transform { get; }
}

public interface IXRSelectInteractable : IXRInteractable
{
    List<IXRSelectInteractor> interactorsSelecting { get; }

    void OnSelectEntered(SelectEnterEventArgs args);

    void OnSelectExited(SelectExitEventArgs args);
}

public class SelectEnterEventArgs
{
    public IXRSelectInteractor interactorObject;
    public IXRSelectInteractable interactableObject;
}

public class SelectExitEventArgs
{
    public IXRSelectInteractor interactorObject;
    public IXRSelectInteractable interactableObject;
}

public class ActivateEventArgs { }

public class DeactivateEventArgs { }

public class XRInteractionManager : MonoBehaviour
{
    protected virtual void Awake() { }

    public virtual void SelectEnter(IXRSelectInteractor interactor, IXRSelectInteractable interactable)
    {
        if (interactable.interactorsSelecting.Contains(interactor)) return;
        interactable.interactorsSelecting.Add(interactor);
        interactor.interactablesSelected.Add(interactable);
        interactable.OnSelectEntered(new SelectEnterEventArgs { interactorObject = interactor, interactableObject = interactable });
    }

    public virtual void SelectExit(IXRSelectInteractor interactor, IXRSelectInteractable interactable)
    {
        if (!interactable.interactorsSelecting.Remove(interactor)) return;
        interactor.interactablesSelected.Remove(interactable);
        interactable.OnSelectExited(new SelectExitEventArgs { interactorObject = interactor, interactableObject = interactable });
    }

    // A held grabbable follows the pose of the hand that holds it.
    private void Update()
    {
        foreach (var grabbable in Engine.Live<XRGrabInteractable>().Where(grabbable => grabbable.isSelected))
        {
            var hand = grabbable.interactorsSelecting[0].transform;
            grabbable.transform.SetPositionAndRotation(hand.position, hand.rotation);
        }
    }
}

public class XRBaseInteractable : MonoBehaviour, IXRSelectInteractable
{
    private XRInteractionManager _interactionManager;

    public XRInteractionManager interactionManager => _interactionManager ??= FindObjectOfType<XRInteractionManager>();

    public List<IXRSelectInteractor> interactorsSelecting { get; } = new();

    public bool isSelected => interactorsSelecting.Count > 0;

    protected virtual void Awake() { }

    protected virtual void OnSelectEntered(SelectEnterEventArgs args) { }

    protected virtual void OnSelectExited(SelectExitEventArgs args) { }

    protected internal virtual void OnActivated(ActivateEventArgs args) { }

    protected internal virtual void OnDeactivated(DeactivateEventArgs args) { }

    void IXRSelectInteractable.OnSelectEntered(SelectEnterEventArgs args) => OnSelectEntered(args);

    void IXRSelectInteractable.OnSelectExited(SelectExitEventArgs args) => OnSelectExited(args);
}

public class XRGrabInteractable : XRBaseInteractable { }

/// <summary>
/// A hand of the player's rig: its grip selects and releases, its trigger activates and
/// deactivates what it holds.
/// </summary>
public class XRDirectInteractor : MonoBehaviour, IXRSelectInteractor
{
    private XRInteractionManager _interactionManager;

    private XRInteractionManager interactionManager => _interactionManager ??= FindObjectOfType<XRInteractionManager>();

    public List<IXRSelectInteractable> interactablesSelected { get; } = new();

    public void Select(IXRSelectInteractable interactable) => interactionManager.SelectEnter(this, interactable);

    public void ReleaseAll()
    {
        foreach (var interactable in interactablesSelected.ToList()) interactionManager.SelectExit(this, interactable);
    }

    public void Trigger(bool pressed)
    {
        foreach (var interactable in interactablesSelected.OfType<XRBaseInteractable>().ToList())
            if (pressed) interactable.OnActivated(new ActivateEventArgs());
            else interactable.OnDeactivated(new DeactivateEventArgs());
    }
}

public enum MatchOrientation { WorldSpaceUp }

public struct TeleportRequest
{
    public Vector3 destinationPosition;
    public Quaternion destinationRotation;
    public MatchOrientation matchOrientation;
}

/// <summary>
/// A surface to teleport onto: released by a hand, it casts the hand's ray and, where the ray
/// strikes this area, hands a request to the scene's TeleportationProvider.
/// </summary>
public class TeleportationArea : XRBaseInteractable
{
    protected override void OnSelectExited(SelectExitEventArgs args)
    {
        base.OnSelectExited(args);
        var hand = args.interactorObject.transform;
        var request = new TeleportRequest();
        if (Physics.Raycast(hand.position, hand.forward, out var hit, 30, ~0) && hit.collider.gameObject == gameObject &&
            GenerateTeleportRequest(args.interactorObject, hit, ref request))
            FindObjectOfType<TeleportationProvider>().QueueTeleportRequest(request);
    }

    protected virtual bool GenerateTeleportRequest(IXRInteractor interactor, RaycastHit raycastHit, ref TeleportRequest teleportRequest)
    {
        teleportRequest.destinationPosition = raycastHit.point;
        teleportRequest.destinationRotation = transform.rotation;
        return true;
    }
}

/// <summary>
/// Moves the rig it sits on to the last queued request, at the next frame.
/// </summary>
public class TeleportationProvider : MonoBehaviour
{
    private TeleportRequest? _request;

    public bool QueueTeleportRequest(TeleportRequest teleportRequest)
    {
        _request = teleportRequest;
        return true;
    }

    private void Update()
    {
        if (_request is not { } request) return;
        _request = null;
        transform.position = request.destinationPosition;
        if (request.matchOrientation != MatchOrientation.WorldSpaceUp) return;
        var heading = transform.forward;
        heading.y = 0;
        transform.rotation = Quaternion.LookRotation(heading, Vector3.up);
    }
}
