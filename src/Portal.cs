/*
 * Pairs two portals, rendering each eye's view through the target into its own texture and
 * teleporting a tagged player who enters the trigger. Start builds a clip plane just behind the
 * portal. When allowRender is set, Start also creates textures, cameras and material and hooks
 * OnBeforeRender; otherwise it turns cameras and renderer off, and the portal neither renders nor
 * teleports. Before each frame is drawn, if the surface is in the main camera's frustum, each eye
 * camera is moved to the eye pose mapped into target space and clipped at the target's plane.
 * Entering clears the target's teleport flag, and leaving a portal whose flag is clear sets it
 * again one second later, so the player is not bounced straight back.
 */
using UnityEngine;
using UnityEngine.XR;

public class Portal : MonoBehaviour 
{
    public bool allowRender;
    /// <summary>
    /// Set only in the allowRender branch of Start; it gates per-frame rendering, triggers and
    /// cleanup.
    /// </summary>
    private bool _canRender;

    public Portal targetPortal;

	public Transform normalVisible;
	public Transform normalInvisible;

	public Camera portalLCamera;
	public Camera portalRCamera;
	
	public Renderer viewThroughRenderer;
	private RenderTexture _viewThroughRenderTextureL;
	private RenderTexture _viewThroughRenderTextureR;
	
	private Material _viewThroughMaterial;
	
	private Camera _mainCamera;

	/// <summary>
	/// The other portal reads this plane as its clip plane, in UpdateCamera via targetPortal.
	/// </summary>
	private Vector4 _vectorPlane;
	
	public bool _shouldTeleport;
    /// <summary>
    /// Remembers the current on/off state so the material and camera swap happens once per change,
    /// not every frame.
    /// </summary>
    private bool _shouldRender = true;

    private bool ShouldRender(Plane[] cameraPlanes)
    {
        // Both must hold: the renderer's visibility flag and an AABB test of its bounds against
        // the main camera's frustum planes.
        return viewThroughRenderer.isVisible && GeometryUtility.TestPlanesAABB(cameraPlanes, viewThroughRenderer.bounds);
    }
	
	private void Start () 
	{
        // create the plane between the portals
        Plane plane = new Plane(normalVisible.forward, transform.position + (normalVisible.forward*-0.01f));
		// Packed as (normal, distance) so a dot product with (x, y, z, 1) gives a signed distance.
		// The point is shifted 0.01 units against normalVisible.forward so the plane lies just
		// behind the surface.
		_vectorPlane = new Vector4(plane.normal.x, plane.normal.y, plane.normal.z, plane.distance);

        if (allowRender)
        {
            // Both eye textures are a fixed 1440x1600 with a 24-bit depth buffer, whatever the
            // display size.
            _viewThroughRenderTextureL = new RenderTexture(1440, 1600, 24);
            _viewThroughRenderTextureL.Create();

            _viewThroughRenderTextureR = new RenderTexture(1440, 1600, 24);
            _viewThroughRenderTextureR.Create();

            portalLCamera.targetTexture = _viewThroughRenderTextureL;
            portalRCamera.targetTexture = _viewThroughRenderTextureR;

            // Kept so it can be restored after the temporary unlit material is swapped in, and
            // destroyed in OnDestroy.
            _viewThroughMaterial = viewThroughRenderer.material;
            _viewThroughMaterial.SetTexture("_TexL", _viewThroughRenderTextureL);
            _viewThroughMaterial.SetTexture("_TexR", _viewThroughRenderTextureR);

            _mainCamera = Camera.main;

            // Unsubscribed in OnDestroy, which only does cleanup when _canRender was set here.
            Application.onBeforeRender += OnBeforeRender;

            _shouldTeleport = true;
            _canRender = true;
        }
        else
        {
            portalLCamera.gameObject.SetActive(false);
            portalRCamera.gameObject.SetActive(false);

            viewThroughRenderer.enabled = false;
        }
	}

	private void OnBeforeRender()
	{
		if (!_canRender) return;
		
		var cameraPlanes = GeometryUtility.CalculateFrustumPlanes(_mainCamera);

		// check if the player can see the portal
		if (!ShouldRender(cameraPlanes))
		{
			// Already disabled on an earlier frame, so there is nothing more to do.
			if (!_shouldRender)  return;

			Debug.Log($"Disabling render for {transform.name}");
			viewThroughRenderer.material = new Material(Shader.Find("Unlit/Color"));
			
            portalLCamera.enabled = false;
            portalRCamera.enabled = false;

			_shouldRender = false;
			return;
		}
		
		if (!_shouldRender)
		{
			Debug.Log($"Enabling render for {transform.name}");
			// Destroys the temporary unlit material created when rendering was disabled, before
			// restoring the saved one.
			Destroy(viewThroughRenderer.material);
			viewThroughRenderer.material = _viewThroughMaterial;
			
			portalLCamera.enabled = true;
			portalRCamera.enabled = true;

			_shouldRender = true;
		}
		
		UpdateCamera(portalLCamera, XRNode.LeftEye);
        UpdateCamera(portalRCamera, XRNode.RightEye);
	}

