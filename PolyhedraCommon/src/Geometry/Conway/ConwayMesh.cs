using System;
using System.Collections.Generic;
using System.Linq;
using PolyhedraCommon.Extensions;
using Rhino.Geometry;

namespace PolyhedraCommon.Geometry.Conway
{
  /// <summary>
  /// A closed, consistently oriented polyhedron: vertices and faces given as vertex index loops,
  /// counter-clockwise seen from outside. Immutable: every operator builds a new one.
  /// </summary>
  public sealed class ConwayMesh
  {
    private readonly Point3d[] m_vertices;
    private readonly int[][] m_faces;
    private Dictionary<(int, int), int> m_edgeFaces;

    internal ConwayMesh(Point3d[] vertices, int[][] faces)
    {
      m_vertices = vertices;
      m_faces = faces;
    }

    public int VertexCount => m_vertices.Length;
    public int EdgeCount => m_faces.Sum(f => f.Length) / 2;
    public int FaceCount => m_faces.Length;

    internal Point3d[] Vertices => m_vertices;
    internal int[][] Faces => m_faces;

    /// <summary>Every corner of every face as (face, previous, vertex, next) in face order.</summary>
    internal IEnumerable<(int F, int U, int V, int W)> Corners()
    {
      for (int f = 0; f < m_faces.Length; f++)
      {
        int[] face = m_faces[f];
        for (int i = 0; i < face.Length; i++)
        {
          yield return (f, face[(i + face.Length - 1) % face.Length], face[i], face[(i + 1) % face.Length]);
        }
      }
    }

    /// <summary>The face that runs along the directed edge from a to b.</summary>
    internal int FaceOf(int a, int b)
    {
      if (m_edgeFaces == null)
      {
        var map = new Dictionary<(int, int), int>();
        foreach (var c in Corners())
        {
          map[(c.V, c.W)] = c.F;
        }

        m_edgeFaces = map;
      }

      return m_edgeFaces[(a, b)];
    }

    internal Point3d Centroid(int face)
    {
      return Average(m_faces[face].Select(v => m_vertices[v]));
    }

    internal Point3d Center => Average(m_vertices);

    /// <summary>Unit normal of a face (Newell's method), pointing outward.</summary>
    internal Vector3d Normal(int face)
    {
      return m_faces[face].Select(v => m_vertices[v]).ToArray().FaceNormal();
    }

    /// <summary>Mean distance from the centroid of a face to its vertices.</summary>
    internal double Radius(int face)
    {
      Point3d c = Centroid(face);
      return m_faces[face].Average(v => c.DistanceTo(m_vertices[v]));
    }

    internal static Point3d Average(IEnumerable<Point3d> points)
    {
      Point3d sum = Point3d.Origin;
      int count = 0;
      foreach (Point3d p in points)
      {
        sum += p;
        count++;
      }

      return sum / count;
    }

    /// <summary>A Rhino mesh with one n-gon per face, fanned into triangles and quads.</summary>
    public Mesh ToRhinoMesh()
    {
      var mesh = new Mesh();
      foreach (Point3d p in m_vertices)
      {
        mesh.Vertices.Add(p);
      }

      foreach (int[] f in m_faces)
      {
        var faces = new List<int>();
        if (f.Length == 4)
        {
          faces.Add(mesh.Faces.AddFace(f[0], f[1], f[2], f[3]));
        }
        else
        {
          for (int i = 1; i + 1 < f.Length; i++)
          {
            faces.Add(mesh.Faces.AddFace(f[0], f[i], f[i + 1]));
          }
        }

        mesh.Ngons.AddNgon(MeshNgon.Create(f, faces));
      }

      mesh.Normals.ComputeNormals();
      mesh.FaceNormals.ComputeFaceNormals();
      return mesh;
    }

    /// <summary>One closed outline per face.</summary>
    public Polyline[] ToPolylines()
    {
      return m_faces.Select(f => new Polyline(f.Append(f[0]).Select(v => m_vertices[v]))).ToArray();
    }

