/*
 * Previews a set of polylines while a point is being picked, placed and scaled by the cursor.
 * SetPolylines replaces the wires. Each mouse move recomputes a transform from the fixed origin
 * toward the cursor and records whether it is valid. Each dynamic draw draws every wire under that
 * transform in the current layer's colour. The wires are treated as built around the world origin
 * at unit size, so the distance from the origin to the cursor becomes the preview's size.
 */
using Rhino;
using Rhino.Collections;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace RhinoPolyhedra.Helpers
{
    class GetPolyhedronPoint : GetPoint
    {
        readonly List<Polyline> m_wires;
        readonly Point3d m_origin;
        Transform m_xform;
        bool m_draw;

        public GetPolyhedronPoint(Point3d origin)
        {
            m_wires = new List<Polyline>();
            m_origin = origin;
            m_draw = false;
        }

        public void SetPolylines(IEnumerable<Polyline> wires)
        {
            // The list is always cleared first, so passing null removes every wire and stops the
            // preview from drawing anything.
            m_wires.Clear();
            if (wires != null)
            {
                m_wires.AddRange(wires);
            }
        }

        protected override void OnMouseMove(GetPointMouseEventArgs args)
        {
            base.OnMouseMove(args);
            // The flag keeps the draw step from using a transform that could not be computed for
            // this cursor position.
            m_draw = CalculateTransform(args.Viewport, args.Point, ref m_xform);
        }

        protected override void OnDynamicDraw(GetPointDrawEventArgs args)
        {
            base.OnDynamicDraw(args);
            if (m_draw)
            {
                // With no wires the display's model transform is never touched.
                if (0 < m_wires.Count)
                {
                    Transform saved_transform = args.Display.ModelTransform;
                    args.Display.ModelTransform = m_xform;

                    Color color = args.RhinoDoc.Layers.CurrentLayer.Color;
                    foreach (Polyline wire in m_wires)
                    {
                        args.Display.DrawPolyline(wire, color);
                    }
                    // Restores the model transform so the wires' transform does not carry over
                    // into other drawing.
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

            if(pt.IsValid)
            {
                // Translation
                Plane plane = new Plane(vp.ConstructionPlane()) { Origin = m_origin };

                // Scaling
                Vector3d v = pt - plane.Origin;
                var length = v.Length;

                // A cursor at the origin gives no direction or size, so the identity transform is
                // kept and false is returned.
                if (length >= RhinoMath.ZeroTolerance)
                {
                    // Rotation
                    Vector3d yaxis = v.IsParallelTo(plane.Normal) != 0 ? plane.YAxis : Vector3d.CrossProduct(plane.Normal, v);
                    
                    plane = new Plane(plane.Origin, v, yaxis);
                    if (plane.IsValid)
                    {
                        var r = Transform.PlaneToPlane(Plane.WorldXY, plane);
                        var s = Transform.Scale(plane, length, length, length);
                        // Moves the wires from world XY onto the turned plane, then scales them
                        // about its origin; a cursor 2 units away doubles the unit-size wires.
                        xform = s * r;
                        rc = xform.IsValid;
                    }
                }
            }
            return rc;
        }

        /// <summary>
        /// Uses a given radius with the construction plane's own axes and no turn toward a point;
        /// radii below zero tolerance return false.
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
                Plane plane = new Plane(vp.ConstructionPlane()) { Origin = m_origin };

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
