/*
 * Grasshopper component that builds a quad-faced sphere mesh from a subdivision count, then places
 * it on a user plane at a user scale. Grasshopper calls RegisterInputParams and
 * RegisterOutputParams to define three inputs and one output. SolveInstance then reads the inputs
 * by index and stops with an error message on any out-of-range value. It asks MeshSphere for the
 * mesh and applies one combined orient-and-scale transform before writing the result.
 */
using Grasshopper.Kernel;
using PolyhedraCommon.Geometry;
using Rhino.Geometry;
using System;
using System.Drawing;

namespace GhPolyhedra.Components
{
	public class MeshQuadSphereComponent : GH_Component
	{
		public MeshQuadSphereComponent()
			: base("Quad Sphere", "QuadSphere", "Create a mesh quad sphere", "Mesh", "Polyhedron")
		{
		}

		protected override void RegisterInputParams(GH_InputParamManager parameters)
		{
			if (null == parameters)
			{
				throw new ArgumentNullException(nameof(parameters));
			}

			parameters.AddPlaneParameter("Plane", "P", "Plane of mesh quad sphere", GH_ParamAccess.item, Plane.WorldXY);
			parameters.AddNumberParameter("Scale", "S", "Scale of  mesh quad sphere", GH_ParamAccess.item, 1.0);
			parameters.AddIntegerParameter("Density", "D", "Number of times to subdivide mesh quad sphere", GH_ParamAccess.item, 0);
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
			var density = 0;

			// Input indices follow the registration order in RegisterInputParams; if any read
			// fails, the solve ends with no output and no message.
			if (!data.GetData(0, ref plane)) { return; }
			if (!data.GetData(1, ref scale)) { return; }
			if (!data.GetData(2, ref density)) { return; }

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

			if (density < 0)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Density must be bigger than zero");

				return;
			}

			// Together with the previous check, density must lie from 0 up to
			// MeshQuadSphere.MaximumSubdivisions inclusive.
			if (density > MeshQuadSphere.MaximumSubdivisions)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Density must be less than than {MeshQuadSphere.MaximumSubdivisions}");

				return;
			}

			var mesh = MeshSphere.CreateQuadSphere(density);
			var toPlane = Transform.PlaneToPlane(Plane.WorldXY, plane);
			// Transforms compose right to left: the mesh is first mapped from WorldXY onto the
			// plane, then scaled about the plane's origin along its axes. With scale 2, a vertex
			// that lands 1 unit from the plane origin ends up 2 units away in the same direction.
			var xform = Transform.Scale(plane, scale, scale, scale) * toPlane;

			mesh.Transform(xform);

			data.SetData(0, mesh);
		}

		public override GH_Exposure Exposure => GH_Exposure.primary;
		protected override Bitmap Icon => Properties.Resources.MeshQuadSphere_24x24;
		public override Guid ComponentGuid => new Guid("0ab8b534-f9c8-4da5-9cc7-f09b4d730004");
	}
}
