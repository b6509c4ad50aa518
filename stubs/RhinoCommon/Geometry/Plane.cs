// Stand-in for the Rhino SDK (RhinoCommon), written for this project: Rhino can't be had here.
using System;

namespace Rhino.Geometry
{
  /// <summary>A plane as an origin and a right-handed orthonormal frame; ZAxis is the normal.</summary>
  public struct Plane
  {
    public Plane(Plane other) { this = other; }

    public Plane(Point3d origin, Vector3d normal)
    {
      Origin = origin;
      ZAxis = normal;
      XAxis = YAxis = Vector3d.Zero;
      if (!normal.Unitize()) return;
      Vector3d x = Perpendicular(normal);
      ZAxis = normal;
      XAxis = x;
      YAxis = Vector3d.CrossProduct(normal, x);
    }

    /// <summary>A unit vector perpendicular to the unit vector n, from the world axis least parallel to it.</summary>
    private static Vector3d Perpendicular(Vector3d n)
    {
      double ax = Math.Abs(n.X), ay = Math.Abs(n.Y), az = Math.Abs(n.Z);
      Vector3d axis = ax <= ay && ax <= az ? Vector3d.XAxis : ay <= az ? Vector3d.YAxis : Vector3d.ZAxis;
      Vector3d x = axis - n * (axis * n);
      x.Unitize();
      return x;
    }

    /// <summary>X along xDirection; Y the part of yDirection perpendicular to it.</summary>
    public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
    {
      Origin = origin;
      XAxis = YAxis = ZAxis = Vector3d.Zero;
      Vector3d z = Vector3d.CrossProduct(xDirection, yDirection);
      if (!xDirection.Unitize() || !z.Unitize()) return;
      XAxis = xDirection;
      ZAxis = z;
      YAxis = Vector3d.CrossProduct(z, xDirection);
    }

    public Point3d Origin { get; set; }
    public Vector3d XAxis { get; set; }
    public Vector3d YAxis { get; set; }
    public Vector3d ZAxis { get; set; }
    public Vector3d Normal => ZAxis;

    public static Plane WorldXY => new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);
    public static Plane WorldYZ => new Plane(Point3d.Origin, Vector3d.YAxis, Vector3d.ZAxis);
    public static Plane Unset => new Plane { Origin = Point3d.Unset, XAxis = Vector3d.Unset, YAxis = Vector3d.Unset, ZAxis = Vector3d.Unset };

    /// <summary>Valid origin and unit, mutually perpendicular, right-handed axes.</summary>
    public bool IsValid
    {
      get
      {
        if (!Origin.IsValid || !XAxis.IsValid || !YAxis.IsValid || !ZAxis.IsValid) return false;
        const double tol = RhinoMath.SqrtEpsilon;
        bool unit = Math.Abs(XAxis.Length - 1) <= tol && Math.Abs(YAxis.Length - 1) <= tol && Math.Abs(ZAxis.Length - 1) <= tol;
        bool orthogonal = Math.Abs(XAxis * YAxis) <= tol && Math.Abs(YAxis * ZAxis) <= tol && Math.Abs(ZAxis * XAxis) <= tol;
        return unit && orthogonal && Vector3d.CrossProduct(XAxis, YAxis) * ZAxis > 0;
      }
    }

    public Point3d PointAt(double u, double v, double w) { return Origin + XAxis * u + YAxis * v + ZAxis * w; }

    /// <summary>Signed distance: positive on the side the normal points to.</summary>
    public double DistanceTo(Point3d point) { return (point - Origin) * ZAxis; }

    public override string ToString() { return $"Origin={Origin} XAxis={XAxis} YAxis={YAxis} ZAxis={ZAxis}"; }
  }
}
