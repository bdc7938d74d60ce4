/*
 * Networked floating score label. On the server it rises at upSpeed units per second and despawns
 * to the pool destroyTime seconds after OnStartServer. SetPoints runs on every observer and shows
 * the amount with a leading plus sign.
 */
using FishNet.Connection;
using FishNet.Managing.Logging;
using FishNet.Object;
using FishNet.Object.Synchronizing;
using TMPro;
using UnityEngine;

public class PointsText : NetworkBehaviour
{
    [SyncVar] public float _destroyOnTime;
    [SyncVar] public float destroyTime = 2f;
    public TMP_Text text;
    [SyncVar] public float upSpeed = 2f;

    public override void OnStartServer()
    {
        if (!IsServer) return;
        // Example: started at time 10 with destroyTime 2, it despawns on the first Update at or
        // after time 12.
        _destroyOnTime = Time.time + destroyTime;
    }

    public void Update()
    {
        if (!IsServer) return;
        if (_destroyOnTime <= Time.time)
            Despawn(gameObject, DespawnType.Pool);
        var step = upSpeed * Time.deltaTime;
        var position = transform.position;
        // The target is always one unit above the current position, so the label climbs steadily
        // rather than stopping.
        transform.position = Vector3.MoveTowards(position, new Vector3(
            position.x, position.y + 1, position.z), step);
    }

    [ObserversRpc]
    public void SetPoints(float points)
    {
        text.text = $"+{points}";
    }
}
