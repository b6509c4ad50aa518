// Stand-in for the Rhino SDK (RhinoCommon), written for this project: Rhino can't be had here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  /// <summary>An axis-aligned box; valid when Min is at or below Max on every axis.</summary>
  public struct BoundingBox
  {
    public BoundingBox(Point3d min, Point3d max) { Min = min; Max = max; }

    public BoundingBox(IEnumerable<Point3d> points) : this(Point3d.Unset, Point3d.Unset)
    {
      foreach (Point3d p in points) Union(p);
    }

    public Point3d Min { get; set; }
    public Point3d Max { get; set; }

    public static BoundingBox Unset => new BoundingBox(Point3d.Unset, Point3d.Unset);

    public bool IsValid => Min.IsValid && Max.IsValid && Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z;
    public Point3d Center => (Min + Max) * 0.5;
    public Vector3d Diagonal => Max - Min;

    public void Union(Point3d point)
    {
      if (!point.IsValid) return;
      if (!IsValid) { Min = Max = point; return; }
      Min = new Point3d(Math.Min(Min.X, point.X), Math.Min(Min.Y, point.Y), Math.Min(Min.Z, point.Z));
      Max = new Point3d(Math.Max(Max.X, point.X), Math.Max(Max.Y, point.Y), Math.Max(Max.Z, point.Z));
    }

    public void Union(BoundingBox other)
    {
      if (!other.IsValid) return;
      if (!IsValid) { this = other; return; }
      Union(other.Min);
      Union(other.Max);
    }

    public static BoundingBox Union(BoundingBox a, BoundingBox b)
    {
      a.Union(b);
      return a;
    }

    /// <summary>
    /// Private here, unlike RhinoCommon's public GetCorners; the corners follow the bits of i (bit
    /// 0 picks X, bit 1 Y, bit 2 Z), so i = 6 gives (Min.X, Max.Y, Max.Z).
    /// </summary>
    private Point3d[] GetCorners()
    {
      if (!IsValid) return null;
      var corners = new Point3d[8];
      for (int i = 0; i < 8; i++)
      {
        corners[i] = new Point3d((i & 1) == 0 ? Min.X : Max.X, (i & 2) == 0 ? Min.Y : Max.Y, (i & 4) == 0 ? Min.Z : Max.Z);
      }
      return corners;
    }

    /// <summary>Replaces the box by the box around its eight transformed corners.</summary>
    public bool Transform(Transform xform)
    {
      if (!IsValid) return false;
      this = new BoundingBox(GetCorners().Select(p => xform * p));
      return IsValid;
    }

    public override string ToString() { return $"{Min} - {Max}"; }
  }

  public struct Line
  {
    public Line(Point3d from, Point3d to) { From = from; To = to; }

    public Point3d From { get; set; }
    public Point3d To { get; set; }

    public double Length => From.DistanceTo(To);
    public Vector3d Direction => To - From;
    public Point3d PointAt(double t) { return Point3d.Interpolate(From, To, t); }
  }

  public struct Sphere
  {
    public Sphere(Point3d center, double radius) { Center = center; Radius = radius; }

    public Point3d Center { get; set; }
    public double Radius { get; set; }
  }
}
