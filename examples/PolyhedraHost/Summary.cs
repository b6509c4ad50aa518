/*
 * Summary turns any value a plug-in produced into one line of text, formatted with the invariant
 * culture.
 */
using System.Globalization;
using Rhino.Geometry;

namespace PolyhedraHost
{
  /// <summary>
  /// One line about a value a plug-in produced: meshes, curves and breps summarised, the rest as it is.
  /// </summary>
  internal static class Summary
  {
    public static string Describe(object value)
    {
      switch (value)
      {
        case Mesh mesh:
          var box = mesh.GetBoundingBox(true);
          return Invariant($"Mesh: {mesh.Vertices.Count} vertices, {mesh.Faces.Count} faces, {(mesh.IsClosed ? "closed" : "open")}, box {box.Min} to {box.Max}");
        // This case must come before the Curve case, because PolylineCurve derives from Curve.
        case PolylineCurve curve:
          return Invariant($"Curve: {curve.PointCount} points, length {curve.GetLength():0.######}");
        case Curve curve:
          return Invariant($"Curve: length {curve.GetLength():0.######}");
        case Brep brep:
          return Invariant($"Brep: {brep.Faces.Count} faces, {(brep.IsSolid ? "solid" : "open")}");
        case null:
          return "(null)";
        default:
          return value is System.IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
      }
    }

    /// <summary>
    /// Numbers always print with '.' as the decimal point, whatever the machine's culture, for
    /// example "length 1.5" and never "1,5".
    /// </summary>
    private static string Invariant(System.FormattableString text) => text.ToString(CultureInfo.InvariantCulture);
  }
}
