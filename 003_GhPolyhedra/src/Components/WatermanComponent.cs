/*
 * Builds a Waterman polyhedron as a Grasshopper component that outputs both boundary curves and a
 * mesh. SolveInstance reads the four inputs by index, rejects invalid ones with an error message,
 * and asks WatermanPolyhedron.Create for closed polylines in world XY. It then places them on the
 * input plane, scales them, and turns the same polylines into curves and a mesh.
 */
using System;
using Grasshopper.Kernel;
using GhPolyhedra.Properties;
using PolyhedraCommon;
using PolyhedraCommon.Geometry;
using Rhino.Geometry;

namespace GhPolyhedra.Components
{
    public class WatermanComponent : GH_Component
    {
        public WatermanComponent()
            : base("Waterman", "Waterman", "Create a Waterman polyhedron", "Mesh", "Polyhedron")
        {
        }

        /// <summary>
        /// The registration order sets the indices 0 to 3 that SolveInstance reads with GetData.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager parameters)
        {
            if (parameters == null) throw new ArgumentNullException(nameof(parameters));

            parameters.AddPlaneParameter("Plane", "P", "Plane of Waterman polyhedron", GH_ParamAccess.item, Plane.WorldXY);
            parameters.AddNumberParameter("Scale", "S", "Scale of Waterman polyhedron", GH_ParamAccess.item, 1.0);
            parameters.AddIntegerParameter("Root", "R", "Defines CCP spheres with radius of sqrt(root)", GH_ParamAccess.item, 1);
            parameters.AddIntegerParameter("Origin", "O",
                "Sweep origin: 0=Atom Center, 1=Touch Point, 2=Triangle Void, 3=Triangle Void Dual, " +
                "4=Tetrahedral Void, 5=Atom/Void Midpoint, 6=Octahedral Void",
                GH_ParamAccess.item, 0);
        }

        /// <summary>
        /// Index 0 receives the curve list and index 1 the mesh.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager parameters)
        {
            if (parameters == null) throw new ArgumentNullException(nameof(parameters));

            parameters.AddCurveParameter("Curves", "C", "Resulting boundary curves", GH_ParamAccess.list);
            parameters.AddMeshParameter("Mesh", "M", "Resulting mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));

            Plane plane = Plane.WorldXY;
            double scale = 1.0;
            int root = 1;
            int origin = 0;

            // GetData returns false when an input cannot be read. The solve then stops and leaves
            // both outputs empty.
            if (!data.GetData(0, ref plane)) return;
            if (!data.GetData(1, ref scale)) return;
            if (!data.GetData(2, ref root)) return;
            if (!data.GetData(3, ref origin)) return;

            if (!plane.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Plane is invalid");
                return;
            }
            if (scale <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Scale must be bigger than zero");
                return;
            }
            if (root < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Root must be greater than or equal to one");
                return;
            }
            // This check makes sure the cast on the next call only produces a named WatermanOrigin
            // value.
            if (!Enum.IsDefined(typeof(WatermanOrigin), origin))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Origin must be from 0 to 6");
                return;
            }

            // A null result ends the solve with an error, so neither output is set.
            Polyline[] polylines = WatermanPolyhedron.Create(root, (WatermanOrigin)origin, true);
            if (polylines == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Error calculating Waterman lattice");
                return;
            }

            Transform unitXYToPlane = Transform.PlaneToPlane(Plane.WorldXY, plane);
            // Rhino applies the right-hand transform first, so points are moved onto the plane and
            // then scaled about the plane's origin. For example, with a plane at (10,0,0) aligned
            // to world XY and a scale of 2, the point (1,0,0) moves to (11,0,0) and then to
            // (12,0,0).
            Transform transform = Transform.Scale(plane, scale, scale, scale) * unitXYToPlane;

            // Polyline is a reference type, so each one is transformed in place. Both builders
            // below then see the placed coordinates.
            foreach (Polyline polyline in polylines)
                polyline.Transform(transform);

            // The curves and the mesh are built with the same document tolerance, so they come
            // from identical input.
            double tolerance = DocumentTolerance();
            PolylineCurve[] curves = PolyhedraUtils.CurvesFromClosedPolylines(polylines, tolerance);
            Mesh mesh = PolyhedraUtils.MeshFromClosedPolylines(polylines, tolerance);

            data.SetDataList(0, curves);
            data.SetData(1, mesh);
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;
        protected override System.Drawing.Bitmap Icon => Resources.Waterman_24x24;
        /// <summary>
        /// Grasshopper identifies this component in saved definitions by this GUID, so it must not
        /// change.
        /// </summary>
        public override Guid ComponentGuid => new("{c6d0f4d3-f2e8-4040-bc60-fd3e0408d10b}");
    }
}
