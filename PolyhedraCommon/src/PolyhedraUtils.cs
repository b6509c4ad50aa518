using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;

namespace PolyhedraCommon
{
  /// <summary>
  /// Convex hulls, meshes and curves from closed face outlines, unitizing and logical name order,
  /// shared by the plug-ins and the catalogue.
  /// </summary>
  public static class PolyhedraUtils
  {
    /// <summary>
    /// The convex hull of the points as one mesh, each planar face one quad or n-gon; null when the
    /// points span no volume.
    /// </summary>
    public static Mesh MeshFromConvexHull(IEnumerable<Point3d> points)
    {
      return MeshFromConvexHull(points, out _);
    }

    /// <summary>
    /// As above, with one closed polyline per hull face; both are null on failure.
    /// </summary>
    public static Mesh MeshFromConvexHull(IEnumerable<Point3d> points, out Polyline[] faces)
    {
      faces = PolylinesFromConvexHull(points);
      // Hull vertices are the input points themselves, so shared corners match exactly.
      var mesh = faces is null ? null : MeshFromClosedPolylines(faces, 0.0);
      if (mesh is null)
      {
        faces = null;
      }
      return mesh;
    }

    /// <summary>
    /// QuickHull: one closed polyline per hull face, counter-clockwise seen from outside, coplanar
    /// neighbouring triangles merged into one polygon. Duplicate, interior and edge points are
    /// dropped. Null for fewer than four distinct points or when all lie on one plane.
    /// </summary>
    public static Polyline[] PolylinesFromConvexHull(IEnumerable<Point3d> points)
    {
      var unique = points?.Where(p => p.IsValid).Distinct().ToArray();
      if (unique is null || unique.Length < 4)
      {
        return null;
      }
      var loops = new QuickHull(unique).Build();
      return loops?.Select(loop => new Polyline(loop.Append(loop[0]).Select(i => unique[i]))).ToArray();
    }

    /// <summary>
    /// One mesh from closed face outlines, corners closer than the tolerance merged; each outline
    /// becomes one triangle, one quad, or an n-gon of triangles. Null when no face can be made.
    /// </summary>
    public static Mesh MeshFromClosedPolylines(IEnumerable<Polyline> polylines, double tolerance)
    {
      if (polylines is null)
      {
        return null;
      }
      tolerance = Math.Max(tolerance, 0.0);
      double cell = Math.Max(tolerance, RhinoMath.SqrtEpsilon);
      var vertices = new List<Point3d>();
      var grid = new Dictionary<(long, long, long), List<int>>();
      (long, long, long) Key(Point3d p, int dx, int dy, int dz) =>
        ((long)Math.Floor(p.X / cell) + dx, (long)Math.Floor(p.Y / cell) + dy, (long)Math.Floor(p.Z / cell) + dz);

      int Weld(Point3d p)
      {
        for (int n = 0; n < 27; n++)
        {
          if (grid.TryGetValue(Key(p, n % 3 - 1, n / 3 % 3 - 1, n / 9 - 1), out var found))
          {
            foreach (int i in found)
            {
              if (vertices[i].DistanceTo(p) <= tolerance)
              {
                return i;
              }
            }
          }
        }
        var key = Key(p, 0, 0, 0);
        if (!grid.TryGetValue(key, out var list))
        {
          grid[key] = list = new List<int>();
        }
        list.Add(vertices.Count);
        vertices.Add(p);
        return vertices.Count - 1;
      }

      var loops = new List<int[]>();
      foreach (var polyline in polylines)
      {
        if (polyline is null || polyline.Count < 3)
        {
          continue;
        }
        var loop = new List<int>();
        foreach (var point in polyline)
        {
          int index = Weld(point);
          if (loop.Count == 0 || loop[loop.Count - 1] != index)
          {
            loop.Add(index);
          }
        }
        if (loop.Count > 1 && loop[0] == loop[loop.Count - 1])
        {
          loop.RemoveAt(loop.Count - 1);
        }
        if (loop.Count >= 3)
        {
          loops.Add(loop.ToArray());
        }
      }
      if (loops.Count == 0)
      {
        return null;
      }

      var mesh = new Mesh();
      foreach (var vertex in vertices)
      {
        mesh.Vertices.Add(vertex);
      }
      foreach (var loop in loops)
      {
        if (loop.Length == 3)
        {
          mesh.Faces.AddFace(loop[0], loop[1], loop[2]);
          continue;
        }
        if (loop.Length == 4)
        {
          mesh.Faces.AddFace(loop[0], loop[1], loop[2], loop[3]);
          continue;
        }
        // The faces are convex, so a fan from the first corner covers each one.
        var faces = new List<int>();
        for (int i = 1; i + 1 < loop.Length; i++)
        {
          faces.Add(mesh.Faces.AddFace(loop[0], loop[i], loop[i + 1]));
        }
        mesh.Ngons.AddNgon(MeshNgon.Create(loop, faces));
      }
      mesh.Normals.ComputeNormals();
      return mesh;
    }

