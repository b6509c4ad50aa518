using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace PolyhedraCommon.Geometry
{
  /// <summary>
  /// The point of the cubic close packing about which a Waterman polyhedron's sphere is swept; the
  /// values 0 to 6 are the ones the components take as an integer.
  /// </summary>
  public enum WatermanOrigin
  {
    /// <summary>The centre of an atom.</summary>
    AtomCenter = 0,
    /// <summary>Where two neighbouring atoms touch.</summary>
    TouchPoint = 1,
    /// <summary>The centre of three mutually touching atoms.</summary>
    TriangleVoid = 2,
    /// <summary>The triangle void of the opposite orientation beside it in the same close-packed layer.</summary>
    TriangleVoidDual = 3,
    /// <summary>The centre of four mutually touching atoms.</summary>
    TetrahedralVoid = 4,
    /// <summary>Halfway from an atom centre to a tetrahedral void next to it.</summary>
    AtomVoidMidpoint = 5,
    /// <summary>The centre of six atoms around an octahedral hole.</summary>
    OctahedralVoid = 6
  }

  /// <summary>
  /// Waterman polyhedra: convex hulls of the cubic close packing's sphere centres that lie within a
  /// radius of an origin.
  /// </summary>
  public static class WatermanPolyhedron
  {
    /// <summary>
    /// One closed outline per face (counter-clockwise seen from outside) of the convex hull of the
    /// sphere centres within sqrt(2·root) of the origin, in the packing whose centres are the
    /// integer points of even coordinate sum (neighbours √2 apart, so spheres of radius sqrt(root)
    /// and root 1 about an atom centre gives the cuboctahedron of its twelve neighbours). The origin
    /// is moved to the world origin. The flag asks for the unit shape: with it (the default) the
    /// shape is scaled so its farthest vertex is one unit from the origin, as the callers place and
    /// scale it; without it the lattice units stay. Null for a root below 1, an unknown
    /// origin, or fewer than four centres not on one plane.
    /// </summary>
    public static Polyline[] Create(int root, WatermanOrigin origin, bool unitize = true)
    {
      var center = Center(origin);
      if (root < 1 || !center.IsValid)
      {
        return null;
      }
      double radius2 = 2.0 * root, radius = Math.Sqrt(radius2);
      bool Inside(double x, double y, double z)
      {
        return (x - center.X) * (x - center.X) + (y - center.Y) * (y - center.Y) + (z - center.Z) * (z - center.Z) <= radius2 + 1e-9;
      }
      // A hull vertex ends every lattice line through it, so only the top and bottom centre of each
      // vertical column that also end their lines along x and y are kept.
      var points = new List<Point3d>();
      for (int x = (int)Math.Floor(center.X - radius); x <= center.X + radius; x++)
      {
        for (int y = (int)Math.Floor(center.Y - radius); y <= center.Y + radius; y++)
        {
          double h2 = radius2 + 1e-9 - (x - center.X) * (x - center.X) - (y - center.Y) * (y - center.Y);
          if (h2 < 0.0)
          {
            continue;
          }
          int top = (int)Math.Floor(center.Z + Math.Sqrt(h2)), bottom = (int)Math.Ceiling(center.Z - Math.Sqrt(h2));
          top -= Math.Abs(x + y + top) % 2;
          bottom += Math.Abs(x + y + bottom) % 2;
          foreach (int z in top > bottom ? new[] { top, bottom } : top == bottom ? new[] { top } : Array.Empty<int>())
          {
            if (!(Inside(x + 2, y, z) && Inside(x - 2, y, z)) && !(Inside(x, y + 2, z) && Inside(x, y - 2, z)))
            {
              points.Add(new Point3d(x, y, z));
            }
          }
        }
      }
      var faces = PolyhedraUtils.PolylinesFromConvexHull(points);
      if (faces is null)
      {
        return null;
      }
      double scale = unitize ? 1.0 / faces.SelectMany(f => f).Max(p => p.DistanceTo(center)) : 1.0;
      var xform = Transform.Scale(Point3d.Origin, scale) * Transform.Translation(Point3d.Origin - center);
      foreach (var face in faces)
      {
        face.Transform(xform);
      }
      return faces;
    }

    private static Point3d Center(WatermanOrigin origin)
    {
      // Triangle void: atoms (0,0,0), (1,1,0), (1,0,1); its dual shares the edge to (1,1,0) and has
      // (0,1,-1).
      return origin switch
      {
        WatermanOrigin.AtomCenter => new Point3d(0, 0, 0),
        WatermanOrigin.TouchPoint => new Point3d(0.5, 0.5, 0),
        WatermanOrigin.TriangleVoid => new Point3d(2.0 / 3.0, 1.0 / 3.0, 1.0 / 3.0),
        WatermanOrigin.TriangleVoidDual => new Point3d(1.0 / 3.0, 2.0 / 3.0, -1.0 / 3.0),
        WatermanOrigin.TetrahedralVoid => new Point3d(0.5, 0.5, 0.5),
        WatermanOrigin.AtomVoidMidpoint => new Point3d(0.25, 0.25, 0.25),
        WatermanOrigin.OctahedralVoid => new Point3d(1, 0, 0),
        _ => Point3d.Unset
      };
    }
  }
}
