using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Rhino.Geometry;

namespace PolyhedraCommon.Library
{
  /// <summary>
  /// Catalogue data of one entry: display name, notation (the grid's Id column), counts, solidity.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, Inherited = false)]
  public sealed class PolyhedronAttribute : Attribute
  {
    public PolyhedronAttribute(string name, string notation, int vertexCount, int faceCount, bool isSolid = true)
    {
      Name = name;
      Notation = notation;
      VertexCount = vertexCount;
      FaceCount = faceCount;
      IsSolid = isSolid;
    }

    public string Name { get; }
    public string Notation { get; }
    public int VertexCount { get; }
    public int FaceCount { get; }
    public bool IsSolid { get; }
  }

  /// <summary>
  /// Base of every catalogue entry. Create builds the faces, one closed polyline each, as the
  /// convex hull of the entry's corners at unit size around the world origin. Faces are the
  /// live polylines: callers may transform them in place, and every To* method builds from them.
  /// </summary>
  public abstract class Polyhedron
  {
    private const string DataResource = "PolyhedraCommon.Library.polyhedra.txt";
    private static readonly Lazy<Dictionary<string, Point3d[]>> g_corners = new Lazy<Dictionary<string, Point3d[]>>(ReadCorners);
    private Polyline[] m_faces = Array.Empty<Polyline>();

    private PolyhedronAttribute Attribute => GetType().GetCustomAttribute<PolyhedronAttribute>(false);
    public string Name => Attribute?.Name ?? GetType().Name;
    public abstract string Category { get; }
    public int VertexCount { get; private set; }
    public int FaceCount => m_faces.Length;
    public bool IsSolid => Attribute?.IsSolid ?? true;
    public IEnumerable<Polyline> Faces => m_faces;

    /// <summary>
    /// The corners, read by the entry's name from the embedded data; null when there are none.
    /// </summary>
    protected virtual IEnumerable<Point3d> GetCorners()
    {
      return g_corners.Value.TryGetValue(Name, out var corners) ? corners : null;
    }

    /// <summary>
    /// Builds the faces scaled about the origin so the farthest corner is at distance 1, so a
    /// caller's scale is the radius; false when no solid can be built.
    /// </summary>
    public bool Create()
    {
      var corners = GetCorners()?.ToArray() ?? Array.Empty<Point3d>();
      double radius = corners.Length == 0 ? 0 : corners.Max(p => p.DistanceTo(Point3d.Origin));
      m_faces = (radius > 0 ? PolyhedraUtils.PolylinesFromConvexHull(corners.Select(p => p / radius)) : null) ?? Array.Empty<Polyline>();
      VertexCount = m_faces.SelectMany(f => f).Distinct().Count();
      return m_faces.Length > 0;
    }

    public IEnumerable<PolylineCurve> ToCurves(double tolerance)
    {
      return PolyhedraUtils.CurvesFromClosedPolylines(m_faces, tolerance);
    }

    public Mesh ToMesh(double tolerance)
    {
      return PolyhedraUtils.MeshFromClosedPolylines(m_faces, tolerance);
    }

    public IEnumerable<Mesh> ToMeshFaces(double tolerance)
    {
      return PolyhedraUtils.MeshFacesFromClosedPolylines(m_faces, tolerance);
    }

    /// <summary>
    /// One planar single-face brep per face.
    /// </summary>
    public IEnumerable<Brep> ToSurfaces(double tolerance)
    {
      return ToCurves(tolerance).SelectMany(c => Brep.CreatePlanarBreps(c, tolerance) ?? Array.Empty<Brep>()).ToArray();
    }

    /// <summary>
    /// The faces joined into one brep; null when they do not join into one.
    /// </summary>
    public Brep ToBrep(double tolerance)
    {
      var breps = Brep.JoinBreps(ToSurfaces(tolerance), tolerance);
      return breps?.Length == 1 ? breps[0] : null;
    }

    /// <summary>
    /// Data lines: "= group: name" starts a shape, each "v x y z" is one corner.
    /// </summary>
    private static Dictionary<string, Point3d[]> ReadCorners()
    {
      var shapes = new Dictionary<string, Point3d[]>(StringComparer.OrdinalIgnoreCase);
      string name = null;
      var corners = new List<Point3d>();
      using (var reader = new StreamReader(typeof(Polyhedron).Assembly.GetManifestResourceStream(DataResource)))
      {
        for (string line = reader.ReadLine(); ; line = reader.ReadLine())
        {
          if (line is null || line.StartsWith("= "))
          {
            if (name != null)
            {
              shapes[name] = corners.ToArray();
            }
            if (line is null)
            {
              break;
            }
            name = line.Substring(line.IndexOf(':') + 1).Trim();
            corners.Clear();
          }
          else if (line.StartsWith("v "))
          {
            var xyz = line.Split(' ').Skip(1).Select(t => double.Parse(t, CultureInfo.InvariantCulture)).ToArray();
            corners.Add(new Point3d(xyz[0], xyz[1], xyz[2]));
          }
        }
      }
      return shapes;
    }
  }
}
