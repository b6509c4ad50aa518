// Stand-in for the Rhino SDK (RhinoCommon), written for this project: Rhino can't be had here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public enum ObjectColorSource
  {
    ColorFromLayer,
    ColorFromObject,
  }

  [Flags]
  public enum ObjectType
  {
    None = 0,
    Point = 1,
    PointSet = 2,
    Curve = 4,
    Brep = 16,
    Mesh = 32,
  }

  public class ObjectAttributes
  {
    readonly List<int> m_groups = new List<int>();

    public string Name { get; set; }
    public ObjectColorSource ColorSource { get; set; }
    public Color ObjectColor { get; set; }
    public int WireDensity { get; set; } = 1;
    public int LayerIndex { get; set; }

    public void AddToGroup(int groupIndex)
    {
      if (!m_groups.Contains(groupIndex))
        m_groups.Add(groupIndex);
    }

    public int[] GetGroupList() => m_groups.ToArray();

    internal ObjectAttributes Duplicate()
    {
      var copy = (ObjectAttributes)MemberwiseClone();
      copy.m_groups.AddRange(m_groups);
      return copy;
    }
  }

  public class Layer
  {
    public string Name { get; set; }
    public Color Color { get; set; } = Color.Black;
  }

  /// <summary>
  /// A geometry in a document with its own copy of the attributes.
  /// </summary>
  public class RhinoObject
  {
    internal RhinoObject(GeometryBase geometry, ObjectAttributes attributes)
    {
      Geometry = geometry;
      Attributes = attributes;
    }

    public Guid Id { get; } = Guid.NewGuid();
    public GeometryBase Geometry { get; }
    public ObjectAttributes Attributes { get; }
  }

  /// <summary>
  /// A reference to a picked document object.
  /// </summary>
  public class ObjRef
  {
    readonly RhinoObject m_object;

    internal ObjRef(RhinoObject obj)
    {
      m_object = obj;
    }

    public RhinoObject Object() => m_object;
    public GeometryBase Geometry() => m_object.Geometry;
  }
}

namespace Rhino.DocObjects.Tables
{
  public class ObjectTable : IEnumerable<RhinoObject>
  {
    readonly List<RhinoObject> m_objects = new List<RhinoObject>();
    readonly RhinoDoc m_doc;

    internal ObjectTable(RhinoDoc doc)
    {
      m_doc = doc;
    }

    public int Count => m_objects.Count;

    /// <summary>
    /// Adds the geometry (not a copy) with a copy of the attributes, or the document's default
    /// attributes; invalid geometry is not added and gives an empty id.
    /// </summary>
    public Guid Add(GeometryBase geometry, ObjectAttributes attributes)
    {
      if (geometry is null || !geometry.IsValid)
        return Guid.Empty;
      var obj = new RhinoObject(geometry, attributes?.Duplicate() ?? m_doc.CreateDefaultAttributes());
      m_objects.Add(obj);
      return obj.Id;
    }

    public Guid Add(GeometryBase geometry) => Add(geometry, null);
    public Guid AddMesh(Mesh mesh) => Add(mesh, null);
    public Guid AddMesh(Mesh mesh, ObjectAttributes attributes) => Add(mesh, attributes);
    public Guid AddCurve(Curve curve, ObjectAttributes attributes) => Add(curve, attributes);
    public Guid AddBrep(Brep brep, ObjectAttributes attributes) => Add(brep, attributes);

    /// <summary>
    /// Adds a transformed copy of the object and deletes the original if asked.
    /// </summary>
    public Guid Transform(RhinoObject obj, Transform xform, bool deleteOriginal)
    {
      var copy = obj.Geometry.Duplicate();
      if (!copy.Transform(xform))
        return Guid.Empty;
      if (deleteOriginal)
        m_objects.Remove(obj);
      return Add(copy, obj.Attributes);
    }

    public IEnumerator<RhinoObject> GetEnumerator() => m_objects.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class GroupTable
  {
    int m_count;

    /// <summary>
    /// Adds an empty group and returns its index.
    /// </summary>
    public int Add() => m_count++;
  }

  public class LayerTable
  {
    public Layer CurrentLayer { get; } = new Layer { Name = "Default" };
  }

  /// <summary>
  /// The document's single view; a redraw runs the enabled conduits, which draw nothing.
  /// </summary>
  public class ViewTable : IEnumerable<RhinoView>
  {
    readonly RhinoDoc m_doc;

    internal ViewTable(RhinoDoc doc)
    {
      m_doc = doc;
      ActiveView = new RhinoView();
    }

    public RhinoView ActiveView { get; }

    public void Redraw()
    {
      DisplayConduit.DrawAll(m_doc, ActiveView.ActiveViewport);
    }

    public IEnumerator<RhinoView> GetEnumerator() => Enumerable.Repeat(ActiveView, 1).GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
