using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Key = (char Kind, int A, int B);

namespace PolyhedraCommon.Geometry.Conway
{
  /// <summary>
  /// The primitive Conway operators. Each names its new vertices and faces by keys built from the
  /// old ones and gives every new face as directed edges (flags) on the side of the old face it
  /// lies on; the faces are then closed by following the flags, so orientation carries over.
  /// </summary>
  internal static class ConwayOperators
  {
    public const double KisHeight = 0.1;
    public const double TruncateDepth = 1.0 / 3.0;

    private static Key P(int v) => ('v', v, 0);
    private static Key F(int f) => ('f', f, 0);
    private static Key E(int a, int b) => ('e', Math.Min(a, b), Math.Max(a, b));
    private static Key T(int a, int b) => ('t', a, b);

    public static ConwayMesh Dual(ConwayMesh m)
    {
      var b = new Builder(m);
      for (int f = 0; f < m.FaceCount; f++)
      {
        b.Vertex(F(f), m.Centroid(f));
      }

      foreach (var c in m.Corners())
      {
        b.Edge(P(c.V), F(m.FaceOf(c.W, c.V)), F(c.F));
      }

      return b.ToMesh();
    }

    public static ConwayMesh Ambo(ConwayMesh m)
    {
      var b = new Builder(m);
      foreach (var c in m.Corners())
      {
        b.Vertex(E(c.V, c.W), Point3d.Interpolate(m.Vertices[c.V], m.Vertices[c.W], 0.5));
        b.Edge(F(c.F), E(c.U, c.V), E(c.V, c.W));
        b.Edge(P(c.V), E(c.V, c.W), E(c.U, c.V));
      }

      return b.ToMesh();
    }

    /// <summary>Raises a pyramid on every face (with that many sides, when sides is not 0).</summary>
    public static ConwayMesh Kis(ConwayMesh m, double height, int sides)
    {
      var b = new Builder(m, true);
      Func<int, bool> raised = f => sides == 0 || m.Faces[f].Length == sides;
      for (int f = 0; f < m.FaceCount; f++)
      {
        if (raised(f))
        {
          b.Vertex(F(f), m.Centroid(f) + m.Normal(f) * (height * m.Radius(f)));
        }
      }

      foreach (var c in m.Corners())
      {
        if (raised(c.F))
        {
          b.Loop(('k', c.F, c.V), P(c.V), P(c.W), F(c.F));
        }
        else
        {
          b.Edge(F(c.F), P(c.V), P(c.W));
        }
      }

      return b.ToMesh();
    }

    /// <summary>Cuts every vertex off at the given fraction of each edge.</summary>
    public static ConwayMesh Truncate(ConwayMesh m, double depth)
    {
      var b = new Builder(m);
      foreach (var c in m.Corners())
      {
        b.Vertex(T(c.V, c.W), Point3d.Interpolate(m.Vertices[c.V], m.Vertices[c.W], depth));
        b.Edge(F(c.F), T(c.V, c.U), T(c.V, c.W));
        b.Edge(F(c.F), T(c.V, c.W), T(c.W, c.V));
        b.Edge(P(c.V), T(c.V, c.W), T(c.V, c.U));
      }

      return b.ToMesh();
    }

    // Points a third along every edge, from each end, as gyro, propellor and whirl use them.
    private static Builder Thirds(ConwayMesh m)
    {
      var b = new Builder(m, true);
      foreach (var c in m.Corners())
      {
        b.Vertex(T(c.V, c.W), Point3d.Interpolate(m.Vertices[c.V], m.Vertices[c.W], 1.0 / 3.0));
      }

      return b;
    }

    /// <summary>Every face becomes a ring of pentagons around its centre.</summary>
    public static ConwayMesh Gyro(ConwayMesh m)
    {
      Builder b = Thirds(m);
      foreach (var c in m.Corners())
      {
        b.Vertex(F(c.F), m.Centroid(c.F));
        b.Loop(('g', c.F, c.V), F(c.F), T(c.U, c.V), T(c.V, c.U), P(c.V), T(c.V, c.W));
      }

      return b.ToMesh();
    }

    /// <summary>Every face is turned inside a ring of quadrilaterals.</summary>
    public static ConwayMesh Propellor(ConwayMesh m)
    {
      Builder b = Thirds(m);
      foreach (var c in m.Corners())
      {
        b.Edge(F(c.F), T(c.U, c.V), T(c.V, c.W));
        b.Loop(('p', c.F, c.V), T(c.U, c.V), T(c.V, c.U), P(c.V), T(c.V, c.W));
      }

      return b.ToMesh();
    }

    /// <summary>Every face is turned inside a ring of hexagons.</summary>
    public static ConwayMesh Whirl(ConwayMesh m)
    {
      Builder b = Thirds(m);
      foreach (var c in m.Corners())
      {
        Key inner(int v) => ('c', c.F, v);
        b.Vertex(inner(c.V), Point3d.Interpolate(m.Centroid(c.F), Point3d.Interpolate(m.Vertices[c.V], m.Vertices[c.W], 1.0 / 3.0), 0.5));
        b.Edge(F(c.F), inner(c.U), inner(c.V));
        b.Loop(('w', c.F, c.V), inner(c.U), T(c.U, c.V), T(c.V, c.U), P(c.V), T(c.V, c.W), inner(c.V));
      }

      return b.ToMesh();
    }

