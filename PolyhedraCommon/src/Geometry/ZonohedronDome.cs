using System;
using System.Linq;
using Rhino.Geometry;

namespace PolyhedraCommon.Geometry
{
  /// <summary>
  /// Zonohedral domes (zomes): rings of planar kites hanging from an apex, cut flat at the base.
  /// </summary>
  public static class ZonohedronDome
  {
    /// <summary>
    /// As the overload below, without the suggested proportion.
    /// </summary>
    public static Mesh Create(int rings, double height, double angleDegrees, double cutProportion, double kiteRatio)
    {
      return Create(rings, height, angleDegrees, cutProportion, kiteRatio, out _);
    }

    /// <summary>
    /// The dome standing on world XY with its axis on +Z and its apex at the height. Rings kites go
    /// round each ring (the dome's rotational symmetry) and the full shape has rings-1 rings of
    /// kites: the top struts leave the apex at angleDegrees to the vertical, and down each kite the
    /// lower half of its axis is kiteRatio times the upper half (1 gives rhombi and the polar
    /// zonohedron of rings vectors, whose vertex level rings is the lower apex). The shape is cut
    /// across at cutProportion of the height from the apex down to that level (0.5252 keeps a
    /// little more than half). maxProportion is the proportion of the vertex level nearest the cut,
    /// where "Snap to nearest" moves it so the base runs through vertices. Null, never an exception,
    /// for fewer than 3 rings, an angle outside (0, 90), a proportion outside (0, 1], a ratio
    /// that is not positive, or a height that is not positive (maxProportion is then cutProportion).
    /// </summary>
    public static Mesh Create(int rings, double height, double angleDegrees, double cutProportion, double kiteRatio, out double maxProportion)
    {
      maxProportion = cutProportion;
      if (rings < 3 || !(angleDegrees > 0.0 && angleDegrees < 90.0) || !(cutProportion > 0.0 && cutProportion <= 1.0) ||
          !(kiteRatio > 0.0) || double.IsInfinity(kiteRatio) || !(height > 0.0) || double.IsInfinity(height))
      {
        return null;
      }
      // Profile of each vertex level in the plane through the axis: r from the axis, z down from the
      // apex. Level l+1 lies on the line from level l-1 through the middle of the kite's cross
      // diagonal at level l (which keeps every kite flat), kiteRatio times as far on.
      double c = Math.Cos(Math.PI / rings), angle = angleDegrees * Math.PI / 180.0;
      var r = new double[rings + 1];
      var z = new double[rings + 1];
      r[1] = Math.Sin(angle);
      z[1] = -Math.Cos(angle);
      for (int l = 1; l < rings; l++)
      {
        r[l + 1] = c * r[l] + kiteRatio * (c * r[l] - r[l - 1]);
        z[l + 1] = z[l] + kiteRatio * (z[l] - z[l - 1]);
      }
      double full = -z[rings], cut = -cutProportion * full;
      maxProportion = Enumerable.Range(1, rings).Select(l => -z[l] / full).OrderBy(p => Math.Abs(p - cutProportion)).First();

      // Level l has its vertices at azimuths (a + l/2) steps of 2π/rings; a kite hangs from one at
      // level l-1, its sides at level l either side, its foot below it at level l+1; the corners go
      // counter-clockwise seen from outside.
      Point3d At(int l, double a)
      {
        double azimuth = (a + l / 2.0) * 2.0 * Math.PI / rings;
        return new Point3d(r[l] * Math.Cos(azimuth), r[l] * Math.Sin(azimuth), z[l]);
      }
      var builder = new MeshBuilder();
      for (int l = 1; l < rings && z[l - 1] > cut; l++)
      {
        for (int a = 0; a < rings; a++)
        {
          builder.AddFace(At(l - 1, a), At(l, a - 1), At(l + 1, a - 1), At(l, a));
        }
      }
      builder.CutBelow(cut);
      double scale = height / (z[0] - cut);
      return builder.ToMesh(Transform.Scale(Point3d.Origin, scale) * Transform.Translation(0, 0, -cut));
    }
  }
}
