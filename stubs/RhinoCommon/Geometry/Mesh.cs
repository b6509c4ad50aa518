// Stand-in for the Rhino SDK (RhinoCommon), written for this project: Rhino can't be had here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
  /// <summary>A triangle (C == D) or quad face given by vertex indices.</summary>
  public struct MeshFace
  {
    public MeshFace(int a, int b, int c) : this(a, b, c, c) { }
    public MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }

    public int A { get; set; }
    public int B { get; set; }
    public int C { get; set; }
    public int D { get; set; }
    public bool IsTriangle => C == D;
    public bool IsQuad => C != D;

    /// <summary>The distinct corners in order: three for a triangle, four for a quad.</summary>
    internal int[] Corners => IsTriangle ? new[] { A, B, C } : new[] { A, B, C, D };

    public override string ToString() { return IsTriangle ? $"T({A},{B},{C})" : $"Q({A},{B},{C},{D})"; }
  }

  /// <summary>A polygon made of mesh faces, with its outer boundary as vertex indices in order.</summary>
  public class MeshNgon
  {
    private readonly uint[] m_boundary;
    private readonly uint[] m_faces;

    private MeshNgon(uint[] boundary, uint[] faces) { m_boundary = boundary; m_faces = faces; }

    public static MeshNgon Create(IList<int> vertexIndexList, IList<int> faceIndexList)
    {
      if (vertexIndexList is null || faceIndexList is null || vertexIndexList.Count < 3 || faceIndexList.Count < 1) return null;
      return new MeshNgon(vertexIndexList.Select(i => (uint)i).ToArray(), faceIndexList.Select(i => (uint)i).ToArray());
    }

    public int BoundaryVertexCount => m_boundary.Length;
    public uint[] BoundaryVertexIndexList() { return (uint[])m_boundary.Clone(); }
    public uint[] FaceIndexList() { return (uint[])m_faces.Clone(); }
  }

  /// <summary>A polygon mesh: vertices (kept in double precision), faces, n-gons, normals and colours.</summary>
  public class Mesh : GeometryBase
  {
    internal readonly List<Point3d> m_points = new List<Point3d>();
    internal readonly List<MeshFace> m_faces = new List<MeshFace>();
    internal readonly List<MeshNgon> m_ngons = new List<MeshNgon>();
    internal readonly List<Vector3f> m_normals = new List<Vector3f>();
    internal readonly List<Vector3f> m_faceNormals = new List<Vector3f>();
    internal readonly List<Color> m_colors = new List<Color>();
    private MeshTopology m_topology;

    public Mesh()
    {
      Vertices = new MeshVertexList(this);
      Faces = new MeshFaceList(this);
      Ngons = new MeshNgonList(this);
      Normals = new MeshVertexNormalList(this);
      FaceNormals = new MeshFaceNormalList(this);
      VertexColors = new MeshVertexColorList(this);
    }

    public MeshVertexList Vertices { get; }
    public MeshFaceList Faces { get; }
    public MeshNgonList Ngons { get; }
    public MeshVertexNormalList Normals { get; }
    public MeshFaceNormalList FaceNormals { get; }
    public MeshVertexColorList VertexColors { get; }
    public MeshTopologyEdgeList TopologyEdges => new MeshTopologyEdgeList(Topology);

    internal MeshTopology Topology => m_topology ??= new MeshTopology(this);
    internal void Changed() { m_topology = null; }

    /// <summary>Valid vertices, and faces whose corners are distinct vertices of the mesh.</summary>
    public override bool IsValid
    {
      get
      {
        int n = m_points.Count;
        return m_faces.Count > 0 && m_points.All(p => p.IsValid)
          && m_faces.All(f => f.Corners.All(v => v >= 0 && v < n) && f.Corners.Distinct().Count() == f.Corners.Length);
      }
    }

    /// <summary>True when every topological edge is shared by exactly two faces.</summary>
    public bool IsClosed => m_faces.Count > 0 && Topology.EdgeFaces.All(faces => faces.Count == 2);

    /// <summary>The face's normal (unit, or as long as twice its area): the cross product of its diagonals.</summary>
    internal Vector3d FaceNormal(int faceIndex, bool unit = false)
    {
      MeshFace f = m_faces[faceIndex];
      Vector3d n = Vector3d.CrossProduct(m_points[f.C] - m_points[f.A], m_points[f.D] - m_points[f.B]);
      if (unit) n.Unitize();
      return n;
    }

    /// <summary>Every n-gon, and every face that belongs to none as a one-face n-gon, in face order.</summary>
    public IEnumerable<MeshNgon> GetNgonAndFacesEnumerable()
    {
      var ngonOfFace = new Dictionary<int, int>();
      for (int i = 0; i < m_ngons.Count; i++) foreach (uint f in m_ngons[i].FaceIndexList()) ngonOfFace.TryAdd((int)f, i);
      var seen = new HashSet<int>();
      for (int f = 0; f < m_faces.Count; f++)
      {
        if (!ngonOfFace.TryGetValue(f, out int n)) yield return MeshNgon.Create(m_faces[f].Corners, new[] { f });
        else if (seen.Add(n)) yield return m_ngons[n];
      }
    }

    public int GetNgonAndFacesCount() { return GetNgonAndFacesEnumerable().Count(); }

    /// <summary>Moves the vertices and recomputes the normals the mesh had.</summary>
    public override bool Transform(Transform xform)
    {
      if (!xform.IsValid) return false;
      for (int i = 0; i < m_points.Count; i++) m_points[i] = xform * m_points[i];
      Changed();
      // Any normals the mesh held are replaced by fresh unit normals computed from the moved
      // faces, so normals set by hand are lost; RhinoCommon instead transforms the normals already
      // stored.
      if (m_faceNormals.Count > 0) FaceNormals.ComputeFaceNormals();
      if (m_normals.Count > 0) Normals.ComputeNormals();
      return true;
    }

    public override BoundingBox GetBoundingBox(bool accurate) { return new BoundingBox(m_points); }

    public override GeometryBase Duplicate()
    {
      var copy = new Mesh();
      copy.m_points.AddRange(m_points);
      copy.m_faces.AddRange(m_faces);
      copy.m_ngons.AddRange(m_ngons);
      copy.m_normals.AddRange(m_normals);
      copy.m_faceNormals.AddRange(m_faceNormals);
      copy.m_colors.AddRange(m_colors);
      return copy;
    }
  }

  /// <summary>Vertices grouped by position, and the edges between those groups with the faces using each.</summary>
  internal class MeshTopology
  {
    public readonly List<Point3d> Points = new List<Point3d>();
    public readonly List<(int I, int J)> Edges = new List<(int, int)>();
    /// <summary>
    /// IsClosed requires every list here to hold exactly two faces, so an edge used by three faces
    /// leaves the mesh open in this stub, whereas RhinoCommon's Mesh.IsClosed asks only for two or
    /// more faces per edge.
    /// </summary>
    public readonly List<List<int>> EdgeFaces = new List<List<int>>();

    public MeshTopology(Mesh mesh)
    {
      var byPosition = new Dictionary<Point3d, int>();
      var topologyIndex = new int[mesh.m_points.Count];
      for (int i = 0; i < topologyIndex.Length; i++)
      {
        if (!byPosition.TryGetValue(mesh.m_points[i], out topologyIndex[i]))
        {
          byPosition.Add(mesh.m_points[i], topologyIndex[i] = Points.Count);
          Points.Add(mesh.m_points[i]);
        }
      }
      var edgeIndex = new Dictionary<(int, int), int>();
      for (int f = 0; f < mesh.m_faces.Count; f++)
      {
        int[] corners = mesh.m_faces[f].Corners;
        for (int k = 0; k < corners.Length; k++)
        {
          int a = topologyIndex[corners[k]], b = topologyIndex[corners[(k + 1) % corners.Length]];
          if (a == b) continue;
          var key = (Math.Min(a, b), Math.Max(a, b));
          if (!edgeIndex.TryGetValue(key, out int e))
          {
            edgeIndex.Add(key, e = Edges.Count);
            Edges.Add(key);
            EdgeFaces.Add(new List<int>());
          }
          if (!EdgeFaces[e].Contains(f)) EdgeFaces[e].Add(f);
        }
      }
    }
  }
}