    private void UpdateCamera(Camera portalCamera, XRNode eye)
    {
        // set the position and rotation of the camera
        var pos = TransformPositionBetweenPortals(this, targetPortal, GetEyeWorldPosition(eye));
        var rot = TransformRotationBetweenPortals(this, targetPortal, GetEyeRotation(eye));
        portalCamera.transform.SetPositionAndRotation(pos, rot);

        // adjust near plane
        var clipPlane = portalCamera.worldToCameraMatrix.inverse.transpose * targetPortal._vectorPlane;
        portalCamera.projectionMatrix = CalculateObliqueMatrix(
            _mainCamera.GetStereoProjectionMatrix(eye == XRNode.LeftEye ? Camera.StereoscopicEye.Left : Camera.StereoscopicEye.Right),
            clipPlane);
    }

	private void OnDestroy()
	{
		// Portals without allowRender created no textures and never subscribed, so there is
		// nothing to release.
		if (!_canRender) return;
		Application.onBeforeRender -= OnBeforeRender;

		_viewThroughRenderTextureL.Release();
        _viewThroughRenderTextureR.Release();

        Destroy(_viewThroughMaterial);
        Destroy(_viewThroughRenderTextureL);
        Destroy(_viewThroughRenderTextureR);
	}
	
	private static Vector3 TransformPositionBetweenPortals(Portal sender, Portal target, Vector3 position)
	{
		// Maps through local space. Example: a point one unit in front of this portal's
		// normalVisible (local z = 1) lands at local z = 1 of the target's normalInvisible.
		return target.normalInvisible.TransformPoint(sender.normalVisible.InverseTransformPoint(position));
	}
	
	private static Quaternion TransformRotationBetweenPortals(Portal sender, Portal target, Quaternion rotation)
	{
		// Removes this portal's visible-side rotation and applies the target's invisible-side
		// rotation, in that order.
		return target.normalInvisible.rotation * Quaternion.Inverse(sender.normalVisible.rotation) * rotation;
	}

    private Vector3 GetEyeWorldPosition(XRNode eye)
    {
        if (!XRSettings.enabled)
        {
            return _mainCamera.transform.position;
        }

        var eyeDevice = InputDevices.GetDeviceAtXRNode(eye);
        if (!eyeDevice.isValid)
        {
            // An invalid eye device yields the world origin.
            return Vector3.zero;
        }

        var worldSeparation = _mainCamera.stereoSeparation;
        // Offsets by half the stereo separation along the camera's right axis, negative for the
        // left eye. Example: a separation of 0.064 puts the left eye 0.032 units to the left.
        return _mainCamera.transform.position + _mainCamera.transform.right * (eye == XRNode.LeftEye ? -worldSeparation : worldSeparation) / 2f;
    }

    private Quaternion GetEyeRotation(XRNode eye)
    {
        // Both eyes share the head camera's rotation.
        return _mainCamera.transform.rotation;
    }

    /// <summary>
    /// Replaces the third row of the projection so its near plane matches clipPlane. The inverse
    /// projection of (sign x, sign y, 1, 1) gives the frustum corner opposite the plane. The plane
    /// is scaled so its dot product with that corner is 2, and the row becomes that scaled plane
    /// minus the fourth row. The single-index accessor is column-major, so indices 2, 6, 10 and 14
    /// form that row.
    /// </summary>
    private static Matrix4x4 CalculateObliqueMatrix(Matrix4x4 projection, Vector4 clipPlane)
    {

        var matrix = projection;

        var q = projection.inverse * new Vector4(
            System.Math.Sign(clipPlane.x),
            System.Math.Sign(clipPlane.y),
            1.0f,
            1.0f
        );
        var c = clipPlane * (2.0f / (Vector4.Dot(clipPlane, q))); 

        matrix[2] = c.x - projection[3];
        matrix[6] = c.y - projection[7];
        matrix[10] = c.z - projection[11];
        matrix[14] = c.w - projection[15];

        return matrix;
    }


    private void OnTriggerEnter(Collider other)
	{
        if (!_canRender) return;
		if (!_shouldTeleport) return;
		if (!other.CompareTag("Player")) return;

		Debug.Log($"{transform.name} player entered and should teleport");
		
		// The player now stands inside the target's trigger; disarming it stops an immediate
		// return trip.
		targetPortal._shouldTeleport = false;

        other.transform.position = TransformPositionBetweenPortals(this, targetPortal, other.transform.position);
		other.transform.rotation = TransformRotationBetweenPortals(this, targetPortal, other.transform.rotation);
	}
    
	private void OnTriggerExit(Collider other)
	{
        if (!_canRender) return;
        // Skips when already armed or when re-arming is pending, so repeated exits do not queue
        // several invokes.
        if (_shouldTeleport || IsInvoking(nameof(AllowTeleport))) return;
		if (!other.CompareTag("Player")) return;

		Debug.Log($"{transform.name} player exited");
		
		Invoke(nameof(AllowTeleport), 1f);
	}
	
	private void AllowTeleport() => _shouldTeleport = true;
}
