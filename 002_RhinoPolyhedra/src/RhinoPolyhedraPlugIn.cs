/*
 * Registers the plug-in and exposes polyhedron construction as a compute endpoint. The constructor
 * stores the instance and registers the static endpoint class under one route. Each polyhedron
 * call looks up a polyhedron type by name through a lazily created view model. It builds the
 * polyhedron, moves its faces from world XY onto the requested plane and scales them. The result
 * is returned as meshes or polyline curves. The convex-hull calls pass points straight to shared
 * utilities. Every public method returns null rather than throwing on a missing name, an invalid
 * plane, a non-positive scale or a failed build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.Runtime;
using PolyhedraCommon;
using PolyhedraCommon.Library;
using RhinoPolyhedra.Commands;

namespace RhinoPolyhedra
{
    public class RhinoPolyhedraPlugIn : PlugIn
    {
        public RhinoPolyhedraPlugIn()
        {
            Instance = this;
            // Registering the route with the endpoint's type lets its public static methods be
            // called through that route.
            HostUtils.RegisterComputeEndpoint("Rhino/Geometry/Polyhedra", typeof(PolyhedraEndpoint));
        }

        public static RhinoPolyhedraPlugIn Instance { get; private set; }
    }

    public static class PolyhedraEndpoint
    {
        /// <summary>
        /// One tolerance is shared by the mesh and curve conversions.
        /// </summary>
        static double g_tolerance = 0.001;
        static Commands.PolyhedronCommand.PolyhedronViewModel g_view_model;
        static Commands.PolyhedronCommand.PolyhedronViewModel ViewModel()
        {
            // The view model is created on first use and cached, so later type lookups reuse it.
            return g_view_model ?? (g_view_model = new Commands.PolyhedronCommand.PolyhedronViewModel());
        }

        /// <summary>
        /// Creates a primitive polyhedron by name, oriented to the plane and scaled to the radius.
        /// </summary>
        static Polyhedron CreatePolyhedron(string polyhedronName, Plane plane, double scale)
        {
            if (string.IsNullOrEmpty(polyhedronName) || !plane.IsValid || scale <= 0)
            {
                return null;
            }
            var vm = ViewModel();
            // The string is tried first as a polyhedron name and then as a type name.
            Type type = vm.FindByName(polyhedronName) ?? vm.FindByType(polyhedronName);
            if (null == type)
            {
                return null;
            }
            // Any failure counts as not found: the found type cannot be instantiated as a
            // Polyhedron, or its Create reports failure.
            if (!(Activator.CreateInstance(type) is Polyhedron polyhedron) || !polyhedron.Create())
            {
                return null;
            }
            var xform = Transform.PlaneToPlane(Plane.WorldXY, plane);
            var scale_xform = Transform.Scale(plane, scale, scale, scale);
            // The plane move is applied first and then a scale about the plane origin, so a unit
            // polyhedron built at the world origin ends up with the requested size on the plane.
            xform = scale_xform * xform;
            foreach (var face in polyhedron.Faces)
            {
                face.Transform(xform);
            }
            return polyhedron;
        }

        public static Mesh[] CreatePolyhedronMesh(string polyhedronName, Plane plane, double scale)
        {
            if (string.IsNullOrEmpty(polyhedronName) || !plane.IsValid || scale <= 0)
            {
                return null;
            }
            var polyhedron = CreatePolyhedron(polyhedronName, plane, scale);
            if (null == polyhedron)
            {
                return null;
            }
            // A solid polyhedron comes back as one joined mesh; otherwise each face becomes its
            // own mesh.
            if (!polyhedron.IsSolid)
            {
                var meshes = polyhedron.ToMeshFaces(g_tolerance);
                if (null != meshes)
                {
                    return meshes.ToArray();
                }
            }
            else
            {
                var mesh = polyhedron.ToMesh(g_tolerance);
                if (null != mesh)
                {
                    return new Mesh[] { mesh };
                }
            }
            return null;
        }

        public static PolylineCurve[] CreatePolyhedronCurves(string polyhedronName, Plane plane, double scale)
        {
            if (string.IsNullOrEmpty(polyhedronName) || !plane.IsValid || scale <= 0)
            {
                return null;
            }

            var polyhedron = CreatePolyhedron(polyhedronName, plane, scale);
            // A failed build passes null through, so the caller gets null instead of an exception.
            var polylines = polyhedron?.ToCurves(g_tolerance);
            return polylines?.ToArray();
        }

        public static Mesh CreateQuickHullMesh(IEnumerable<Point3d> points)
        {
            return points is null ? null : PolyhedraUtils.MeshFromConvexHull(points);
        }

        public static PolylineCurve[] CreateQuickHullCurves(IEnumerable<Point3d> points)
        {
            if (points is null)
            {
                return null;
            }

            var polylines = PolyhedraUtils.PolylinesFromConvexHull(points);
            if (polylines is null)
            {
                return null;
            }

            // The hull's closed polylines are turned into curves with the shared tolerance; any
            // null along the way is returned as null.
            var curves = PolyhedraUtils.CurvesFromClosedPolylines(polylines, g_tolerance);
            return curves?.ToArray();
        }
    }
}
