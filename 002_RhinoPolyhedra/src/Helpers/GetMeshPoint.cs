/*
 * Previews a mesh as wires while a point is being picked, placed and scaled by the cursor
 * position. Each mouse move recomputes a transform and records whether it is valid. Each dynamic
 * draw then draws Mesh under that transform in the current layer's colour, and only when the last
 * transform was valid. The transform treats the mesh as built around the world origin at unit
 * size. It moves it to the fixed origin, aligns it to the construction plane and turns it toward
 * the cursor, then scales it by the origin-to-cursor distance.
 */
using System.Drawing;
using Rhino.Display;
using Rhino.Input.Custom;
using Rhino.Geometry;
using Rhino;

namespace RhinoPolyhedra.Helpers
{
    class GetMeshPoint : GetPoint
    {
        readonly Point3d m_origin;
        Transform m_xform;
        bool m_draw;
        public GetMeshPoint(Point3d origin)
        {
            m_origin = origin;
            m_draw = false;
        }

        public Mesh Mesh { get; set; }

        protected override void OnMouseMove(GetPointMouseEventArgs args)
        {
            base.OnMouseMove(args);
            // Stores the validity flag along with the transform, so the draw step skips frames
            // where the cursor position gave no usable transform.
            m_draw = CalculateTransform(args.Viewport, args.Point, ref m_xform);
        }

        protected override void OnDynamicDraw(GetPointDrawEventArgs args)
        {
            base.OnDynamicDraw(args);
            if (m_draw)
            {
                if(Mesh!=null)
                {
                    // The display's model transform is restored after drawing so later drawing in
                    // the pipeline is not moved by this mesh's transform.
                    Transform saved_transform = args.Display.ModelTransform;
                    args.Display.ModelTransform = m_xform;

                    Color color = args.RhinoDoc.Layers.CurrentLayer.Color;
                    args.Display.DrawMeshWires(Mesh, color);

                    args.Display.ModelTransform = saved_transform;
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
                Plane plane = new Plane(vp.ConstructionPlane());
                plane.Origin = m_origin;

                // Scaling
                Vector3d v = pt - plane.Origin;
                var length = v.Length;

                // A cursor on top of the origin would give a zero scale and no direction, so it
                // leaves the identity transform and returns false.
                if (length >= RhinoMath.ZeroTolerance)
                {
                    Vector3d yaxis;

                    // Rotation
                    if (v.IsParallelTo(plane.Normal) != 0)
                        yaxis = plane.YAxis;
                    else
                        yaxis = Vector3d.CrossProduct(plane.Normal, v);

                    plane = new Plane(plane.Origin, v, yaxis);
                    if (plane.IsValid)
                    {
                        var r = Transform.PlaneToPlane(Plane.WorldXY, plane);
                        var s = Transform.Scale(plane, length, length, length);
                        // Applies r first and then s: the unit mesh is moved onto the plane and
                        // then scaled about the origin. For example, with origin (0,0,0), a
                        // world-aligned plane and cursor (3,4,0), the X axis points along (3,4,0),
                        // the Y axis along (-4,3,0), and the scale is 5.
                        xform = s * r;
                        rc = xform.IsValid;
                    }
                }
            }
            return rc;
        }

        /// <summary>
        /// Same placement with a given radius instead of a cursor. It keeps the construction
        /// plane's axes with no turn toward a point, and returns false for radii below zero
        /// tolerance.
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
                Plane plane = new Plane(vp.ConstructionPlane());
                plane.Origin = m_origin;

                // Scaling     
                var r = Transform.PlaneToPlane(Plane.WorldXY, plane);
                var s = Transform.Scale(plane, radius, radius, radius);
                xform = s * r;
                rc = xform.IsValid;
            }
            return rc;
        }
    }
}
