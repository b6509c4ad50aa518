/*
 * Draws a preview mesh into one viewport only, matched by ViewportId, hiding the document's
 * objects there and painting the mesh shaded and wired in the current layer's color. The caller
 * sets Mesh and BoundingBox together, because the extents callbacks include the stored box rather
 * than measuring the mesh; nothing is added or drawn while Mesh is null.
 */
using System;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;

namespace RhinoPolyhedra.Commands.PolyhedronCommand
{
  public class PolyhedronConduit : DisplayConduit
  {
    public Guid ViewportId { get; set; }
    public Mesh Mesh { get; set; }
    public BoundingBox BoundingBox { get; set; }

    protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs args)
    {
      if (ViewportId == args.Viewport.Id)
      {
        if (Mesh != null)
        {
          args.IncludeBoundingBox(BoundingBox);
        }
      }
    }
    protected override void CalculateBoundingBoxZoomExtents(CalculateBoundingBoxEventArgs args)
    {
      if (ViewportId == args.Viewport.Id)
      {
        if (Mesh != null)
        {
          args.IncludeBoundingBox(BoundingBox);
        }
      }
    }

    protected override void PreDrawObject(DrawObjectEventArgs args)
    {
      if (ViewportId == args.Viewport.Id)
      {
        // Hiding every document object in this viewport leaves the mesh drawn in PostDrawObjects
        // as the only geometry shown.
        args.DrawObject = false;
      }
    }

    protected override void PostDrawObjects(DrawEventArgs args)
    {
      if ((ViewportId == args.Viewport.Id) && (Mesh != null) && (args.RhinoDoc != null))
      {
        var color = args.RhinoDoc.Layers.CurrentLayer.Color;
        var displayMaterial = args.Display.SetupDisplayMaterial(color);
        args.Display.DrawMeshShaded(Mesh, displayMaterial);
        args.Display.DrawMeshWires(Mesh, color);
      }
    }
  }
}