namespace Rhino.Geometry.Collections
{
  /// <summary>A live view of one of a mesh's per-element lists.</summary>
  public abstract class MeshElementList<T> : IEnumerable<T>
  {
    protected readonly Mesh m_mesh;
    private readonly List<T> m_items;

    internal MeshElementList(Mesh mesh, List<T> items)
    {
      m_mesh = mesh;
      m_items = items;
    }

    public int Count => m_items.Count;
    /// <summary>
    /// Read-only here. In RhinoCommon the face, vertex-normal and vertex-colour lists can also be
    /// written through their indexers, so code that replaces one element in place does not compile
    /// against this stub.
    /// </summary>
    public T this[int index] => m_items[index];

    protected int Add(T item)
    {
      m_items.Add(item);
      m_mesh.Changed();
      return m_items.Count - 1;
    }

    public IEnumerator<T> GetEnumerator() { return m_items.GetEnumerator(); }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
  }

  /// <summary>The vertices, kept in double precision and read as single-precision points.</summary>
  public class MeshVertexList : IEnumerable<Point3f>
  {
    private readonly Mesh m_mesh;
    internal MeshVertexList(Mesh mesh) { m_mesh = mesh; }

    public int Count => m_mesh.m_points.Count;
    /// <summary>
    /// Read-only here, unlike RhinoCommon's vertex list, whose indexer also sets a vertex.
    /// </summary>
    public Point3f this[int index] => (Point3f)m_mesh.m_points[index];