    /// <summary>
    /// Builds a polyhedron from polygons whose shared corners have equal coordinates: welds them,
    /// checks that they close a single manifold surface, and orients every face outward. Null
    /// and a reason when they do not.
    /// </summary>
    internal static ConwayMesh FromPolygons(IEnumerable<IList<Point3d>> polygons, out string reason)
    {
      var points = new List<Point3d>();
      var polys = polygons.ToList();
      double size = polys.SelectMany(p => p).Select(p => Math.Max(Math.Abs(p.X), Math.Max(Math.Abs(p.Y), Math.Abs(p.Z)))).DefaultIfEmpty().Max();
      double tolerance = Math.Max(size, 1.0) * 1e-7;
      var index = new Dictionary<(long, long, long), int>();
      var faces = new List<int[]>();
      foreach (IList<Point3d> poly in polys)
      {
        var face = new List<int>();
        foreach (Point3d p in poly)
        {
          var key = ((long)Math.Round(p.X / tolerance), (long)Math.Round(p.Y / tolerance), (long)Math.Round(p.Z / tolerance));
          if (!index.TryGetValue(key, out int v))
          {
            index[key] = v = points.Count;
            points.Add(p);
          }

          if (face.Count == 0 || face[^1] != v)
          {
            face.Add(v);
          }
        }

        if (face.Count > 1 && face[0] == face[^1])
        {
          face.RemoveAt(face.Count - 1);
        }

        if (face.Count >= 3)
        {
          faces.Add(face.ToArray());
        }
      }

      reason = Orient(points, faces);
      return reason == null ? new ConwayMesh(points.ToArray(), faces.ToArray()) : null;
    }

    // Turns faces so that each edge is run once each way and the enclosed volume is positive;
    // returns why that is impossible, or null.
    private static string Orient(List<Point3d> points, List<int[]> faces)
    {
      if (faces.Count < 4)
      {
        return "The mesh has too few faces to enclose a volume.";
      }

      var edges = new Dictionary<(int, int), List<int>>();
      for (int f = 0; f < faces.Count; f++)
      {
        for (int i = 0; i < faces[f].Length; i++)
        {
          int a = faces[f][i], b = faces[f][(i + 1) % faces[f].Length];
          var key = (Math.Min(a, b), Math.Max(a, b));
          if (!edges.TryGetValue(key, out List<int> list))
          {
            edges[key] = list = new List<int>();
          }

          list.Add(a < b ? f : ~f);
        }
      }

      int open = edges.Values.Count(l => l.Count == 1);
      if (open > 0)
      {
        return $"The mesh is not closed: {open} edges have only one face.";
      }

      if (edges.Values.Any(l => l.Count > 2))
      {
        return "The mesh is not manifold: some edges have more than two faces.";
      }

      // Walks across edges from face 0; two faces sharing an edge must run it in opposite
      // directions once turned, or the surface cannot be oriented.
      var flip = new bool?[faces.Count];
      flip[0] = false;
      var queue = new Queue<int>(new[] { 0 });
      int reached = 1;
      while (queue.Count > 0)
      {
        int f = queue.Dequeue();
        int[] face = faces[f];
        for (int i = 0; i < face.Length; i++)
        {
          List<int> pair = edges[(Math.Min(face[i], face[(i + 1) % face.Length]), Math.Max(face[i], face[(i + 1) % face.Length]))];
          int fi = pair[0] == f || pair[0] == ~f ? 0 : 1;
          int g = pair[1 - fi] < 0 ? ~pair[1 - fi] : pair[1 - fi];
          bool forward = (pair[fi] >= 0) != flip[f].Value;
          bool wanted = forward == (pair[1 - fi] >= 0);
          if (flip[g] == null)
          {
            flip[g] = wanted;
            queue.Enqueue(g);
            reached++;
          }
          else if (flip[g] != wanted)
          {
            return "The mesh is not orientable.";
          }
        }
      }

      if (reached < faces.Count)
      {
        return "The mesh has more than one part.";
      }

      double volume = 0;
      for (int f = 0; f < faces.Count; f++)
      {
        if (flip[f].Value)
        {
          Array.Reverse(faces[f]);
        }

        for (int i = 1; i + 1 < faces[f].Length; i++)
        {
          volume += Vector3d.CrossProduct(new Vector3d(points[faces[f][i]]), new Vector3d(points[faces[f][i + 1]])) * new Vector3d(points[faces[f][0]]);
        }
      }

      if (Math.Abs(volume) <= 1e-12 * Math.Pow(points.Max(p => new Vector3d(p).Length), 3))
      {
        return "The mesh encloses no volume.";
      }

      if (volume < 0)
      {
        faces.ForEach(Array.Reverse);
      }

      return null;
    }
  }
}
