/*
 * Grasshopper component that builds a rhombic spirallohedron mesh from an arm count and a width,
 * resizes it, and places it on a plane at a scale. SolveInstance reads four inputs by index and
 * checks their ranges. It then calls RhombicSpirallohedron.CreateKArmed, passes the result through
 * PolyhedraUtils.UnitizeMesh, and applies one combined transform before output.
 */
using Grasshopper.Kernel;
using PolyhedraCommon;
using PolyhedraCommon.Geometry;
using Rhino.Geometry;
using System;
using System.Drawing;

namespace GhPolyhedra.Components
{
	public class RhombicSpirallohedronComponent : GH_Component
	{
		public RhombicSpirallohedronComponent()
			: base("Rhombic Spirallohedron", "Spirallohedron", "Create a rhombic spirallohedron", "Mesh", "Polyhedron")
		{
		}

		protected override void RegisterInputParams(GH_InputParamManager parameters)
		{
			if (null == parameters)
			{
				throw new ArgumentNullException(nameof(parameters));
			}

			parameters.AddPlaneParameter("Plane", "P", "Plane of rhombic spirallohedron", GH_ParamAccess.item, Plane.WorldXY);
			parameters.AddNumberParameter("Scale", "S", "Scale of rhombic spirallohedron", GH_ParamAccess.item, 1.0);
			parameters.AddIntegerParameter("Arms", "A", "Number of helical arms", GH_ParamAccess.item, 5);
			parameters.AddIntegerParameter("Width", "W", "Number of rhombi across each arm", GH_ParamAccess.item, 2);
		}

		protected override void RegisterOutputParams(GH_OutputParamManager parameters)
		{
			if (null == parameters)
			{
				throw new ArgumentNullException(nameof(parameters));
			}

			parameters.AddMeshParameter("Mesh", "M", "Resulting mesh", GH_ParamAccess.item);
		}
		protected override void SolveInstance(IGH_DataAccess data)
		{
			if (null == data)
			{
				throw new ArgumentNullException(nameof(data));
			}

			var plane = Plane.WorldXY;
			var scale = 1.0;
			var arms = 5;
			var width = 2;

			if (!data.GetData(0, ref plane)) { return; }
			if (!data.GetData(1, ref scale)) { return; }
			if (!data.GetData(2, ref arms)) { return; }
			if (!data.GetData(3, ref width)) { return; }

			if (!plane.IsValid)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Plane is invalid");

				return;
			}

			if (scale <= 0.0)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Scale must be bigger than zero");

				return;
			}

			// Arms must be 2 or more and width 1 or more; the defaults of 5 and 2 pass both
			// checks.
			if (arms < 2)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Arms must be at least two");

				return;
			}

			if (width < 1)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Width must be at least one");

				return;
			}

			// The third argument is passed as NaN, and a null result is reported as an error.
			var mesh = RhombicSpirallohedron.CreateKArmed(arms, width, double.NaN);

			if (null == mesh)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Error calculating rhombic spirallohedron");

				return;
			}

			// UnitizeMesh runs before the transform, so the Scale input acts on the mesh as
			// UnitizeMesh leaves it, not on the size CreateKArmed produced.
			PolyhedraUtils.UnitizeMesh(mesh);

			var toPlane = Transform.PlaneToPlane(Plane.WorldXY, plane);
			var xform = Transform.Scale(plane, scale, scale, scale);

			// The mesh is first mapped from WorldXY onto the plane, then scaled about the plane's
			// origin along its axes. With scale 3, a vertex that lands 1 unit from the plane
			// origin ends up 3 units away in the same direction.
			mesh.Transform(xform * toPlane);

			data.SetData(0, mesh);
		}

		public override GH_Exposure Exposure => GH_Exposure.primary;
		protected override Bitmap Icon => Properties.Resources.RhombicSpirallohedron_24x24;
		public override Guid ComponentGuid => new Guid("4bdc066d-d07d-4075-beea-2641c0f454ca");
	}
}
