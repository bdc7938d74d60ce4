// Stand-in for the engine's rendering objects: textures with real pixels (PNG through
// StbImageWriteSharp and StbImageSharp), materials, renderers, meshes, cameras with their matrices,
// frustum tests, particle systems and occlusion portals. Nothing is drawn: the renderer itself is
// not rebuilt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine;

public class Texture : Object
{
    public int width { get; protected set; }
    public int height { get; protected set; }
}

public class RenderTexture : Texture
{
    public RenderTexture(int width, int height, int depth) => (this.width, this.height) = (width, height);

    public bool Create() => true;

    public void Release() { }
}

public class Texture2D : Texture
{
    private Color[] _pixels;

    public Texture2D(int width, int height) => Resize(width, height);

    private void Resize(int newWidth, int newHeight) => (width, height, _pixels) = (newWidth, newHeight, new Color[newWidth * newHeight]);

    // Row 0 is the bottom; coordinates outside the texture repeat it.
    private int Index(int x, int y) => ((y % height + height) % height) * width + (x % width + width) % width;

    public Color GetPixel(int x, int y) => _pixels[Index(x, y)];

    public void SetPixel(int x, int y, Color color) => _pixels[Index(x, y)] = color;

    public void SetPixels(Color[] colors) => colors.CopyTo(_pixels, 0);

    public Color GetPixelBilinear(float u, float v)
    {
        float x = u * width - 0.5f, y = v * height - 0.5f;
        int left = Mathf.FloorToInt(x), bottom = Mathf.FloorToInt(y);
        float across = x - left, up = y - bottom;
        return Color.Lerp(
            Color.Lerp(GetPixel(left, bottom), GetPixel(left + 1, bottom), across),
            Color.Lerp(GetPixel(left, bottom + 1), GetPixel(left + 1, bottom + 1), across), up);
    }

    // Uploads to the graphics card, which is not rebuilt.
    public void Apply() { }

    public byte[] EncodeToPNG()
    {
        var data = new byte[width * height * 4];
        for (var i = 0; i < width * height; i++)
        {
            var color = GetPixel(i % width, height - 1 - i / width);
            data[i * 4] = ToByte(color.r);
            data[i * 4 + 1] = ToByte(color.g);
            data[i * 4 + 2] = ToByte(color.b);
            data[i * 4 + 3] = ToByte(color.a);
        }
        using var stream = new MemoryStream();
        new StbImageWriteSharp.ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
        return stream.ToArray();
    }

    public bool LoadImage(byte[] data)
    {
        StbImageSharp.ImageResult image;
        try
        {
            image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
        }
        catch (Exception)
        {
            return false;
        }
        Resize(image.Width, image.Height);
        for (var i = 0; i < width * height; i++)
            SetPixel(i % width, height - 1 - i / width,
                new Color(image.Data[i * 4] / 255f, image.Data[i * 4 + 1] / 255f, image.Data[i * 4 + 2] / 255f, image.Data[i * 4 + 3] / 255f));
        return true;
    }

    private static byte ToByte(float channel) => (byte)MathF.Round(Mathf.Clamp01(channel) * 255);
}

public class Shader : Object
{
    /// <summary>
    /// This always returns a new shader with the given name, where Unity returns null for a shader
    /// it cannot find.
    /// </summary>
    public static Shader Find(string name) => new() { name = name };
}

public class Material : Object
{
    private readonly Dictionary<string, Texture> _textures = new();

    public Shader shader;

    public Material(Shader shader) => this.shader = shader;

    public Material(Material source) => (shader, _textures) = (source.shader, new(source._textures));

    public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

    public Texture GetTexture(string name) => _textures.GetValueOrDefault(name);

    public void SetTexture(string name, Texture value) => _textures[name] = value;
}

public class Renderer : Component
{
    private bool _ownMaterial;

    public bool enabled = true;
    public Material sharedMaterial;

    // The first read gives this renderer its own copy of the shared material.
    public Material material
    {
        get
        {
            if (!_ownMaterial && sharedMaterial != null) sharedMaterial = new Material(sharedMaterial);
            _ownMaterial = true;
            return sharedMaterial;
        }
        set => (sharedMaterial, _ownMaterial) = (value, true);
    }

