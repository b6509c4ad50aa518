using System;
using System.Linq;
using Rhino.Geometry;

namespace PolyhedraCommon.Geometry
{
  /// <summary>
  /// Polar zonohedra: the sum of equal vectors rising at one pitch from the plane at equal steps of
  /// azimuth, bounded by rhombi.
  /// </summary>
  public static class PolarZonohedron
  {
    /// <summary>
    /// One closed outline per face, counter-clockwise seen from outside: the frequency·(frequency-1)
    /// rhombi of the polar zonohedron of frequency vectors of the length, each pitch radians above
    /// the plane, its axis on the plane's normal and its centre on the plane's origin. Null for an
    /// invalid plane, fewer than three vectors, a pitch outside (0, π/2) or a
    /// length that is not positive.
    /// </summary>
    public static Polyline[] Create(Plane plane, int frequency, double pitch, double length = 1.0)
    {
      if (!plane.IsValid || frequency < 3 || !(pitch > 0.0 && pitch < Math.PI / 2) || !(length > 0.0) || double.IsInfinity(length))
      {
        return null;
      }
      var generators = Enumerable.Range(0, frequency).Select(i => Generator(2.0 * Math.PI * i / frequency, pitch) * length).ToArray();
      var xform = Transform.PlaneToPlane(Plane.WorldXY, plane);
      return Faces(generators).Select(face =>
      {
        var corners = MeshBuilder.Outward(face);
        var polyline = new Polyline(corners.Append(corners[0]));
        polyline.Transform(xform);
        return polyline;
      }).ToArray();
    }

    internal static Vector3d Generator(double azimuth, double pitch)
    {
      return new Vector3d(Math.Cos(pitch) * Math.Cos(azimuth), Math.Cos(pitch) * Math.Sin(azimuth), Math.Sin(pitch));
    }

    /// <summary>
    /// The faces of the zonohedron of the generators, which must rise from the plane in order of
    /// azimuth, centred on the origin. Its vertices are the sums S(a, l) of l generators in a row
    /// from generator a, and the face spanned by generators a and a+l has the corners S(a+1, l-1),
    /// S(a, l), S(a, l+1), S(a+1, l).
    /// </summary>
    internal static Point3d[][] Faces(Vector3d[] generators)
    {
      int n = generators.Length;
      var total = generators.Aggregate(Vector3d.Zero, (sum, g) => sum + g);
      var sums = new Point3d[n, n + 1];
      for (int a = 0; a < n; a++)
      {
        sums[a, 0] = Point3d.Origin - total / 2;
        for (int l = 1; l < n; l++)
        {
          sums[a, l] = sums[a, l - 1] + generators[(a + l - 1) % n];
        }
        sums[a, n] = Point3d.Origin + total / 2;
      }
      return Enumerable.Range(0, n).SelectMany(a => Enumerable.Range(1, n - 1).Select(l =>
        new[] { sums[(a + 1) % n, l - 1], sums[a, l], sums[a, l + 1], sums[(a + 1) % n, l] })).ToArray();
    }
  }

  /// <summary>
  /// Rhombic spirallohedra: closed rhombic polyhedra whose faces wind from pole to pole in helical
  /// arms.
  /// </summary>
  public static class RhombicSpirallohedron
  {
    /// <summary>
    /// The spirallohedron of arms helical arms each width rhombi across, as one closed mesh about
    /// the origin: the zonohedron of arms·width unit vectors at one pitch, width of them per arm
    /// half a step apart in azimuth within the first half of the arm's sector, so rhombi inside an
    /// arm are narrow and those joining arms wide. The third argument is that pitch, the vectors'
    /// angle above the plane in radians; NaN means the polar zonohedron's default atan(1/√2). One
    /// arm wide is the polar zonohedron of arms vectors. Null for fewer than two arms or three
    /// vectors, width below one or a pitch outside (0, π/2).
    /// </summary>
    public static Mesh CreateKArmed(int arms, int width, double pitch = double.NaN)
    {
      if (double.IsNaN(pitch))
      {
        pitch = Math.Atan(Math.Sqrt(0.5));
      }
      if (arms < 2 || width < 1 || arms * width < 3 || !(pitch > 0.0 && pitch < Math.PI / 2))
      {
        return null;
      }
      int n = arms * width;
      var generators = Enumerable.Range(0, n).Select(j =>
        PolarZonohedron.Generator(2.0 * Math.PI * (j / width) / arms + Math.PI * (j % width) / n, pitch)).ToArray();
      var builder = new MeshBuilder();
      foreach (var face in PolarZonohedron.Faces(generators))
      {
        builder.AddOutward(face);
      }
      return builder.ToMesh(Transform.Identity);
    }
  }
}
