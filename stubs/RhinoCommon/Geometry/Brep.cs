// Stand-in for the Rhino SDK (RhinoCommon), written for this project: Rhino can't be had here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
  /// <summary>
  /// A boundary representation made of planar faces, each bounded by one closed polygon over the
  /// brep's shared vertices; faces that share two vertices in a row share that edge.
  /// </summary>
  public class Brep : GeometryBase
  {
    internal readonly List<Point3d> m_vertices = new List<Point3d>();
    internal readonly List<BrepFace> m_faces = new List<BrepFace>();

    public BrepFaceList Faces => new BrepFaceList(m_faces);

    public override bool IsValid => m_faces.Count > 0 && m_vertices.All(p => p.IsValid) && m_faces.All(f => f.m_loop.Distinct().Count() >= 3);

    /// <summary>True when every edge is shared by exactly two faces.</summary>
    public bool IsSolid => m_faces.Count > 0 && EdgeFaces().Values.All(faces => faces.Count == 2);

    /// <summary>The faces on each edge, keyed by its vertex indices (lower first).</summary>
    private Dictionary<(int, int), List<int>> EdgeFaces()
    {
      var edges = new Dictionary<(int, int), List<int>>();
      for (int f = 0; f < m_faces.Count; f++)
      {
        int[] loop = m_faces[f].m_loop;
        for (int k = 0; k < loop.Length; k++)
        {
          int a = loop[k], b = loop[(k + 1) % loop.Length];
          var key = (Math.Min(a, b), Math.Max(a, b));
          if (!edges.TryGetValue(key, out var faces)) edges.Add(key, faces = new List<int>());
          faces.Add(f);
        }
      }
      return edges;
    }

    /// <summary>One single-face brep per closed planar curve; null when none qualifies.</summary>
    public static Brep[] CreatePlanarBreps(IEnumerable<Curve> inputLoops, double tolerance)
    {
      var breps = new List<Brep>();
      foreach (Curve curve in inputLoops)
      {
        if (curve != null && curve.IsClosed && curve.TryGetPolyline(out Polyline polyline)) AddPlanarFace(breps, polyline, tolerance);
      }
      return breps.Count > 0 ? breps.ToArray() : null;
    }

    public static Brep[] CreatePlanarBreps(Curve inputLoop, double tolerance) { return CreatePlanarBreps(new[] { inputLoop }, tolerance); }

    /// <summary>Adds a one-face brep for the closed polyline when its points lie on one plane within the tolerance.</summary>
    private static void AddPlanarFace(List<Brep> breps, Polyline polyline, double tolerance)
    {
      var points = polyline.Take(polyline.Count - 1).ToList();
      Vector3d normal = Vector3d.Zero;
      for (int i = 0; i < points.Count; i++) normal += Vector3d.CrossProduct(new Vector3d(points[i]), new Vector3d(points[(i + 1) % points.Count]));
      if (points.Count < 3 || !normal.Unitize()) return;
      if (points.Any(p => Math.Abs((p - points[0]) * normal) > tolerance)) return;
      var brep = new Brep();
      brep.AddFace(points, tolerance);
      if (brep.IsValid) breps.Add(brep);
    }

    /// <summary>Adds a face over the points, reusing vertices within the tolerance and dropping repeats in a row.</summary>
    private BrepFace AddFace(IEnumerable<Point3d> points, double tolerance)
    {
      var loop = new List<int>();
      foreach (Point3d p in points)
      {
        int index = m_vertices.FindIndex(v => v.DistanceTo(p) <= tolerance);
        if (index < 0) { index = m_vertices.Count; m_vertices.Add(p); }
        if (loop.Count == 0 || loop[loop.Count - 1] != index) loop.Add(index);
      }
      while (loop.Count > 1 && loop[0] == loop[loop.Count - 1]) loop.RemoveAt(loop.Count - 1);
      var face = new BrepFace(this, loop.ToArray());
      m_faces.Add(face);
      return face;
    }

    /// <summary>Joins breps that share edges (vertices within the tolerance) into one brep per connected group.</summary>
    public static Brep[] JoinBreps(IEnumerable<Brep> brepsToJoin, double tolerance)
    {
      var all = new Brep();
      var owner = new List<int>();
      var inputs = brepsToJoin.Where(b => b != null).ToList();
      for (int b = 0; b < inputs.Count; b++)
      {
        foreach (BrepFace face in inputs[b].m_faces)
        {
          all.AddFace(face.m_loop.Select(v => inputs[b].m_vertices[v]), tolerance).PerFaceColor = face.PerFaceColor;
          owner.Add(b);
        }
      }
      var parent = Enumerable.Range(0, all.m_faces.Count).ToArray();
      int Find(int f) => parent[f] == f ? f : parent[f] = Find(parent[f]);
      foreach (List<int> faces in all.EdgeFaces().Values) foreach (int f in faces) parent[Find(f)] = Find(faces[0]);
      for (int f = 1; f < owner.Count; f++) if (owner[f] == owner[f - 1]) parent[Find(f)] = Find(f - 1);
      return Enumerable.Range(0, all.m_faces.Count).GroupBy(Find).Select(group =>
      {
        var brep = new Brep();
        foreach (int f in group) brep.AddFace(all.m_faces[f].m_loop.Select(v => all.m_vertices[v]), 0.0).PerFaceColor = all.m_faces[f].PerFaceColor;
        return brep;
      }).ToArray();
    }

    public override bool Transform(Transform xform)
    {
      for (int i = 0; i < m_vertices.Count; i++) m_vertices[i] = xform * m_vertices[i];
      return xform.IsValid;
    }

    public override BoundingBox GetBoundingBox(bool accurate) { return new BoundingBox(m_vertices); }

    public override GeometryBase Duplicate()
    {
      var copy = new Brep();
      copy.m_vertices.AddRange(m_vertices);
      copy.m_faces.AddRange(m_faces.Select(f => new BrepFace(copy, f.m_loop) { PerFaceColor = f.PerFaceColor }));
      return copy;
    }
  }

  public class BrepFace
  {
    internal readonly int[] m_loop;
    private readonly Brep m_brep;

    internal BrepFace(Brep brep, int[] loop)
    {
      m_brep = brep;
      m_loop = loop;
    }

    public BrepLoop OuterLoop => new BrepLoop(this);
    public Color PerFaceColor { get; set; }

    /// <summary>The face's own vertices as a closed polyline.</summary>
    internal Polyline Boundary => new Polyline(m_loop.Append(m_loop[0]).Select(v => m_brep.m_vertices[v]));
  }

  public class BrepLoop
  {
    private readonly BrepFace m_face;

    internal BrepLoop(BrepFace face) { m_face = face; }

    public BrepTrimList Trims => new BrepTrimList(m_face.m_loop.Length);
    public Curve To3dCurve() { return new PolylineCurve(m_face.Boundary); }
  }
}

namespace Rhino.Geometry.Collections
{
  public class BrepFaceList : ReadOnlyCollection<BrepFace>
  {
    internal BrepFaceList(IList<BrepFace> faces) : base(faces) { }
  }

  /// <summary>The trims of a loop: one per side of the face's polygon.</summary>
  public class BrepTrimList
  {
    internal BrepTrimList(int count) { Count = count; }

    public int Count { get; }
  }
}
