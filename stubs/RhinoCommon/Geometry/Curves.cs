// Stand-in for the Rhino SDK (RhinoCommon), written for this project: Rhino can't be had here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.Collections
{
  /// <summary>A growable list of points (a reference type: transforms change it in place).</summary>
  public class Point3dList : IList<Point3d>
  {
    private readonly List<Point3d> m_items;

    public Point3dList() { m_items = new List<Point3d>(); }
    public Point3dList(int initialCapacity) { m_items = new List<Point3d>(initialCapacity); }
    public Point3dList(IEnumerable<Point3d> collection) { m_items = new List<Point3d>(collection); }

    public int Count => m_items.Count;
    public bool IsReadOnly => false;

    public Point3d this[int index]
    {
      get { return m_items[index]; }
      set { m_items[index] = value; }
    }

    public Point3d First => m_items[0];
    public Point3d Last => m_items[m_items.Count - 1];

    public void Add(Point3d item) { m_items.Add(item); }
    public void Insert(int index, Point3d item) { m_items.Insert(index, item); }
    public void RemoveAt(int index) { m_items.RemoveAt(index); }
    public bool Remove(Point3d item) { return m_items.Remove(item); }
    public void Clear() { m_items.Clear(); }
    public bool Contains(Point3d item) { return m_items.Contains(item); }
    public int IndexOf(Point3d item) { return m_items.IndexOf(item); }
    public void CopyTo(Point3d[] array, int arrayIndex) { m_items.CopyTo(array, arrayIndex); }
    public IEnumerator<Point3d> GetEnumerator() { return m_items.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

    /// <summary>Transforms every point in place.</summary>
    public bool Transform(Transform xform)
    {
      for (int i = 0; i < m_items.Count; i++) m_items[i] = xform * m_items[i];
      return true;
    }
  }
}

namespace Rhino.Geometry
{
  /// <summary>An ordered list of points joined by straight segments; closed when the last point repeats the first.</summary>
  public class Polyline : Rhino.Collections.Point3dList
  {
    public Polyline() { }
    public Polyline(int initialCapacity) : base(initialCapacity) { }
    public Polyline(IEnumerable<Point3d> collection) : base(collection) { }

    public bool IsClosed => Count >= 4 && First.DistanceTo(Last) <= RhinoMath.ZeroTolerance;
    /// <summary>
    /// Only the point count and the points themselves are checked here. RhinoCommon's
    /// Polyline.IsValid also rejects zero-length segments, so a polyline that repeats a point in a
    /// row passes here but not in Rhino.
    /// </summary>
    public bool IsValid => Count >= 2 && this.All(p => p.IsValid);
    public double Length => Enumerable.Range(1, Math.Max(Count - 1, 0)).Sum(i => this[i - 1].DistanceTo(this[i]));
  }

  public abstract class Curve : GeometryBase
  {
    public abstract bool IsClosed { get; }
    public abstract double GetLength();
    public abstract bool TryGetPolyline(out Polyline polyline);
  }

  /// <summary>A curve made of straight segments through its points.</summary>
  public class PolylineCurve : Curve
  {
    private readonly Polyline m_points;

    public PolylineCurve() { m_points = new Polyline(); }
    public PolylineCurve(IEnumerable<Point3d> points) { m_points = new Polyline(points); }

    public int PointCount => m_points.Count;
    public Point3d Point(int index) { return m_points[index]; }

    public override bool IsClosed => m_points.IsClosed;
    public override bool IsValid => m_points.IsValid;
    public override double GetLength() { return m_points.Length; }

    public override bool TryGetPolyline(out Polyline polyline)
    {
      polyline = new Polyline(m_points);
      return true;
    }

    public override bool Transform(Transform xform) { return m_points.Transform(xform); }
    public override BoundingBox GetBoundingBox(bool accurate) { return new BoundingBox(m_points); }
    public override GeometryBase Duplicate() { return new PolylineCurve(m_points); }
  }
}
