/*
 * Base for point getters that preview a sphere-like mesh while the user picks a size. The
 * constructor subscribes handlers to the MouseMove and DynamicDraw events. On each move the
 * handler recomputes a transform from the fixed origin and the cursor. On each draw the handler
 * draws Mesh's wires under that transform, in the current layer's colour. Only derived classes can
 * set Mesh, and they must implement SetSubdivisions, so the mesh being previewed is theirs to
 * provide.
 */
using System.Drawing;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Display;

namespace RhinoPolyhedra.Helpers
{
    abstract class GetMeshSpherePoint : GetPoint
    {
        /// <summary>
        /// Written by the mouse handler and read by the draw handler; it is only used while Draw is
        /// true.
        /// </summary>
        protected Transform Xform;
        protected readonly Point3d Origin;
        protected bool Draw;

        protected GetMeshSpherePoint(Point3d origin)
        {
            Origin = origin;
            Draw = false;

            // Hooking the events in the constructor means every derived instance gets the preview
            // without overriding anything.
            MouseMove += OnMouseMove;
            DynamicDraw += OnDynamicDraw;
        }

        void OnMouseMove(object sender, GetPointMouseEventArgs e)
        {
            // Draw becomes false whenever the cursor is invalid or on top of the origin, which
            // hides the preview until a usable point is under the cursor.
            Draw = CalculateTransform(e.Viewport, e.Point, ref Xform);
        }

        void OnDynamicDraw(object sender, GetPointDrawEventArgs e)
        {
            if (Draw)
            {
                if (Mesh != null)
                {
                    // Saves and restores the model transform so the mesh transform does not affect
                    // anything drawn afterwards.
                    Transform saved_transform = e.Display.ModelTransform;
                    e.Display.ModelTransform = Xform;

                    Color color = e.RhinoDoc.Layers.CurrentLayer.Color;
                    e.Display.DrawMeshWires(Mesh, color);

                    e.Display.ModelTransform = saved_transform;
                }
            }
        }

        public bool CalculateTransform(RhinoViewport vp, Point3d pt, ref Transform xform)
        {
            if (vp == null)
                return false;

            xform = Transform.Identity;
            bool rc = false;

            if (pt.IsValid)
            {
                // Translation
                Plane plane = new Plane(vp.ConstructionPlane())
                {
                    Origin = Origin
                };

                // Scaling
                Vector3d v = pt - plane.Origin;
                var length = v.Length;

                if (length >= RhinoMath.ZeroTolerance)
                {
                    // Rotation
                    Vector3d yaxis = v.IsParallelTo(plane.Normal) != 0 ? plane.YAxis : Vector3d.CrossProduct(plane.Normal, v);

                    plane = new Plane(plane.Origin, v, yaxis);
                    if (plane.IsValid)
                    {
                        var r = Transform.PlaneToPlane(Plane.WorldXY, plane);
                        var s = Transform.Scale(plane, length, length, length);
                        // The product applies the plane-to-plane move first and then scales about
                        // the plane origin by the origin-to-cursor distance. A cursor 5 units away
                        // therefore previews the unit mesh at five times its size.
                        xform = s * r;
                        rc = xform.IsValid;
                    }
                }
            }
            return rc;
        }

        /// <summary>
        /// Places the mesh with a known radius instead of a cursor point, keeping the construction
        /// plane's orientation; radii below zero tolerance return false with the identity
        /// transform.
        /// </summary>
        public bool CalculateTransform(RhinoViewport vp, double radius, ref Transform xform)
        {
            if (vp == null)
                return false;

            xform = Transform.Identity;
            bool rc = false;

            if (radius >= RhinoMath.ZeroTolerance)
            {
                // Translation
                Plane plane = new Plane(vp.ConstructionPlane())
                {
                    Origin = Origin
                };

                // Scaling     
                var r = Transform.PlaneToPlane(Plane.WorldXY, plane);
                var s = Transform.Scale(plane, radius, radius, radius);
                xform = s * r;
                rc = xform.IsValid;
            }
            return rc;
        }

        public abstract void SetSubdivisions(int subdivisions);

        /// <summary>
        /// Null until a derived class assigns it, and nothing is drawn while it is null.
        /// </summary>
        public Mesh Mesh { get; protected set;  }
    }
}