    /// <summary>
    /// One mesh per closed outline (a single face or a single n-gon); outlines that make no face
    /// are skipped. Never null.
    /// </summary>
    public static Mesh[] MeshFacesFromClosedPolylines(IEnumerable<Polyline> polylines, double tolerance)
    {
      return polylines?.Select(p => MeshFromClosedPolylines(new[] { p }, tolerance)).Where(m => m != null).ToArray() ?? Array.Empty<Mesh>();
    }

    /// <summary>
    /// One closed polyline curve per outline, closed when its ends are farther apart than the
    /// tolerance. Never null.
    /// </summary>
    public static PolylineCurve[] CurvesFromClosedPolylines(IEnumerable<Polyline> polylines, double tolerance)
    {
      return polylines?
        .Where(p => p != null && p.Count >= 3)
        .Select(p => new PolylineCurve(p.First.DistanceTo(p.Last) <= tolerance ? p : p.Append(p.First)))
        .ToArray() ?? Array.Empty<PolylineCurve>();
    }

    /// <summary>
    /// Moves the mesh in place so its bounding box centre is at the origin, and scales it so its
    /// farthest vertex is at distance 1; false for an empty or single-point mesh.
    /// </summary>
    public static bool UnitizeMesh(Mesh mesh)
    {
      return mesh != null && UnitizeTransform(mesh.Vertices.ToPoint3dArray(), out var xform) && mesh.Transform(xform);
    }

    /// <summary>
    /// As UnitizeMesh, for the polylines together, so outlines and their mesh match.
    /// </summary>
    public static bool UnitizePolylines(Polyline[] polylines)
    {
      var lines = polylines?.Where(p => p != null).ToArray() ?? Array.Empty<Polyline>();
      if (!UnitizeTransform(lines.SelectMany(p => p), out var xform))
      {
        return false;
      }
      foreach (var polyline in lines)
      {
        polyline.Transform(xform);
      }
      return true;
    }

    private static bool UnitizeTransform(IEnumerable<Point3d> points, out Transform xform)
    {
      var list = points.ToList();
      xform = Transform.Identity;
      if (list.Count == 0)
      {
        return false;
      }
      var center = new BoundingBox(list).Center;
      double radius = list.Max(p => p.DistanceTo(center));
      if (!(radius > RhinoMath.ZeroTolerance))
      {
        return false;
      }
      xform = Transform.Scale(Point3d.Origin, 1.0 / radius) * Transform.Translation(Point3d.Origin - center);
      return true;
    }

    /// <summary>
    /// Logical order as a file list shows it: runs of digits compare by value ("J9" before "J10"),
    /// other characters case-insensitively; null sorts first. Returns -1, 0 or 1.
    /// </summary>
    public static int StrCmpLogicalW(string a, string b)
    {
      if (a is null || b is null)
      {
        return (a is null ? 0 : 1) - (b is null ? 0 : 1);
      }
      int i = 0, j = 0;
      while (i < a.Length && j < b.Length)
      {
        int c;
        if (char.IsAsciiDigit(a[i]) && char.IsAsciiDigit(b[j]))
        {
          int si = i, sj = j;
          while (i < a.Length && char.IsAsciiDigit(a[i])) i++;
          while (j < b.Length && char.IsAsciiDigit(b[j])) j++;
          string x = a.Substring(si, i - si).TrimStart('0'), y = b.Substring(sj, j - sj).TrimStart('0');
          c = x.Length != y.Length ? x.Length - y.Length : string.CompareOrdinal(x, y);
        }
        else
        {
          c = char.ToUpperInvariant(a[i++]).CompareTo(char.ToUpperInvariant(b[j++]));
        }
        if (c != 0)
        {
          return Math.Sign(c);
        }
      }
      return Math.Sign((a.Length - i) - (b.Length - j));
    }