    /// <summary>
    /// Every face shrinks toward its centroid by depth and moves outward, and every edge becomes
    /// a hexagon.
    /// </summary>
    public static ConwayMesh Chamfer(ConwayMesh m, double depth)
    {
      var b = new Builder(m, true);
      Point3d center = m.Center;
      foreach (var c in m.Corners())
      {
        Point3d centroid = m.Centroid(c.F);
        Vector3d n = m.Normal(c.F);
        // Lifted so that the hexagon of each edge stays square to the edge midpoint's direction
        // (planar on regular seeds), within twice the face's distance from the centre.
        double lift = new[] { c.U, c.W }.Average(x =>
        {
          Vector3d mid = Point3d.Interpolate(m.Vertices[c.V], m.Vertices[x], 0.5) - center;
          return (m.Vertices[c.V] - centroid) * mid / (n * mid);
        });
        lift = Math.Clamp(double.IsFinite(lift) ? lift : 0, 0, 2 * centroid.DistanceTo(center));
        b.Vertex(('c', c.F, c.V), Point3d.Interpolate(m.Vertices[c.V], centroid, depth) + n * (depth * lift));
        b.Edge(F(c.F), ('c', c.F, c.V), ('c', c.F, c.W));
        b.Edge(E(c.V, c.W), ('c', c.F, c.W), ('c', c.F, c.V));
        b.Edge(E(c.V, c.W), ('c', c.F, c.V), P(c.V));
        b.Edge(E(c.V, c.W), P(c.W), ('c', c.F, c.W));
      }

      return b.ToMesh();
    }

    /// <summary>
    /// A shell: each face keeps a frame of the given inset, opened into a tunnel to an inner
    /// surface, the outer one scaled by (1 - thickness) about the centre.
    /// </summary>
    public static ConwayMesh Hollow(ConwayMesh m, double inset, double thickness)
    {
      var b = new Builder(m, true);
      Point3d center = m.Center;
      Func<Point3d, Point3d> inner = p => Point3d.Interpolate(center, p, 1 - thickness);
      foreach (var c in m.Corners())
      {
        Point3d p = Point3d.Interpolate(m.Vertices[c.V], m.Centroid(c.F), inset);
        b.Vertex(('d', c.V, 0), inner(m.Vertices[c.V]));
        b.Vertex(('i', c.F, c.V), p);
        b.Vertex(('j', c.F, c.V), inner(p));
        b.Loop(('a', c.F, c.V), P(c.V), P(c.W), ('i', c.F, c.W), ('i', c.F, c.V));
        b.Loop(('b', c.F, c.V), ('i', c.F, c.V), ('i', c.F, c.W), ('j', c.F, c.W), ('j', c.F, c.V));
        b.Loop(('c', c.F, c.V), ('j', c.F, c.V), ('j', c.F, c.W), ('d', c.W, 0), ('d', c.V, 0));
      }

      return b.ToMesh();
    }

    /// <summary>The mirror image in the YZ plane, faces turned to stay outward.</summary>
    public static ConwayMesh Reflect(ConwayMesh m)
    {
      return new ConwayMesh(m.Vertices.Select(p => new Point3d(-p.X, p.Y, p.Z)).ToArray(), m.Faces.Select(f => f.Reverse().ToArray()).ToArray());
    }

    /// <summary>Collects named vertices and the flags of named faces, then closes the faces.</summary>
    private sealed class Builder
    {
      private readonly Dictionary<Key, int> m_index = new Dictionary<Key, int>();
      private readonly List<Point3d> m_points = new List<Point3d>();
      private readonly Dictionary<Key, Dictionary<Key, Key>> m_faces = new Dictionary<Key, Dictionary<Key, Key>>();
      private readonly List<Dictionary<Key, Key>> m_order = new List<Dictionary<Key, Key>>();

      public Builder(ConwayMesh m, bool keepVertices = false)
      {
        for (int v = 0; keepVertices && v < m.VertexCount; v++)
        {
          Vertex(P(v), m.Vertices[v]);
        }
      }

      public void Vertex(Key key, Point3d point)
      {
        if (m_index.TryAdd(key, m_points.Count))
        {
          m_points.Add(point);
        }
      }

      public void Edge(Key face, Key from, Key to)
      {
        if (!m_faces.TryGetValue(face, out Dictionary<Key, Key> flags))
        {
          m_faces[face] = flags = new Dictionary<Key, Key>();
          m_order.Add(flags);
        }

        if (!flags.TryAdd(from, to))
        {
          throw new InvalidOperationException(NotManifold);
        }
      }

      public void Loop(Key face, params Key[] keys)
      {
        for (int i = 0; i < keys.Length; i++)
        {
          Edge(face, keys[i], keys[(i + 1) % keys.Length]);
        }
      }

      public ConwayMesh ToMesh()
      {
        var faces = new int[m_order.Count][];
        for (int f = 0; f < faces.Length; f++)
        {
          Dictionary<Key, Key> flags = m_order[f];
          var loop = new List<int>();
          Key start = flags.Keys.First(), key = start;
          do
          {
            loop.Add(m_index[key]);
            if (!flags.TryGetValue(key, out key) || loop.Count > flags.Count)
            {
              throw new InvalidOperationException(NotManifold);
            }
          }
          while (key != start);

          if (loop.Count != flags.Count)
          {
            throw new InvalidOperationException(NotManifold);
          }

          faces[f] = loop.ToArray();
        }

        return new ConwayMesh(m_points.ToArray(), faces);
      }

      private const string NotManifold = "The operator does not apply to this seed: its faces do not form a closed manifold polyhedron.";
    }
  }
}
