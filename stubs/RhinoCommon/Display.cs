// Stand-in for the Rhino SDK (RhinoCommon), written for this project: Rhino can't be had here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Display
{
  /// <summary>
  /// Custom drawing in the views. A redraw runs every enabled conduit once over the document;
  /// the pipeline it gets draws nothing.
  /// </summary>
  public class DisplayConduit
  {
    static readonly List<DisplayConduit> g_enabled = new List<DisplayConduit>();

    public bool Enabled
    {
      get => g_enabled.Contains(this);
      set
      {
        g_enabled.Remove(this);
        if (value)
          g_enabled.Add(this);
      }
    }

    protected virtual void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
    {
    }

    protected virtual void CalculateBoundingBoxZoomExtents(CalculateBoundingBoxEventArgs e)
    {
    }

    protected virtual void PreDrawObjects(DrawEventArgs e)
    {
    }

    protected virtual void PreDrawObject(DrawObjectEventArgs e)
    {
    }

    protected virtual void PostDrawObjects(DrawEventArgs e)
    {
    }

    protected virtual void DrawOverlay(DrawEventArgs e)
    {
    }

    internal static void DrawAll(RhinoDoc doc, RhinoViewport viewport)
    {
      foreach (var conduit in g_enabled.ToList())
      {
        var box = new CalculateBoundingBoxEventArgs(viewport);
        conduit.CalculateBoundingBox(box);
        conduit.CalculateBoundingBoxZoomExtents(box);
        var e = new DrawEventArgs(doc, viewport);
        conduit.PreDrawObjects(e);
        for (int i = 0; i < doc.Objects.Count; i++)
          conduit.PreDrawObject(new DrawObjectEventArgs(doc, viewport));
        conduit.PostDrawObjects(e);
        conduit.DrawOverlay(e);
      }
    }
  }

  public class CalculateBoundingBoxEventArgs : EventArgs
  {
    /// <summary>
    /// The gathered box is never read in this stub, unlike Rhino, which uses it to fit the view's
    /// clipping planes.
    /// </summary>
    BoundingBox m_box = BoundingBox.Unset;

    internal CalculateBoundingBoxEventArgs(RhinoViewport viewport)
    {
      Viewport = viewport;
    }

    public RhinoViewport Viewport { get; }

    public void IncludeBoundingBox(BoundingBox box)
    {
      m_box.Union(box);
    }
  }

  public class DrawEventArgs : EventArgs
  {
    internal DrawEventArgs(RhinoDoc doc, RhinoViewport viewport)
    {
      RhinoDoc = doc;
      Viewport = viewport;
    }

    public RhinoDoc RhinoDoc { get; }
    public RhinoViewport Viewport { get; }
    public DisplayPipeline Display { get; } = new DisplayPipeline();
  }

  public class DrawObjectEventArgs : DrawEventArgs
  {
    internal DrawObjectEventArgs(RhinoDoc doc, RhinoViewport viewport) : base(doc, viewport)
    {
    }

    public bool DrawObject { get; set; } = true;
  }

  public class DisplayMaterial
  {
    internal DisplayMaterial()
    {
    }
  }

  /// <summary>
  /// Draws nothing: there is no screen.
  /// </summary>
  public class DisplayPipeline
  {
    public Transform ModelTransform { get; set; } = Transform.Identity;

    public DisplayMaterial SetupDisplayMaterial(Color diffuse) => new DisplayMaterial();

    public void DrawObject(RhinoObject obj, Transform xform)
    {
    }

    public void DrawBox(BoundingBox box, Color color)
    {
    }

    public void DrawMeshShaded(Mesh mesh, DisplayMaterial material)
    {
    }

    public void DrawMeshWires(Mesh mesh, Color color)
    {
    }

    public void DrawPolyline(IEnumerable<Point3d> polyline, Color color)
    {
    }
  }

  public enum DefinedViewportProjection
  {
    Perspective,
  }

  public class DisplayModeDescription
  {
    /// <summary>
    /// A new id each run, unlike Rhino's fixed Shaded id. GetDisplayMode ignores its id and never
    /// gives null, where Rhino gives null for an unknown id.
    /// </summary>
    public static Guid ShadedId { get; } = Guid.NewGuid();

    public static DisplayModeDescription GetDisplayMode(Guid id) => new DisplayModeDescription();
  }

  public class RhinoView
  {
    internal RhinoView()
    {
    }

    public RhinoViewport ActiveViewport { get; } = new RhinoViewport();
  }

  /// <summary>
  /// A viewport whose construction plane is world XY; camera and zoom changes have nothing to
  /// move.
  /// </summary>
  public class RhinoViewport
  {
    internal RhinoViewport()
    {
    }

    public Guid Id { get; } = Guid.NewGuid();
    public DisplayModeDescription DisplayMode { get; set; }

    public Plane ConstructionPlane() => Plane.WorldXY;
    public bool SetProjection(DefinedViewportProjection projection, string viewName, bool updateConstructionPlane) => true;

    public void SetCameraTarget(Point3d targetLocation, bool updateCameraLocation)
    {
    }

    public bool ZoomBoundingBox(BoundingBox box) => box.IsValid;
    public bool ZoomExtents() => true;
  }
}
