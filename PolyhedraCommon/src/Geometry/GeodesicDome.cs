using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace PolyhedraCommon.Geometry
{
  /// <summary>
  /// The polyhedron whose faces a geodesic dome subdivides; the values 0 to 5 are the ones the
  /// components take as an integer.
  /// </summary>
  public enum GeodesicBaseShape
  {
    Icosahedron = 0,
    Octahedron = 1,
    Cube = 2,
    Cuboctahedron = 3,
    TruncatedOctahedron = 4,
    Rhombicuboctahedron = 5
  }

  /// <summary>
  /// Geodesic domes: the faces of a base polyhedron subdivided and pushed onto the unit sphere, cut
  /// by a horizontal plane.
  /// </summary>
  public static class GeodesicDome
  {
    public const int MaximumFrequency = 12;

    /// <summary>
    /// The dome of the shape's faces (those of more than three corners first fanned into triangles
    /// from their centres) cut into frequency-by-frequency triangles, on the unit sphere about the
    /// world origin with a vertex or face centre at the top, keeping portion of the sphere's height
    /// from the top (0.5 a hemisphere standing on world XY, 1 the whole sphere). Null for a frequency
    /// outside 1 to MaximumFrequency, a portion outside (0, 1] or an unknown shape.
    /// </summary>
    public static Mesh Create(GeodesicBaseShape shape, int frequency, double portion)
    {
      if (frequency < 1 || frequency > MaximumFrequency || !(portion > 0.0 && portion <= 1.0))
      {
        return null;
      }
      var sphere = Sphere(shape, frequency);
      if (sphere is null)
      {
        return null;
      }
      sphere.CutBelow(1.0 - 2.0 * portion);
      return sphere.ToMesh(Transform.Identity);
    }

    /// <summary>
    /// The whole subdivided unit sphere of the shape at frequency f; null for an unknown shape or no
    /// hull.
    /// </summary>
    internal static MeshBuilder Sphere(GeodesicBaseShape shape, int f)
    {
      var faces = PolyhedraUtils.PolylinesFromConvexHull(BaseVertices(shape));
      if (faces is null)
      {
        return null;
      }
      var builder = new MeshBuilder();
      foreach (var face in faces)
      {
        builder.AddSubdivided(face.Take(face.Count - 1).ToArray(), f, true);
      }
      return builder;
    }

    private static IEnumerable<Point3d> BaseVertices(GeodesicBaseShape shape)
    {
      switch (shape)
      {
        case GeodesicBaseShape.Icosahedron:
          // Poles and two rings of five, so a vertex is at the top.
          double h = 1.0 / Math.Sqrt(5.0), r = 2.0 * h;
          return new[] { new Point3d(0, 0, 1), new Point3d(0, 0, -1) }.Concat(Enumerable.Range(0, 10).Select(i =>
            new Point3d(r * Math.Cos(i * Math.PI / 5.0), r * Math.Sin(i * Math.PI / 5.0), i % 2 == 0 ? h : -h)));
        case GeodesicBaseShape.Octahedron:
          return Signed(1, 0, 0);
        case GeodesicBaseShape.Cube:
          return Signed(1, 1, 1);
        case GeodesicBaseShape.Cuboctahedron:
          return Signed(1, 1, 0);
        case GeodesicBaseShape.TruncatedOctahedron:
          return Signed(0, 1, 2);
        case GeodesicBaseShape.Rhombicuboctahedron:
          return Signed(1, 1, 1 + Math.Sqrt(2.0));
        default:
          return Enumerable.Empty<Point3d>();
      }
    }

    /// <summary>
    /// Every permutation and sign change of the coordinates, scaled to the unit sphere.
    /// </summary>
    private static IEnumerable<Point3d> Signed(double a, double b, double c)
    {
      var v = new[] { a, b, c };
      var orders = new[] { 0, 1, 2, 0, 2, 1, 1, 0, 2, 1, 2, 0, 2, 0, 1, 2, 1, 0 };
      double length = Math.Sqrt(a * a + b * b + c * c);
      return Enumerable.Range(0, 48).Select(i =>
      {
        int o = i / 8 * 3;
        // Adding zero turns -0 into 0, so equal points compare and hash alike.
        double S(int k) => ((i >> k & 1) == 0 ? 1 : -1) * v[orders[o + k]] / length + 0.0;
        return new Point3d(S(0), S(1), S(2));
      }).Distinct();
    }
  }
}