    /// <summary>
    /// Unity reports whether any camera renders the object after culling. Here it only checks that
    /// the renderer is on and its object active, so an object behind the camera still counts.
    /// </summary>
    public bool isVisible => enabled && gameObject.activeInHierarchy;

    /// <summary>
    /// This is always a unit cube around the transform, unlike Unity, which uses the bounds of the
    /// mesh or line drawn.
    /// </summary>
    public Bounds bounds => Bounds.Around(transform, Vector3.zero, Vector3.one);
}

public class MeshRenderer : Renderer { }

public class LineRenderer : Renderer
{
    private Vector3[] _positions = Array.Empty<Vector3>();

    public Vector3 GetPosition(int index) => _positions[index];

    public void SetPositions(Vector3[] positions) => _positions = positions;
}

public class Mesh : Object
{
    private Vector2[] _uv = Array.Empty<Vector2>();

    /// <summary>
    /// This is a plain field: reading it gives the stored array, so writing its elements changes
    /// the mesh, and a Copy shares the array with the original. Unity's getter returns a fresh
    /// array each time.
    /// </summary>
    public Vector3[] vertices = Array.Empty<Vector3>();

    public Vector2[] uv
    {
        get => _uv;
        set
        {
            if (value.Length == vertices.Length) _uv = value;
            else Debug.LogError($"Mesh.uv needs one entry per vertex: {value.Length} given for {vertices.Length}");
        }
    }

    internal Mesh Copy() => (Mesh)MemberwiseClone();
}

public class MeshFilter : Component
{
    private bool _ownMesh;

    public Mesh sharedMesh;

    // The first read gives this filter its own copy of the shared mesh.
    public Mesh mesh
    {
        get
        {
            if (!_ownMesh) sharedMesh = sharedMesh?.Copy();
            _ownMesh = true;
            return sharedMesh;
        }
    }
}

public class Camera : Behaviour
{
    public enum StereoscopicEye { Left, Right }

    private Matrix4x4? _projectionMatrix;

    public float fieldOfView = 60, aspect = 1, nearClipPlane = 0.3f, farClipPlane = 1000, stereoSeparation = 0.022f;
    public RenderTexture targetTexture;

    public static Camera main => Engine.Live<Camera>().FirstOrDefault(camera => camera.enabled && camera.CompareTag("MainCamera"));

    // Camera space looks down its own -z.
    public Matrix4x4 worldToCameraMatrix =>
        Matrix4x4.Scale(new Vector3(1, 1, -1)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;

    public Matrix4x4 projectionMatrix
    {
        get => _projectionMatrix ?? Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
        set => _projectionMatrix = value;
    }

    // With no headset, both eyes see through the camera's own projection.
    public Matrix4x4 GetStereoProjectionMatrix(StereoscopicEye eye) => projectionMatrix;
}

public static class GeometryUtility
{
    // Left, right, bottom, top, near and far, each facing into the frustum.
    public static Plane[] CalculateFrustumPlanes(Camera camera)
    {
        var matrix = camera.projectionMatrix * camera.worldToCameraMatrix;
        var planes = new Plane[6];
        for (var i = 0; i < 6; i++)
        {
            var plane = matrix.GetRow(3) + matrix.GetRow(i / 2) * (i % 2 == 0 ? 1 : -1);
            var normal = new Vector3(plane.x, plane.y, plane.z);
            planes[i] = new Plane { normal = normal / normal.magnitude, distance = plane.w / normal.magnitude };
        }
        return planes;
    }

    public static bool TestPlanesAABB(Plane[] planes, Bounds bounds) => planes.All(plane =>
        Vector3.Dot(plane.normal, bounds.center) + plane.distance +
        Math.Abs(plane.normal.x) * bounds.extents.x + Math.Abs(plane.normal.y) * bounds.extents.y + Math.Abs(plane.normal.z) * bounds.extents.z >= 0);
}

public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

public class ParticleSystem : Component
{
    public bool isPlaying { get; private set; }

    /// <summary>
    /// withChildren and stopBehavior are ignored and no particles exist, while Unity also plays or
    /// stops child systems when withChildren is true.
    /// </summary>
    public void Play(bool withChildren) => isPlaying = true;

    public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => isPlaying = false;
}

public class OcclusionPortal : Component
{
    public bool open;
}
