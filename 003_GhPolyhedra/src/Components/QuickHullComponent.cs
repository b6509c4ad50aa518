/*
 * Grasshopper component that computes the convex hull of a point list and outputs its faces as
 * polyline curves plus a single hull mesh. SolveInstance unwraps the GH_Point values into Point3d
 * values and passes them to PolyhedraUtils.MeshFromConvexHull. That call returns the mesh and,
 * through an out parameter, the face polylines used for the curve output.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using PolyhedraCommon;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GhPolyhedra.Components
{
	public class QuickHullComponent : GH_Component
	{
		public QuickHullComponent() 
			: base("QuickHull", "QuickHull", "Calculate a convex hull using the QuickHull algorithm", "Mesh", "Polyhedron")
		{
		}

		protected override void RegisterInputParams(GH_InputParamManager parameters)
		{
			if (null == parameters)
			{
				throw new ArgumentNullException(nameof(parameters));
			}

			parameters.AddPointParameter("Points", "P", "List of points", GH_ParamAccess.list);
		}

		protected override void RegisterOutputParams(GH_OutputParamManager parameters)
		{
			if (null == parameters)
			{
				throw new ArgumentNullException(nameof(parameters));
			}

			parameters.AddCurveParameter("Curves", "C", "Resulting boundary curves", GH_ParamAccess.list);
			parameters.AddMeshParameter("Mesh", "M", "Resulting mesh", GH_ParamAccess.item);
		}
		protected override void SolveInstance(IGH_DataAccess data)
		{
			if (null == data)
			{
				throw new ArgumentNullException(nameof(data));
			}

			var ghPoints = new List<GH_Point>();

			if (!data.GetDataList(0, ghPoints)) { return; }

			// Fewer than three points end the solve silently, with no outputs and no message.
			if (ghPoints.Count < 3)
			{
				return;
			}

			var points = ghPoints.Select(pt => pt.Value).ToArray();
			var mesh = PolyhedraUtils.MeshFromConvexHull(points, out Polyline[] workingFaces);

			// Both the mesh and the face array must be non-null; otherwise an error is shown and
			// neither output is set.
			if (null == mesh || null == workingFaces)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Error calculating convex hull");
				return;
			}

			// The list is presized to the face count and filled with one PolylineCurve per face,
			// in face order.
			var curves = new List<Curve>(workingFaces.Length);

			curves.AddRange(workingFaces.Select(pline => new PolylineCurve(pline)));

			data.SetDataList(0, curves);
			data.SetData(1, mesh);
		}

		public override GH_Exposure Exposure => GH_Exposure.primary;
		protected override Bitmap Icon => Properties.Resources.QuickHull_24x24;
		public override Guid ComponentGuid => new Guid("{84951d69-d8de-4786-8b56-2eb59faacae4}");
	}
}