    public int Add(Point3d vertex)
    {
      m_mesh.m_points.Add(vertex);
      m_mesh.Changed();
      return m_mesh.m_points.Count - 1;
    }

    public int Add(double x, double y, double z) { return Add(new Point3d(x, y, z)); }
    public Point3d Point3dAt(int index) { return m_mesh.m_points[index]; }
    public Point3d[] ToPoint3dArray() { return m_mesh.m_points.ToArray(); }

    public IEnumerator<Point3f> GetEnumerator() { return m_mesh.m_points.Select(p => (Point3f)p).GetEnumerator(); }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
  }

  public class MeshFaceList : MeshElementList<MeshFace>
  {
    internal MeshFaceList(Mesh mesh) : base(mesh, mesh.m_faces) { }

    public int QuadCount => this.Count(f => f.IsQuad);
    public int AddFace(int vertex1, int vertex2, int vertex3) { return Add(new MeshFace(vertex1, vertex2, vertex3)); }
    public int AddFace(int vertex1, int vertex2, int vertex3, int vertex4) { return Add(new MeshFace(vertex1, vertex2, vertex3, vertex4)); }
  }

  public class MeshNgonList : MeshElementList<MeshNgon>
  {
    internal MeshNgonList(Mesh mesh) : base(mesh, mesh.m_ngons) { }

    public int AddNgon(MeshNgon ngon) { return ngon is null ? -1 : Add(ngon); }
  }

  public class MeshVertexNormalList : MeshElementList<Vector3f>
  {
    internal MeshVertexNormalList(Mesh mesh) : base(mesh, mesh.m_normals) { }

    /// <summary>Each vertex normal is the unit sum of the unit normals of the faces using it.</summary>
    public bool ComputeNormals()
    {
      var sums = new Vector3d[m_mesh.m_points.Count];
      for (int f = 0; f < m_mesh.m_faces.Count; f++)
      {
        foreach (int v in m_mesh.m_faces[f].Corners) sums[v] += m_mesh.FaceNormal(f, true);
      }
      m_mesh.m_normals.Clear();
      foreach (Vector3d sum in sums)
      {
        Vector3d n = sum;
        n.Unitize();
        m_mesh.m_normals.Add((Vector3f)n);
      }
      return m_mesh.m_faces.Count > 0;
    }
  }

  public class MeshFaceNormalList : MeshElementList<Vector3f>
  {
    internal MeshFaceNormalList(Mesh mesh) : base(mesh, mesh.m_faceNormals) { }

    public bool ComputeFaceNormals()
    {
      m_mesh.m_faceNormals.Clear();
      m_mesh.m_faceNormals.AddRange(m_mesh.m_faces.Select((f, i) => (Vector3f)m_mesh.FaceNormal(i, true)));
      return m_mesh.m_faces.Count > 0;
    }
  }

  public class MeshVertexColorList : MeshElementList<Color>
  {
    internal MeshVertexColorList(Mesh mesh) : base(mesh, mesh.m_colors) { }

    /// <summary>One colour per vertex; false (and nothing set) when the counts differ.</summary>
    public bool SetColors(Color[] colors)
    {
      if (colors is null || colors.Length != m_mesh.m_points.Count) return false;
      m_mesh.m_colors.Clear();
      m_mesh.m_colors.AddRange(colors);
      return true;
    }
  }

  public class MeshTopologyEdgeList
  {
    private readonly MeshTopology m_topology;
    internal MeshTopologyEdgeList(MeshTopology topology) { m_topology = topology; }

    public int Count => m_topology.Edges.Count;
    public Line EdgeLine(int topologyEdgeIndex) { return new Line(m_topology.Points[m_topology.Edges[topologyEdgeIndex].I], m_topology.Points[m_topology.Edges[topologyEdgeIndex].J]); }
  }
}
