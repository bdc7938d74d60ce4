/*
 * Holds references for a portal scene: a stencil portal pair, a linked PortalScene, layer masks, a
 * collider and a skybox object. It has no behaviour.
 */
using UnityEngine;

public class PortalScene : MonoBehaviour
{
    private StencilPortal _portal;
    private StencilPortal _targetPortal;
    private PortalScene _targetPortalScene;

    public LayerMask defaultLayer;
    public LayerMask portalLayer;
    public BoxCollider boxCollider;

    private GameObject _skybox;
}
