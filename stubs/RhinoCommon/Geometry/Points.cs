// Stand-in for the Rhino SDK (RhinoCommon), written for this project: Rhino can't be had here.
using System;

namespace Rhino
{
  public static class RhinoMath
  {
    /// <summary>
    /// This stub's ZeroTolerance is 1.0e-12, while RhinoCommon's RhinoMath.ZeroTolerance is about
    /// 2.33e-10 (2 to the power -32), so tolerance tests that use it are stricter here than in
    /// Rhino.
    /// </summary>
    public const double ZeroTolerance = 1.0e-12;
    public const double SqrtEpsilon = 1.490116119384766e-8;
    public const double UnsetValue = -1.23432101234321e+308;

    public static double ToRadians(double degrees) { return degrees * Math.PI / 180.0; }
    public static double ToDegrees(double radians) { return radians * 180.0 / Math.PI; }
    public static double Clamp(double value, double bound1, double bound2) { return Math.Clamp(value, Math.Min(bound1, bound2), Math.Max(bound1, bound2)); }
    public static int Clamp(int value, int bound1, int bound2) { return Math.Clamp(value, Math.Min(bound1, bound2), Math.Max(bound1, bound2)); }
    public static bool IsValidDouble(double x) { return x != UnsetValue && double.IsFinite(x); }
  }
}

namespace Rhino.Geometry
{
  public struct Point3d : IEquatable<Point3d>
  {
    public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
    public Point3d(Vector3d vector) : this(vector.X, vector.Y, vector.Z) { }

    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }

    public static Point3d Origin => new Point3d(0, 0, 0);
    public static Point3d Unset => new Point3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);
    public bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z);

    public double DistanceTo(Point3d other) { return (this - other).Length; }
    public static Point3d Interpolate(Point3d a, Point3d b, double t) { return a + (b - a) * t; }

    public static Point3d operator +(Point3d a, Vector3d b) { return new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
    public static Point3d operator +(Point3d a, Point3d b) { return new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
    public static Point3d operator -(Point3d a, Vector3d b) { return new Point3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
    public static Vector3d operator -(Point3d a, Point3d b) { return new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
    public static Point3d operator -(Point3d a) { return new Point3d(-a.X, -a.Y, -a.Z); }
    public static Point3d operator *(Point3d a, double t) { return new Point3d(a.X * t, a.Y * t, a.Z * t); }
    public static Point3d operator *(double t, Point3d a) { return a * t; }
    public static Point3d operator /(Point3d a, double t) { return new Point3d(a.X / t, a.Y / t, a.Z / t); }
    public static bool operator ==(Point3d a, Point3d b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
    public static bool operator !=(Point3d a, Point3d b) { return !(a == b); }
    public static implicit operator Point3d(Point3f point) { return new Point3d(point.X, point.Y, point.Z); }
    public static explicit operator Point3d(Vector3d vector) { return new Point3d(vector); }

    public bool Equals(Point3d other) { return this == other; }
    public override bool Equals(object obj) { return obj is Point3d p && this == p; }
    public override int GetHashCode() { return HashCode.Combine(X, Y, Z); }
    public override string ToString() { return FormattableString.Invariant($"{X},{Y},{Z}"); }
  }

  /// <summary>A single-precision point, as mesh vertices are read.</summary>
  public struct Point3f
  {
    public Point3f(float x, float y, float z) { X = x; Y = y; Z = z; }

    public float X { get; set; }
    public float Y { get; set; }
    public float Z { get; set; }

    public static explicit operator Point3f(Point3d point) { return new Point3f((float)point.X, (float)point.Y, (float)point.Z); }
    public override string ToString() { return FormattableString.Invariant($"{X},{Y},{Z}"); }
  }

  /// <summary>A single-precision vector, as mesh normals are kept.</summary>
  public struct Vector3f
  {
    public Vector3f(float x, float y, float z) { X = x; Y = y; Z = z; }

    public float X { get; set; }
    public float Y { get; set; }
    public float Z { get; set; }

    public static implicit operator Vector3d(Vector3f v) { return new Vector3d(v.X, v.Y, v.Z); }
    public static explicit operator Vector3f(Vector3d v) { return new Vector3f((float)v.X, (float)v.Y, (float)v.Z); }
    public override string ToString() { return FormattableString.Invariant($"{X},{Y},{Z}"); }
  }

  public struct Vector3d : IEquatable<Vector3d>
  {
    public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
    public Vector3d(Point3d point) : this(point.X, point.Y, point.Z) { }

    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }

    /// <summary>
    /// In this stub the indexer is internal and read-only, and any index other than 0 or 1 gives Z.
    /// RhinoCommon's Vector3d indexer is public, can also set a value, and throws
    /// IndexOutOfRangeException outside 0 to 2.
    /// </summary>
    internal double this[int index] => index == 0 ? X : index == 1 ? Y : Z;

    public static Vector3d Zero => new Vector3d(0, 0, 0);
    public static Vector3d XAxis => new Vector3d(1, 0, 0);
    public static Vector3d YAxis => new Vector3d(0, 1, 0);
    public static Vector3d ZAxis => new Vector3d(0, 0, 1);
    public static Vector3d Unset => new Vector3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);

    /// <summary>
    /// This stub takes the square root of the plain sum of squares, so components near 1e155 or
    /// more give infinity. RhinoCommon scales by the largest component first and returns a finite
    /// length for such vectors.
    /// </summary>
    public double Length => Math.Sqrt(SquareLength);
    public double SquareLength => X * X + Y * Y + Z * Z;
    public bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z);

    /// <summary>Scales the vector to length 1; false (and unchanged) for a zero or invalid vector.</summary>
    public bool Unitize()
    {
      double length = Length;
      if (!IsValid || !(length > 0.0)) return false;
      this /= length;
      return true;
    }

    /// <summary>1 when parallel, -1 when anti-parallel (within the angle tolerance), 0 otherwise.</summary>
    public int IsParallelTo(Vector3d other, double angleTolerance = Math.PI / 180.0)
    {
      double lengths = Length * other.Length;
      if (!(lengths > 0.0)) return 0;
      double cos = this * other / lengths;
      double limit = Math.Cos(angleTolerance);
      return cos >= limit ? 1 : cos <= -limit ? -1 : 0;
    }

    public static Vector3d CrossProduct(Vector3d a, Vector3d b) { return new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X); }

    public static Vector3d operator +(Vector3d a, Vector3d b) { return new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
    public static Vector3d operator -(Vector3d a, Vector3d b) { return new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
    public static Vector3d operator -(Vector3d a) { return new Vector3d(-a.X, -a.Y, -a.Z); }
    public static Vector3d operator *(Vector3d a, double t) { return new Vector3d(a.X * t, a.Y * t, a.Z * t); }
    public static Vector3d operator *(double t, Vector3d a) { return a * t; }
    public static double operator *(Vector3d a, Vector3d b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }
    public static Vector3d operator /(Vector3d a, double t) { return new Vector3d(a.X / t, a.Y / t, a.Z / t); }
    public static bool operator ==(Vector3d a, Vector3d b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
    public static bool operator !=(Vector3d a, Vector3d b) { return !(a == b); }
    public static explicit operator Vector3d(Point3d point) { return new Vector3d(point); }

    public bool Equals(Vector3d other) { return this == other; }
    public override bool Equals(object obj) { return obj is Vector3d v && this == v; }
    public override int GetHashCode() { return HashCode.Combine(X, Y, Z); }
    public override string ToString() { return FormattableString.Invariant($"{X},{Y},{Z}"); }
  }
}
