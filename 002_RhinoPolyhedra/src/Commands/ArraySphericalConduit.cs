/*
 * Previews a spherical array in the viewport by drawing every object under each transform, or,
 * when Objects.Length times Transforms.Length exceeds 750, only SourceBoundingBox moved by each
 * transform as a box in the current layer's color. The caller sets SourceBoundingBox and
 * Transforms and then calls UpdateBoundingBox. Until that call the extents stay Unset, and
 * clipping and zoom extents ignore the array.
 */
using System.Drawing;
using Rhino;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Geometry;

namespace RhinoPolyhedra.Commands;

public class ArraySphericalConduit : DisplayConduit {
    private const int MaximumDrawnObjects = 750;

    public RhinoObject[] Objects { get; set; }
    public Transform[] Transforms { get; set; }

    public BoundingBox SourceBoundingBox { get; set; } = BoundingBox.Unset;
    public BoundingBox BoundingBox { get; set; } = BoundingBox.Unset;

    /// <summary>
    /// Unions the source box moved by each transform. It stays Unset when the source box is invalid
    /// or Transforms is null, and then both bounding-box overrides add nothing.
    /// </summary>
    public void UpdateBoundingBox() {
        BoundingBox boundingBox = BoundingBox.Unset;

        if (SourceBoundingBox.IsValid && Transforms != null) {
            foreach (Transform transform in Transforms) {
                // BoundingBox is a struct, so this copy leaves SourceBoundingBox untransformed.
                BoundingBox instance = SourceBoundingBox;
                instance.Transform(transform);
                boundingBox.Union(instance);
            }
        }

        BoundingBox = boundingBox;
    }

    protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs args) {
        base.CalculateBoundingBox(args);

        if (BoundingBox.IsValid) {
            args.IncludeBoundingBox(BoundingBox);
        }
    }

    protected override void CalculateBoundingBoxZoomExtents(CalculateBoundingBoxEventArgs args) {
        base.CalculateBoundingBoxZoomExtents(args);

        if (BoundingBox.IsValid) {
            args.IncludeBoundingBox(BoundingBox);
        }
    }

    protected override void PreDrawObjects(DrawEventArgs args) {
        base.PreDrawObjects(args);

        if (Objects == null || Transforms == null || 0 == Transforms.Length) {
            return;
        }

        // For example, 30 objects and 25 transforms give 750, which still draws the objects. With
        // 26 transforms the product is 780, which switches to boxes.
        bool drawObjects = Objects.Length * Transforms.Length <= MaximumDrawnObjects;

        if (!drawObjects && !SourceBoundingBox.IsValid) {
            return;
        }

        Color color = args.RhinoDoc.Layers.CurrentLayer.Color;

        foreach (Transform transform in Transforms) {
            if (drawObjects) {
                foreach (RhinoObject o in Objects) {
                    args.Display.DrawObject(o, transform);
                }
                continue;
            }

            BoundingBox instance = SourceBoundingBox;
            instance.Transform(transform);
            args.Display.DrawBox(instance, color);
        }
    }
}
