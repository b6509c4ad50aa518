using System.Collections.Generic;
using Rhino.Geometry;

namespace PolyhedraCommon.Extensions
{
  public static class PolylineExtensions
  {
    /// <summary>
    /// Newell's unit normal of a closed face outline, pointing to the side from which its corners
    /// run counter-clockwise; the zero vector for a degenerate outline.
    /// </summary>
    public static Vector3d FaceNormal(this IList<Point3d> polyline)
    {
      var normal = Vector3d.Zero;
      for (int i = 0; i < polyline.Count; i++)
      {
        Point3d a = polyline[i], b = polyline[(i + 1) % polyline.Count];
        normal += new Vector3d((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
      }
      normal.Unitize();
      return normal;
    }
  }
}
