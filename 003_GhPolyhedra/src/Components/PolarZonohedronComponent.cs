/*
 * Grasshopper component that builds a polar zonohedron from a plane, a generator count, a pitch
 * angle and an edge length. It outputs the result both as face boundary curves and as one mesh.
 * SolveInstance reads the four inputs by index, checks each range and gets closed face polylines
 * from PolyhedraUtils-independent PolarZonohedron.Create. The same polylines go to two
 * PolyhedraUtils helpers with the document tolerance: curves to output 0, mesh to output 1.
 */
using Grasshopper.Kernel;
using PolyhedraCommon;
using PolyhedraCommon.Geometry;
using Rhino.Geometry;
using System;
using System.Drawing;

namespace GhPolyhedra.Components
{
	public class PolarZonohedronComponent : GH_Component
	{
		public PolarZonohedronComponent()
			: base("Polar Zonohedron", "Zonohedron", "Create a polar zonohedron", "Mesh", "Polyhedron")
		{
		}

		protected override void RegisterInputParams(GH_InputParamManager parameters)
		{
			if (null == parameters)
			{
				throw new ArgumentNullException(nameof(parameters));
			}

			parameters.AddPlaneParameter("Plane", "P", "Origin of polar zonohedron", GH_ParamAccess.item, Plane.WorldXY);
			parameters.AddIntegerParameter("Frequency", "S", "The number of vector generators", GH_ParamAccess.item, 8);
			// The default pitch is atan(√2/2), about 0.6155 rad (35.26°). SolveInstance uses the
			// same expression for its local default, so both defaults agree.
			var pitch = Math.Atan(Math.Sqrt(2.0) / 2.0);
			parameters.AddNumberParameter("Pitch", "D", "The angle, in radians, between each of the vectors and the horizontal plane", GH_ParamAccess.item, pitch);
			parameters.AddNumberParameter("Length", "D", "The edges length of the polar zonohedron", GH_ParamAccess.item, 1.0);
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

			var plane = Plane.WorldXY;
			var frequency = 8; 
			var pitch = Math.Atan(Math.Sqrt(2.0) / 2); 
			var length = 1.0;

			if (!data.GetData(0, ref plane)) { return; }
			if (!data.GetData(1, ref frequency)) { return; }
			if (!data.GetData(2, ref pitch)) { return; }
			if (!data.GetData(3, ref length)) { return; }

			if (!plane.IsValid)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Plane is invalid");

				return;
			}

			// Any frequency of 3 or more passes this check.
			if (frequency < 3)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Frequency must be bigger than three");

				return;
			}

			// Together with the next check, pitch must lie in [0, π/2): zero is accepted, while
			// π/2 (about 1.5708) and anything larger is rejected.
			if (pitch < 0.0)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Pitch must be bigger than zero");

				return;
			}

			if (pitch >= Math.PI / 2.0)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Pitch must be less than than {Math.PI / 2.0}");

				return;
			}

			if (length <= 0.0)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Length must be bigger than zero");

				return;
			}

			// The plane is passed straight to Create and no transform is applied afterwards here;
			// a null result is reported as an error.
			var polylines = PolarZonohedron.Create(plane, frequency, pitch, length);

			if (null == polylines)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Error calculating pola zonohedron");

				return;
			}

			// The active document's tolerance is given to both helpers, so the curves and the mesh
			// come from the same polylines with the same tolerance.
			var tolerance = DocumentTolerance();
			var curves = PolyhedraUtils.CurvesFromClosedPolylines(polylines, tolerance);
			var mesh = PolyhedraUtils.MeshFromClosedPolylines(polylines, tolerance);

			data.SetDataList(0, curves);
			data.SetData(1, mesh);
		}

		public override GH_Exposure Exposure => GH_Exposure.primary;
		protected override Bitmap Icon => Properties.Resources.PolarZonohedron_24x24;
		public override Guid ComponentGuid => new Guid("65eb215b-6f1f-4d6f-8ad9-156e490332db");
	}
}
