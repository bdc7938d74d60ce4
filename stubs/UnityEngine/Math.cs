// Stand-in for the engine's math types: vectors, quaternions, 4x4 matrices (column vectors, the
// engine's indexing), planes, bounds, Mathf, Random and Color. System.Numerics does the rotations
// and the matrix inverse.
using System;
using System.Globalization;
using N = System.Numerics;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) => (this.x, this.y) = (x, y);

    public float magnitude => MathF.Sqrt(x * x + y * y);

    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);

    public override string ToString() => string.Create(CultureInfo.InvariantCulture, $"({x:F2}, {y:F2})");
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 zero => new(0, 0, 0);
    public static Vector3 one => new(1, 1, 1);
    public static Vector3 up => new(0, 1, 0);
    public static Vector3 right => new(1, 0, 0);
    public static Vector3 forward => new(0, 0, 1);

    /// <summary>
    /// Any index other than 0 or 1 gives z here. Unity throws an IndexOutOfRangeException for an
    /// index outside 0 to 2, but index 5, for example, reads z.
    /// </summary>
    public float this[int index] => index == 0 ? x : index == 1 ? y : z;

    public float sqrMagnitude => x * x + y * y + z * z;
    public float magnitude => MathF.Sqrt(sqrMagnitude);
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
    public static Vector3 Min(Vector3 a, Vector3 b) => new(MathF.Min(a.x, b.x), MathF.Min(a.y, b.y), MathF.Min(a.z, b.z));
    public static Vector3 Max(Vector3 a, Vector3 b) => new(MathF.Max(a.x, b.x), MathF.Max(a.y, b.y), MathF.Max(a.z, b.z));
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
        var toTarget = target - current;
        var distance = toTarget.magnitude;
        return distance <= maxDistanceDelta ? target : current + toTarget / distance * maxDistanceDelta;
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

    public override string ToString() => string.Create(CultureInfo.InvariantCulture, $"({x:F2}, {y:F2}, {z:F2})");
}

public struct Vector4
{
    public float x, y, z, w;

    public Vector4(float x, float y, float z, float w) => (this.x, this.y, this.z, this.w) = (x, y, z, w);

    public static float Dot(Vector4 a, Vector4 b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

    public static Vector4 operator +(Vector4 a, Vector4 b) => new(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);
    public static Vector4 operator *(Vector4 a, float d) => new(a.x * d, a.y * d, a.z * d, a.w * d);
}

public struct Quaternion
{
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) => (this.x, this.y, this.z, this.w) = (x, y, z, w);

    private Quaternion(N.Quaternion q) : this(q.X, q.Y, q.Z, q.W) { }

    internal N.Quaternion Numeric => new(x, y, z, w);

    public static Quaternion identity => new(0, 0, 0, 1);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new(a.Numeric * b.Numeric);

    public static Vector3 operator *(Quaternion rotation, Vector3 point)
    {
        var rotated = N.Vector3.Transform(new N.Vector3(point.x, point.y, point.z), rotation.Numeric);
        return new Vector3(rotated.X, rotated.Y, rotated.Z);
    }

    public static Quaternion Inverse(Quaternion rotation) => new(N.Quaternion.Inverse(rotation.Numeric));

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        var unit = axis.normalized;
        return new(N.Quaternion.CreateFromAxisAngle(new N.Vector3(unit.x, unit.y, unit.z), angle * Mathf.Deg2Rad));
    }

    // Z first, then X, then Y, about the world axes.
    public static Quaternion Euler(float x, float y, float z) =>
        AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);

    public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

    public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
    {
        // A zero forward vector gives identity with nothing logged. Unity also returns identity,
        // but it logs that the look rotation viewing vector is zero.
        if (forward.sqrMagnitude == 0) return identity;
        var z = forward.normalized;
        var x = Vector3.Cross(upwards, z).normalized;
        var y = Vector3.Cross(z, x);
        return new(N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(x.x, x.y, x.z, 0, y.x, y.y, y.z, 0, z.x, z.y, z.z, 0, 0, 0, 0, 1)));
    }
}

public struct Matrix4x4
{
    // Element [row, column]; a point is a column vector, as the engine multiplies.
    private N.Matrix4x4 _m;

    public float this[int index]
    {
        get => _m[index % 4, index / 4];
        set => _m[index % 4, index / 4] = value;
    }

