using System;
using System.Collections.Generic;
using System.Linq;
using PolyhedraCommon.Extensions;
using Rhino.Geometry;

namespace PolyhedraCommon.Geometry
{
  /// <summary>
  /// Collects welded vertices and polygon faces for the sphere, dome and zonohedron generators, cuts
  /// them at a height and turns them into a mesh.
  /// </summary>
  internal sealed class MeshBuilder
  {
    private const double WeldGrid = 1e-9;
    private readonly Dictionary<(long, long, long), int> m_weld = new Dictionary<(long, long, long), int>();

    public List<Point3d> Points { get; } = new List<Point3d>();
    public List<int[]> Faces { get; } = new List<int[]>();

    /// <summary>
    /// Index of the point, a point already added within the weld grid giving its index again.
    /// </summary>
    public int Add(Point3d point)
    {
      var key = ((long)Math.Round(point.X / WeldGrid), (long)Math.Round(point.Y / WeldGrid), (long)Math.Round(point.Z / WeldGrid));
      if (!m_weld.TryGetValue(key, out int index))
      {
        index = Points.Count;
        Points.Add(point);
        m_weld.Add(key, index);
      }
      return index;
    }

    /// <summary>
    /// Adds the polygon as it is, its corners welded.
    /// </summary>
    public void AddFace(params Point3d[] polygon)
    {
      Faces.Add(polygon.Select(Add).ToArray());
    }

    /// <summary>
    /// Adds the polygon, reversed if needed so it faces away from the origin (the shapes built this
    /// way are convex about it).
    /// </summary>
    public void AddOutward(params Point3d[] polygon)
    {
      AddFace(Outward(polygon));
    }

    /// <summary>
    /// Adds the polygon cut into triangles at frequency f (a polygon of more than three corners is
    /// first fanned from its centroid), every point pushed onto the unit sphere when project is set.
    /// </summary>
    public void AddSubdivided(Point3d[] polygon, int f, bool project)
    {
      if (polygon.Length > 3)
      {
        var center = Centroid(polygon);
        for (int i = 0; i < polygon.Length; i++)
        {
          AddSubdivided(new[] { center, polygon[i], polygon[(i + 1) % polygon.Length] }, f, project);
        }
        return;
      }
      polygon = Outward(polygon);
      Point3d a = polygon[0], b = polygon[1], c = polygon[2];
      int At(int i, int j)
      {
        var p = (a * (f - i - j) + b * i + c * j) / f;
        return Add(project ? p / ((Vector3d)p).Length : p);
      }
      for (int i = 0; i < f; i++)
      {
        for (int j = 0; i + j < f; j++)
        {
          Faces.Add(new[] { At(i, j), At(i + 1, j), At(i, j + 1) });
          if (i + j + 1 < f)
          {
            Faces.Add(new[] { At(i + 1, j), At(i + 1, j + 1), At(i, j + 1) });
          }
        }
      }
    }

    /// <summary>
    /// Keeps the parts of the faces at or above height z, cutting faces that cross it; a point on an
    /// edge is shared by both faces of that edge.
    /// </summary>
    public void CutBelow(double z)
    {
      const double tolerance = 1e-12;
      var cuts = new Dictionary<(int, int), int>();
      var kept = new List<int[]>();
      foreach (var face in Faces)
      {
        var polygon = new List<int>();
        for (int i = 0; i < face.Length; i++)
        {
          int a = face[i], b = face[(i + 1) % face.Length];
          bool aIn = Points[a].Z >= z - tolerance, bIn = Points[b].Z >= z - tolerance;
          if (aIn)
          {
            polygon.Add(a);
          }
          if (aIn != bIn && Math.Abs(Points[aIn ? a : b].Z - z) > tolerance)
          {
            var key = (Math.Min(a, b), Math.Max(a, b));
            if (!cuts.TryGetValue(key, out int cut))
            {
              Point3d p = Points[key.Item1], q = Points[key.Item2];
              var point = p + (q - p) * ((z - p.Z) / (q.Z - p.Z));
              cut = Add(new Point3d(point.X, point.Y, z));
              cuts.Add(key, cut);
            }
            polygon.Add(cut);
          }
        }
        var distinct = polygon.Where((v, i) => v != polygon[(i + 1) % polygon.Count]).ToArray();
        if (distinct.Length >= 3)
        {
          kept.Add(distinct);
        }
      }
      Faces.Clear();
      Faces.AddRange(kept);
    }

    /// <summary>
    /// The longest edge of any face.
    /// </summary>
    public double LongestEdge()
    {
      return Faces.SelectMany(f => f.Select((v, i) => Points[v].DistanceTo(Points[f[(i + 1) % f.Length]]))).DefaultIfEmpty(0.0).Max();
    }

    /// <summary>
    /// The mesh of the used points and the faces (polygons of more than four corners fanned into
    /// triangles), placed by the transform; null when there is no face.
    /// </summary>
    public Mesh ToMesh(Transform xform)
    {
      if (Faces.Count == 0)
      {
        return null;
      }
      var mesh = new Mesh();
      var map = new Dictionary<int, int>();
      int Map(int v)
      {
        if (!map.TryGetValue(v, out int index))
        {
          index = mesh.Vertices.Add(xform * Points[v]);
          map.Add(v, index);
        }
        return index;
      }
      foreach (var face in Faces)
      {
        var v = face.Select(Map).ToArray();
        if (v.Length == 4)
        {
          mesh.Faces.AddFace(v[0], v[1], v[2], v[3]);
          continue;
        }
        for (int i = 1; i + 1 < v.Length; i++)
        {
          mesh.Faces.AddFace(v[0], v[i], v[i + 1]);
        }
      }
      mesh.Normals.ComputeNormals();
      return mesh;
    }

    /// <summary>
    /// The polygon, reversed when its corners turn clockwise seen from the origin's far side.
    /// </summary>
    public static Point3d[] Outward(Point3d[] polygon)
    {
      return polygon.FaceNormal() * (Vector3d)Centroid(polygon) < 0.0 ? polygon.Reverse().ToArray() : polygon;
    }

    public static Point3d Centroid(IList<Point3d> polygon)
    {
      var sum = Point3d.Origin;
      foreach (var p in polygon)
      {
        sum += p;
      }
      return sum / polygon.Count;
    }
  }
}
