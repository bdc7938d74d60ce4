// Stand-in for the game engine's object model (UnityEngine): objects, game objects, components,
// behaviours with coroutines and Invoke, scriptable objects, Time, Debug, Application and the
// attributes the scripts carry. The engine is the host and is not rebuilt; Engine.cs runs its frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object
{
    private static int _lastId;
    private readonly int _id = ++_lastId;

    public virtual string name { get; set; }

    public int GetInstanceID() => _id;

    public override string ToString() => $"{name} ({GetType().FullName})";

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
        Engine.Instantiate(original, null, position, rotation);

    public static T Instantiate<T>(T original, Transform parent) where T : Object =>
        Engine.Instantiate(original, parent, null, null);

    public static void Destroy(Object obj, float t = 0) => Engine.Destroy(obj, t);

    public static T FindObjectOfType<T>() => Engine.Live<T>().FirstOrDefault();
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new();
    internal bool isAsset, destroyed;

    public string tag = "Untagged";
    public int layer;

    public GameObject(string name = "GameObject")
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        components.Add(transform);
        Engine.objects.Add(this);
    }

    public Transform transform { get; }
    public bool activeSelf { get; internal set; } = true;

    public bool activeInHierarchy => activeSelf && !destroyed &&
        (transform.parent == null ? !isAsset : transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        var wasActive = activeInHierarchy;
        activeSelf = value;
        if (wasActive == activeInHierarchy) return;
        if (value) Engine.Wake(this);
        else Engine.Sleep(this);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    internal Component AddComponent(Type type)
    {
        var component = (Component)Activator.CreateInstance(type, true);
        component.gameObject = this;
        components.Add(component);
        Engine.Wake(component);
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T[] GetComponents<T>() => components.OfType<T>().ToArray();

    public T[] GetComponentsInChildren<T>() =>
        GetComponents<T>().Concat(transform.Cast<Transform>().SelectMany(child => child.gameObject.GetComponentsInChildren<T>())).ToArray();

    public static GameObject[] FindGameObjectsWithTag(string tag) =>
        Engine.objects.Where(o => o.activeInHierarchy && o.tag == tag).ToArray();
}

public class Component : Object
{
    internal bool awoken, enabledSent;

    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public override string name { get => gameObject.name; set => gameObject.name = value; }

    public bool CompareTag(string tag) => gameObject.tag == tag;

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;

    public T GetComponentInChildren<T>() => gameObject.GetComponentsInChildren<T>().FirstOrDefault();

    public T GetComponentInParent<T>()
    {
        for (var node = transform; node != null; node = node.parent)
            if (node.TryGetComponent(out T component)) return component;
        return default;
    }
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool started;
    private readonly List<Coroutine> _coroutines = new();
    private readonly List<(float time, string method)> _invokes = new();

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        var coroutine = new Coroutine(routine);
        _coroutines.Add(coroutine);
        coroutine.Step();
        return coroutine;
    }

    public void StopAllCoroutines() => _coroutines.Clear();

    public void Invoke(string methodName, float time) => _invokes.Add((Time.time + time, methodName));

    public bool IsInvoking(string methodName) => _invokes.Exists(invoke => invoke.method == methodName);

    // Runs what is due this frame: the coroutines, then the invoked methods.
    internal void RunScheduled()
    {
        foreach (var coroutine in _coroutines.ToList())
            if (_coroutines.Contains(coroutine) && coroutine.IsDue) coroutine.Step();
        _coroutines.RemoveAll(coroutine => coroutine.IsDone);
        foreach (var invoke in _invokes.Where(invoke => invoke.time <= Time.time).ToList())
        {
            _invokes.Remove(invoke);
            Engine.Send(this, invoke.method);
        }
    }

    // Called once Start has run, for what must follow it.
    internal virtual void Started() { }
}

public sealed class Coroutine
{
    private readonly IEnumerator _routine;
    private int _frame;
    private float _time;

    internal Coroutine(IEnumerator routine) => _routine = routine;

    internal bool IsDone { get; private set; }
    internal bool IsDue => !IsDone && Time.frameCount > _frame && Time.time >= _time;

    internal void Step()
    {
        IsDone = !_routine.MoveNext();
        _frame = Time.frameCount;
        _time = _routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
    }
}

public sealed class WaitForSeconds
{
    internal readonly float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject
    {
        var instance = Activator.CreateInstance<T>();
        Engine.Send(instance, "OnEnable");
        return instance;
    }
}

public static class Time
{
    public static int frameCount { get; internal set; }
    public static float time => frameCount * Engine.Step;
    public static float deltaTime => Engine.Step;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);

    public static void LogWarning(object message) => Console.WriteLine($"Warning: {message}");

    public static void LogError(object message) => Console.WriteLine($"Error: {message}");

    // Drawn by the editor's gizmos, which are not rebuilt.
    public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
}

public static class Application
{
    public static event Action onBeforeRender;

    public static bool isEditor => false;
    public static bool isPlaying => true;

    internal static void BeforeRender() => onBeforeRender?.Invoke();

    internal static void Reset() => onBeforeRender = null;
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }

public sealed class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header) { }
}

public sealed class RangeAttribute : Attribute
{
    public RangeAttribute(float min, float max) { }
}

public sealed class ExecuteInEditMode : Attribute { }

public sealed class RequireComponent : Attribute
{
    public RequireComponent(Type requiredComponent) { }
}

public sealed class CreateAssetMenuAttribute : Attribute
{
    public string fileName, menuName;
    public int order;
}
