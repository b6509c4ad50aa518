using System;
using Eto.Drawing;
using Grasshopper2.UI.Icon.Vector;

namespace Gh2Polyhedra
{
  /// <summary>
  /// Shared branded component icons: a warm-cream coin carrying a teal geometry
  /// glyph. Coordinates are on a fixed 24x24 grid.
  /// </summary>
  internal static class IconArt
  {
    /// <summary>
    /// The coin centre and radius leave 1.5 units of margin on the 24-unit grid, room for the
    /// default 1.6 ring stroke.
    /// </summary>
    public const double Cx = 12.0, Cy = 12.0, Radius = 10.5;

    /// <summary>Dark teal - the detail stroke color.</summary>
    public static readonly Color Teal = new Color(0.09f, 0.42f, 0.49f, 1f);
    /// <summary>Light teal - geometry fill color.</summary>
    public static readonly Color TealLight = new Color(0.24f, 0.56f, 0.61f, 1f);
    /// <summary>Dark teal - second fill tone.</summary>
    public static readonly Color TealDark = new Color(0.05f, 0.26f, 0.3f, 1f);
    /// <summary>Yellow - accent geometry.</summary>
    public static readonly Color Sun = new Color(1f, 0.82f, 0.29f, 1f);
    /// <summary>Pale yellow - soft coin tone.</summary>
    public static readonly Color SunPale = new Color(1f, 0.91f, 0.62f, 1f);

    /// <summary>Draws the shared branded coin behind a glyph, ring included.</summary>
    public static void Coin(Builder builder, Color fill, float ring = 1.6f)
    {
      using (builder.WithFill(fill))
      using (builder.WithEdge(Teal, ring))
      {
        builder.Circle(Cx, Cy, Radius);
      }
    }

    /// <summary>
    /// Flattened vertex list of a regular n-gon with the given radius,
    /// starting at the given angle in degrees.
    /// </summary>
    public static double[] Polygon(int sides, double radius, double startDeg)
    {
      // Two slots per vertex, x then y; zero sides yields an empty array, and a negative count
      // throws here.
      double[] pts = new double[sides * 2];
      for (int i = 0; i < sides; i++)
      {
        // For example, sides = 4 and startDeg = 45 give corners at 45, 135, 225 and 315 degrees
        // around the coin centre.
        double a = (startDeg + i * 360.0 / sides) * Math.PI / 180.0;
        pts[i * 2] = Cx + radius * Math.Cos(a);
        pts[i * 2 + 1] = Cy + radius * Math.Sin(a);
      }
      return pts;
    }

    /// <summary>Polyline that closes back on its first vertex.</summary>
    public static void ClosedPolyline(Builder builder, double[] pts)
    {
      // Repeating the first point at the end closes the outline; pts must hold at least one x,y
      // pair or the index reads below throw.
      double[] closed = new double[pts.Length + 2];
      System.Array.Copy(pts, closed, pts.Length);
      closed[pts.Length] = pts[0];
      closed[pts.Length + 1] = pts[1];
      builder.Polyline(closed);
    }
  }
}