    public Matrix4x4 inverse
    {
        get
        {
            N.Matrix4x4.Invert(_m, out var result);
            return new Matrix4x4 { _m = result };
        }
    }

    public Matrix4x4 transpose => new() { _m = N.Matrix4x4.Transpose(_m) };

    public Vector4 GetRow(int row) => new(this[row], this[row + 4], this[row + 8], this[row + 12]);

    public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) => new() { _m = a._m * b._m };

    public static Vector4 operator *(Matrix4x4 m, Vector4 v) =>
        new(Vector4.Dot(m.GetRow(0), v), Vector4.Dot(m.GetRow(1), v), Vector4.Dot(m.GetRow(2), v), Vector4.Dot(m.GetRow(3), v));

    public static Matrix4x4 TRS(Vector3 position, Quaternion rotation, Vector3 scale) => new()
    {
        _m = N.Matrix4x4.Transpose(N.Matrix4x4.CreateScale(scale.x, scale.y, scale.z) *
            N.Matrix4x4.CreateFromQuaternion(rotation.Numeric) * N.Matrix4x4.CreateTranslation(position.x, position.y, position.z))
    };

    public static Matrix4x4 Scale(Vector3 scale) => TRS(Vector3.zero, Quaternion.identity, scale);

    public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
    {
        var focal = 1 / MathF.Tan(fov * Mathf.Deg2Rad / 2);
        return new Matrix4x4
        {
            [0] = focal / aspect,
            [5] = focal,
            [10] = (zFar + zNear) / (zNear - zFar),
            [11] = -1,
            [14] = 2 * zFar * zNear / (zNear - zFar)
        };
    }
}

public struct Plane
{
    public Vector3 normal;
    public float distance;

    public Plane(Vector3 inNormal, Vector3 inPoint)
    {
        normal = inNormal.normalized;
        distance = -Vector3.Dot(normal, inPoint);
    }
}

public struct Bounds
{
    public Vector3 center, extents;

    public Bounds(Vector3 center, Vector3 size) => (this.center, extents) = (center, size * 0.5f);

    public Vector3 min => center - extents;
    public Vector3 max => center + extents;

    public bool Intersects(Bounds other) =>
        min.x <= other.max.x && max.x >= other.min.x && min.y <= other.max.y && max.y >= other.min.y &&
        min.z <= other.max.z && max.z >= other.min.z;

    // The world box around a box given in the transform's local space.
    internal static Bounds Around(Transform transform, Vector3 center, Vector3 size)
    {
        var low = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        var high = -low;
        for (var corner = 0; corner < 8; corner++)
        {
            var point = transform.TransformPoint(center + Vector3.Scale(size, new Vector3((corner & 1) - 0.5f, (corner >> 1 & 1) - 0.5f, (corner >> 2 & 1) - 0.5f)));
            low = Vector3.Min(low, point);
            high = Vector3.Max(high, point);
        }
        return new Bounds((low + high) * 0.5f, high - low);
    }
}

public static class Mathf
{
    public const float PI = MathF.PI;
    public const float Deg2Rad = PI / 180;
    public const float Rad2Deg = 180 / PI;

    public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
    public static float Clamp01(float value) => value < 0 ? 0 : value > 1 ? 1 : value;
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static int RoundToInt(float f) => (int)MathF.Round(f);
    public static int FloorToInt(float f) => (int)MathF.Floor(f);
    public static float Atan2(float y, float x) => MathF.Atan2(y, x);
}

public static class Random
{
    private static readonly System.Random Source = new();

    /// <summary>
    /// NextDouble stays below 1, so maxInclusive comes out only when the float cast rounds up.
    /// Unity's float Range can return either bound.
    /// </summary>
    public static float Range(float minInclusive, float maxInclusive) =>
        minInclusive + (float)Source.NextDouble() * (maxInclusive - minInclusive);

    public static int Range(int minInclusive, int maxExclusive) => Source.Next(minInclusive, maxExclusive);
}

public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a = 1) => (this.r, this.g, this.b, this.a) = (r, g, b, a);

    public static Color red => new(1, 0, 0);
    public static Color green => new(0, 1, 0);
    public static Color white => new(1, 1, 1);

    /// <summary>
    /// t is used as given, not clamped to 0..1 as in Unity's Color.Lerp, so t = 2 from black to
    /// white gives channels of 2 rather than 1.
    /// </summary>
    public static Color Lerp(Color a, Color b, float t) =>
        new(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
}