    /// <summary>
    /// Incremental 3-D QuickHull over triangles with conflict lists; Build returns each planar hull
    /// face as a loop of point indices, or null when the points span no volume.
    /// </summary>
    private sealed class QuickHull
    {
      private sealed class Face
      {
        public int[] V;
        public Vector3d Normal;
        public double Offset, Area;
        public List<int> Outside = new List<int>();
        public bool Dead;
      }

      private readonly Point3d[] m_points;
      private readonly List<Face> m_faces = new List<Face>();
      // Directed edge (a, b) to the face that has it; the neighbour across it owns (b, a).
      private readonly Dictionary<(int, int), int> m_edges = new Dictionary<(int, int), int>();
      private readonly double m_epsilon, m_tolerance;

      public QuickHull(Point3d[] points)
      {
        m_points = points;
        var box = new BoundingBox(points);
        double size = (box.Max - box.Min).Length;
        m_epsilon = 1e-11 * points.Max(p => Math.Abs(p.X) + Math.Abs(p.Y) + Math.Abs(p.Z)) + 1e-13 * size;
        // Coplanar merge tolerance: well above 6-decimal rounding of data near unit size.
        m_tolerance = 1e-5 * size;
      }

      private double Distance(Face face, int point)
      {
        return face.Normal * (m_points[point] - Point3d.Origin) - face.Offset;
      }

      private int AddFace(int a, int b, int c)
      {
        var normal = Vector3d.CrossProduct(m_points[b] - m_points[a], m_points[c] - m_points[a]);
        var face = new Face { V = new[] { a, b, c }, Area = normal.Length };
        normal.Unitize();
        face.Normal = normal;
        face.Offset = normal * (m_points[a] - Point3d.Origin);
        m_faces.Add(face);
        for (int e = 0; e < 3; e++)
        {
          m_edges[(face.V[e], face.V[(e + 1) % 3])] = m_faces.Count - 1;
        }
        return m_faces.Count - 1;
      }

      private int Neighbour(int[] v, int e)
      {
        return m_edges.TryGetValue((v[(e + 1) % 3], v[e]), out int g) ? g : -1;
      }

      private static double LineDistance(Point3d p, Point3d a, Point3d b)
      {
        var d = b - a;
        return Vector3d.CrossProduct(p - a, d).Length / d.Length;
      }

      private void Assign(IEnumerable<int> points, IList<int> faces)
      {
        foreach (int p in points)
        {
          var face = faces.Select(f => m_faces[f]).FirstOrDefault(f => Distance(f, p) > m_epsilon);
          face?.Outside.Add(p);
        }
      }

