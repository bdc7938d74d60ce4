/*
 * Teleports a tagged player between two linked portals using the same pose mapping as Portal,
 * without rendering. On entry it toggles any assigned occlusion portal. If armed, it moves the
 * player to the matching pose at the target and disarms the target; leaving a disarmed portal
 * re-arms it one second later. With destroyAfterTeleport set, the object is destroyed half a
 * second after any player entry, whether or not a teleport happened.
 */
using UnityEngine;

public class StencilPortal : MonoBehaviour
{
	public bool destroyAfterTeleport;

	public StencilPortal targetPortal;

	public Transform normalVisible;
	public Transform normalInvisible;

	public LayerMask defaultLayer;
	public LayerMask portalLayer;
    public PortalScene portalScene;
	public OcclusionPortal occlusionPortal;

	/// <summary>
	/// Only AllowTeleport sets this true here, so the first teleport depends on its serialized
	/// value.
	/// </summary>
	public bool _shouldTeleport;

	public static Vector3 TransformPositionBetweenPortals(StencilPortal sender, StencilPortal target, Vector3 position)
	{
		return target.normalInvisible.TransformPoint(sender.normalVisible.InverseTransformPoint(position));
	}

	public static Quaternion TransformRotationBetweenPortals(StencilPortal sender, StencilPortal target, Quaternion rotation)
	{
		return target.normalInvisible.rotation * Quaternion.Inverse(sender.normalVisible.rotation) * rotation;
	}
	
	private void OnTriggerEnter(Collider other)
	{
		if (!other.CompareTag("Player")) return;

		if (occlusionPortal != null)
			occlusionPortal.open = !occlusionPortal.open;

		if (!_shouldTeleport)
		{
			if (destroyAfterTeleport)
				Destroy(gameObject, 0.5f);
			
			return;
		}
		
		Debug.Log($"{transform.name} player entered and should teleport");
		
		targetPortal._shouldTeleport = false;

        other.transform.position = TransformPositionBetweenPortals(this, targetPortal, other.transform.position);
		other.transform.rotation = TransformRotationBetweenPortals(this, targetPortal, other.transform.rotation);
		
		if (destroyAfterTeleport)
			Destroy(gameObject, 0.5f);
	}
    
	private void OnTriggerExit(Collider other)
	{
		if (_shouldTeleport || IsInvoking(nameof(AllowTeleport))) return;
		if (!other.CompareTag("Player")) return;

		Debug.Log($"{transform.name} player exited");
		
		Invoke(nameof(AllowTeleport), 1f);
	}
	
	private void AllowTeleport() => _shouldTeleport = true;

	public StencilPortal TargetPortal => targetPortal;
	public LayerMask DefaultLayer => defaultLayer;
	public LayerMask PortalLayer => portalLayer;
}
