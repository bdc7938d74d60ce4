// Stand-in for the engine's physics: box colliders, rigidbodies under gravity, raycasts and
// linecasts against boxes, trigger enter and exit, and the layer names of the project's settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine;

public class Collider : Component
{
    public bool enabled = true;
    public bool isTrigger;
}

public class BoxCollider : Collider
{
    public Vector3 center;
    public Vector3 size = Vector3.one;

    public Bounds bounds => Bounds.Around(transform, center, size);

    // Where a ray that starts outside the box first meets it, within maxDistance.
    internal bool Cast(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
    {
        hit = default;
        var start = transform.InverseTransformPoint(origin) - center;
        var step = transform.InverseTransformPoint(origin + direction) - transform.InverseTransformPoint(origin);
        float near = float.NegativeInfinity, far = float.PositiveInfinity;
        var face = 0;
        for (var axis = 0; axis < 3; axis++)
        {
            var half = size[axis] / 2;
            if (step[axis] == 0)
            {
                if (Math.Abs(start[axis]) > half) return false;
                continue;
            }
            var enter = (-half - start[axis]) / step[axis];
            var leave = (half - start[axis]) / step[axis];
            if (Math.Min(enter, leave) > near) (near, face) = (Math.Min(enter, leave), axis);
            far = Math.Min(far, Math.Max(enter, leave));
        }
        if (near > far || near < 0 || near > maxDistance) return false;
        var local = start + step * near;
        int u = face == 0 ? 2 : 0, v = face == 1 ? 2 : 1;
        // Unity fills textureCoord only for mesh colliders and gives Vector2.zero for a box. This
        // stub maps the point on the struck face to 0..1 across that face, so a hit at a face's
        // centre gives (0.5, 0.5).
        hit = new RaycastHit
        {
            point = origin + direction * near,
            distance = near,
            collider = this,
            textureCoord = new Vector2(local[u] / size[u] + 0.5f, local[v] / size[v] + 0.5f)
        };
        return true;
    }
}

public class Rigidbody : Component
{
    public Vector3 velocity;
    public float mass = 1;
    public bool isKinematic;
    public bool useGravity = true;

    public void AddForce(Vector3 force) => velocity += force / mass * Engine.Step;
}

public struct RaycastHit
{
    public Vector3 point;
    public float distance;
    public Collider collider;
    public Vector2 textureCoord;

    public Transform transform => collider.transform;
}

public static class Physics
{
    public static Vector3 gravity = new(0, -9.81f, 0);

    private static HashSet<(BoxCollider, BoxCollider)> _touching = new();

    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
    {
        hitInfo = default;
        var found = false;
        foreach (var box in Engine.Live<BoxCollider>())
            if (box.enabled && (layerMask & 1 << box.gameObject.layer) != 0 && box.Cast(origin, direction.normalized, maxDistance, out var hit))
            {
                (hitInfo, maxDistance, found) = (hit, hit.distance, true);
            }
        return found;
    }

    public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) =>
        Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);

    // One step: bodies move, then the boxes that begin or stop overlapping a trigger are told.
    internal static void Simulate()
    {
        // Bodies only fall and drift here, unlike Unity, where other colliders stop them.
        foreach (var body in Engine.Live<Rigidbody>().Where(body => !body.isKinematic))
        {
            if (body.useGravity) body.velocity += gravity * Engine.Step;
            body.transform.position += body.velocity * Engine.Step;
        }
        var boxes = Engine.Live<BoxCollider>().Where(box => box.enabled).OrderBy(box => box.GetInstanceID()).ToList();
        var bounds = boxes.Select(box => box.bounds).ToList();
        var touching = new HashSet<(BoxCollider, BoxCollider)>();
        // Unity sends trigger messages only when one of the pair has a Rigidbody. Here any enabled
        // pair with a trigger counts.
        for (var i = 0; i < boxes.Count; i++)
            for (var j = i + 1; j < boxes.Count; j++)
                if ((boxes[i].isTrigger || boxes[j].isTrigger) && bounds[i].Intersects(bounds[j]))
                    touching.Add((boxes[i], boxes[j]));
        foreach (var (a, b) in touching.Except(_touching))
        {
            Tell(a, "OnTriggerEnter", b);
            Tell(b, "OnTriggerEnter", a);
        }
        foreach (var (a, b) in _touching.Except(touching))
        {
            Tell(a, "OnTriggerExit", b);
            Tell(b, "OnTriggerExit", a);
        }
        _touching = touching;
    }

    private static void Tell(Collider collider, string message, Collider other)
    {
        if (!collider.gameObject.activeInHierarchy) return;
        foreach (var behaviour in collider.gameObject.GetComponents<MonoBehaviour>())
            if (behaviour.enabled) Engine.Send(behaviour, message, other);
    }

    internal static void Reset() => _touching = new();
}

public struct LayerMask
{
    private static string[] _names;

    public int value;

    public static implicit operator LayerMask(int value) => new() { value = value };
    public static implicit operator int(LayerMask mask) => mask.value;

    public static int NameToLayer(string layerName) => Array.IndexOf(_names ??= ReadLayerNames(), layerName);

    // The list under "layers:" in ProjectSettings/TagManager.asset, found above the program.
    private static string[] ReadLayerNames()
    {
        // With no TagManager.asset found, every name gives -1, even "Default", which Unity always
        // puts at layer 0.
        for (var folder = new DirectoryInfo(AppContext.BaseDirectory); folder != null; folder = folder.Parent)
        {
            var file = Path.Combine(folder.FullName, "ProjectSettings", "TagManager.asset");
            if (File.Exists(file))
                return File.ReadLines(file).SkipWhile(line => line.Trim() != "layers:").Skip(1)
                    .Select(line => line.Trim()).Where(line => line.StartsWith('-')).Select(line => line[1..].Trim()).ToArray();
        }
        return Array.Empty<string>();
    }
}