      public List<int[]> Build()
      {
        var all = Enumerable.Range(0, m_points.Length).ToArray();
        int i0 = all.MaxBy(i => -m_points[i].X);
        int i1 = all.MaxBy(i => m_points[i].DistanceTo(m_points[i0]));
        int i2 = all.MaxBy(i => LineDistance(m_points[i], m_points[i0], m_points[i1]));
        if (LineDistance(m_points[i2], m_points[i0], m_points[i1]) <= m_epsilon)
        {
          return null;
        }
        AddFace(i0, i1, i2);
        int i3 = all.MaxBy(i => Math.Abs(Distance(m_faces[0], i)));
        double height = Distance(m_faces[0], i3);
        if (Math.Abs(height) <= m_epsilon * 10)
        {
          return null;
        }
        if (height > 0)
        {
          // The base must face away from the fourth corner.
          m_faces.Clear();
          m_edges.Clear();
          (i1, i2) = (i2, i1);
          AddFace(i0, i1, i2);
        }
        AddFace(i1, i0, i3);
        AddFace(i2, i1, i3);
        AddFace(i0, i2, i3);
        Assign(all.Where(i => i != i0 && i != i1 && i != i2 && i != i3), new[] { 0, 1, 2, 3 });

        for (int fi = 0; fi < m_faces.Count; fi++)
        {
          var face = m_faces[fi];
          if (face.Dead || face.Outside.Count == 0)
          {
            continue;
          }
          int apex = face.Outside.MaxBy(p => Distance(face, p));
          // Faces seen from the apex form one patch; its border (the horizon) is kept.
          var visible = new List<int> { fi };
          var horizon = new List<(int, int)>();
          face.Dead = true;
          for (int k = 0; k < visible.Count; k++)
          {
            var v = m_faces[visible[k]].V;
            for (int e = 0; e < 3; e++)
            {
              int a = v[e], b = v[(e + 1) % 3];
              int g = Neighbour(v, e);
              if (g < 0)
              {
                return null;
              }
              var other = m_faces[g];
              if (other.Dead)
              {
                continue;
              }
              // A neighbour in the apex's plane goes too, so no new triangle is flat.
              if (Distance(other, apex) > -m_epsilon)
              {
                other.Dead = true;
                visible.Add(g);
              }
              else
              {
                horizon.Add((a, b));
              }
            }
          }
          var orphans = new List<int>();
          foreach (int g in visible)
          {
            var dead = m_faces[g];
            orphans.AddRange(dead.Outside.Where(p => p != apex));
            dead.Outside.Clear();
            for (int e = 0; e < 3; e++)
            {
              m_edges.Remove((dead.V[e], dead.V[(e + 1) % 3]));
            }
          }
          Assign(orphans, horizon.Select(h => AddFace(h.Item1, h.Item2, apex)).ToList());
        }
        return MergeCoplanar();
      }

      /// <summary>
      /// Grows each face from its largest triangle over neighbours whose corners lie on that
      /// triangle's plane, then walks the border; corners on a straight border are dropped.
      /// </summary>
      private List<int[]> MergeCoplanar()
      {
        var region = new int[m_faces.Count];
        Array.Fill(region, -1);
        var loops = new List<int[]>();
        var seeds = Enumerable.Range(0, m_faces.Count).Where(f => !m_faces[f].Dead).OrderByDescending(f => m_faces[f].Area);
        foreach (int seed in seeds)
        {
          if (region[seed] >= 0)
          {
            continue;
          }
          var plane = m_faces[seed];
          var members = new List<int> { seed };
          region[seed] = seed;
          var next = new Dictionary<int, int>();
          for (int k = 0; k < members.Count; k++)
          {
            var v = m_faces[members[k]].V;
            for (int e = 0; e < 3; e++)
            {
              int g = Neighbour(v, e);
              if (g < 0)
              {
                return null;
              }
              var other = m_faces[g];
              if (region[g] < 0 && other.Normal * plane.Normal > 0 && other.V.All(p => Math.Abs(Distance(plane, p)) <= m_tolerance))
              {
                region[g] = seed;
                members.Add(g);
              }
            }
          }
          foreach (int m in members)
          {
            var v = m_faces[m].V;
            for (int e = 0; e < 3; e++)
            {
              if (region[Neighbour(v, e)] != seed)
              {
                next[v[e]] = v[(e + 1) % 3];
              }
            }
          }
          var loop = new List<int>();
          for (int p = next.Keys.First(); loop.Count <= next.Count && (loop.Count == 0 || p != loop[0]);)
          {
            loop.Add(p);
            if (!next.TryGetValue(p, out p))
            {
              return null;
            }
          }
          int n = loop.Count;
          var corners = loop.Where((p, i) =>
            LineDistance(m_points[p], m_points[loop[(i + n - 1) % n]], m_points[loop[(i + 1) % n]]) > m_tolerance).ToArray();
          if (corners.Length >= 3)
          {
            loops.Add(corners);
          }
        }
        return loops;
      }
    }
  }
}
