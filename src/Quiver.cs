/*
 * Grabbing the quiver hands the grabber a new arrow: on select it spawns the arrow prefab at the
 * interactor's pose and has the interaction manager select that arrow with the same interactor.
 */
using _PROJECT.Multiplayer.NewXRPlayerTest;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

public class Quiver : XRBaseInteractable
{
    [SerializeField] private GameObject arrowPrefab;

    protected override void OnSelectEntered(SelectEnterEventArgs args)
    {
        base.OnSelectEntered(args);
        CreateAndSelectArrow(args);
    }

    private void CreateAndSelectArrow(SelectEnterEventArgs args)
    {
        var arrow = CreateArrow(args.interactorObject.transform);
        interactionManager.SelectEnter(args.interactorObject, arrow);
    }


    private Arrow CreateArrow(Transform orientation)
    {
        // GetComponent yields null if the prefab has no Arrow component.
        return Instantiate(arrowPrefab, orientation.position, orientation.rotation).GetComponent<Arrow>();
    }
}
