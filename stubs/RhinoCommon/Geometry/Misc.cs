// Stand-in for the Rhino SDK (RhinoCommon), written for this project: Rhino can't be had here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Rhino.Geometry
{
  /// <summary>What every geometry object can do: check itself, move by a transform, measure its box, copy itself.</summary>
  public abstract class GeometryBase
  {
    public abstract bool IsValid { get; }
    public abstract bool Transform(Transform xform);
    public abstract BoundingBox GetBoundingBox(bool accurate);
    public abstract GeometryBase Duplicate();
  }

  public class Point : GeometryBase
  {
    public Point(Point3d location) { Location = location; }

    public Point3d Location { get; set; }
    public override bool IsValid => Location.IsValid;
    public override bool Transform(Transform xform) { Location = xform * Location; return true; }
    public override BoundingBox GetBoundingBox(bool accurate) { return new BoundingBox(Location, Location); }
    public override GeometryBase Duplicate() { return new Point(Location); }
  }

  /// <summary>Points with optional per-point colours.</summary>
  public class PointCloud : GeometryBase
  {
    private readonly List<Point3d> m_points = new List<Point3d>();
    private readonly List<Color> m_colors = new List<Color>();

    public bool ContainsColors => m_colors.Count > 0 && m_colors.Count == m_points.Count;
    public override bool IsValid => m_points.Count > 0 && m_points.All(p => p.IsValid);

    public void Add(Point3d point) { m_points.Add(point); }

    public void Add(Point3d point, Color color)
    {
      m_points.Add(point);
      m_colors.Add(color);
    }

    public Point3d[] GetPoints() { return m_points.ToArray(); }
    public Color[] GetColors() { return m_colors.ToArray(); }

    public override bool Transform(Transform xform)
    {
      for (int i = 0; i < m_points.Count; i++) m_points[i] = xform * m_points[i];
      return true;
    }

    public override BoundingBox GetBoundingBox(bool accurate) { return new BoundingBox(m_points); }

    public override GeometryBase Duplicate()
    {
      var copy = new PointCloud();
      copy.m_points.AddRange(m_points);
      copy.m_colors.AddRange(m_colors);
      return copy;
    }
  }

  public class RTreeEventArgs : EventArgs
  {
    public RTreeEventArgs(int id) { Id = id; }

    public int Id { get; }
  }

  /// <summary>A spatial index of points with integer ids; a search tests every point.</summary>
  public class RTree
  {
    private readonly List<(Point3d Point, int Id)> m_items = new List<(Point3d, int)>();

    public bool Insert(Point3d point, int elementId)
    {
      if (!point.IsValid) return false;
      m_items.Add((point, elementId));
      return true;
    }

    /// <summary>Calls back for every point within the sphere.</summary>
    public bool Search(Sphere sphere, EventHandler<RTreeEventArgs> callback)
    {
      if (!sphere.Center.IsValid || callback is null) return false;
      foreach (var (point, id) in m_items)
      {
        if (point.DistanceTo(sphere.Center) <= sphere.Radius) callback(this, new RTreeEventArgs(id));
      }
      return true;
    }
  }
}
