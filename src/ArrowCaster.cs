/*
 * Runs an arrow's flight on the server. The public LaunchArrow points the arrow along the notch
 * direction and builds a force from that direction, the pull amount and speed; the private
 * overload detaches the arrow, turns on gravity, pushes the rigidbody and starts a coroutine. Each
 * frame the coroutine linecasts from the last tip position to the current one and turns the arrow
 * along its velocity. On a hit it freezes the body and passes the Arrow component to any
 * IArrowHittable on the hit transform. Update returns the arrow to the pool after 30 seconds of
 * flight.
 */
using System.Collections;
using _PROJECT.Multiplayer.NewBow;
using FishNet.Object;
using _PROJECT.Multiplayer.NewXRPlayerTest;
using UnityEngine;

public class ArrowCaster : NetworkBehaviour
{
    [SerializeField] private LayerMask layerMask = ~0;
    [SerializeField] private float speed = 2000.0f;
    [SerializeField] private Transform tip;

    private Vector3 lastPosition = Vector3.zero;
    private float _launchTime;
    private bool _launched;
    private readonly float _maxLifeTime = 30.0f;
    private Rigidbody _rigidbody;
    private Arrow _arrow; // cannot rely on tip position for attachment position
    private RaycastHit _hit;

    public override void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
        _arrow = GetComponent<Arrow>();
        _launched = false;
    }

    private void Update()
    {
        if (!IsServer) return;
        if (!_launched) return;
        // Clearing _launched first means Update stops checking once the arrow is despawned to the
        // pool.
        if (Time.time - _launchTime > _maxLifeTime)
        {
            _launched = false;
            Despawn(DespawnType.Pool);
        }
    }

    private bool CheckForCollision(out RaycastHit hit)
    {
        // Vector3.zero marks "not yet seeded", so the first check after launch casts a zero-length
        // segment at the tip.
        if (lastPosition == Vector3.zero) lastPosition = tip.position;
        var raycast = Physics.Linecast(lastPosition, tip.position, out hit, layerMask.value);
        // On a hit the segment start is kept; otherwise it advances to the tip, so the next frame
        // only tests the newly travelled distance and no gap is left between frames.
        lastPosition = raycast ? lastPosition : tip.position;
        return raycast;
    }

    public void LaunchArrow(TwoHandedBowNotch notch)
    {
        if (!IsServer) return;
        Debug.Log("Launching arrow");
        transform.rotation = Quaternion.LookRotation(notch.GetLaunchDirection());
        Debug.Log($"Launching arrow with direction {notch.GetLaunchDirection()}");
        Debug.Log($"Launching arrow with pull amount {notch.GetLastKnownPullAmount()}");
        // Example: a pull of 0.5 with speed 2000 gives a force of magnitude 1000 along the
        // normalized launch direction.
        LaunchArrow(notch.GetLaunchDirection().normalized * (notch.GetLastKnownPullAmount() * speed));
    }

    private void LaunchArrow(Vector3 force)
    {
        _launchTime = Time.time;
        _launched = true;
        // Reset so a pooled arrow re-seeds from its current tip instead of linecasting from where
        // its previous flight ended.
        lastPosition = Vector3.zero;
        RemoveOwnership();
        transform.parent = null;
        EnablePhysics();
        ApplyForce(force);
        StartCoroutine(LaunchRoutine());
    }

    private void ApplyForce(Vector3 force)
    {
        _rigidbody.AddForce(force);
    }

    private IEnumerator LaunchRoutine()
    {
        while (!CheckForCollision(out _hit))
        {
            SetDirection();
            yield return null;
        }

        Debug.Log(_hit.transform.name);
        DisablePhysics();
        CheckForHittable(_hit);
    }

    private void SetDirection()
    {
        // Aligns only while moving faster than 0.5.
        if (_rigidbody.velocity.magnitude > 0.5f)
        {
            transform.forward = _rigidbody.velocity;
        }
    }

    private void DisablePhysics()
    {
        _rigidbody.isKinematic = true;
        _rigidbody.useGravity = false;
    }

    private void EnablePhysics()
    {
        _rigidbody.isKinematic = false;
        _rigidbody.useGravity = true;
    }

    private void CheckForHittable(RaycastHit hit)
    {
        if (hit.transform.TryGetComponent(out IArrowHittable hittable))
        {
            hittable.Hit(_arrow);
        }
    }
}
