/*
 * Draws a preview mesh as wires in the current layer color and adds its bounding box to the view
 * and zoom extents. The bounding box is stored separately and is not derived from Mesh, so whoever
 * sets Mesh must also set BoundingBox. Nothing is included or drawn while Mesh is null.
 */
using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;

namespace RhinoPolyhedra.Commands.ZomeCommand
{
  public class ZomeConduit : DisplayConduit
  {
    public Mesh Mesh { get; set; }
    public BoundingBox BoundingBox { get; set; }

    protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs args)
    {
      base.CalculateBoundingBox(args);
      if (null != Mesh)
      {
        args.IncludeBoundingBox(BoundingBox);
      }
    }

    protected override void CalculateBoundingBoxZoomExtents(CalculateBoundingBoxEventArgs args)
    {
      base.CalculateBoundingBoxZoomExtents(args);
      if (null != Mesh)
      {
        args.IncludeBoundingBox(BoundingBox);
      }
    }

    protected override void DrawOverlay(DrawEventArgs args)
    {
      base.DrawOverlay(args);
      if (null != Mesh)
      {
        if( null != args.RhinoDoc)
        {
          Color color = args.RhinoDoc.Layers.CurrentLayer.Color;
          args.Display.DrawMeshWires(Mesh, color);
        }
      }
    }
  }
}
