/*
 * Grasshopper component that builds a triangulated sphere mesh whose edges are limited by a
 * maximum length, then moves it onto a user plane. SolveInstance reads plane, radius and edge
 * length by index and stops with an error message on any invalid value. It builds the mesh at the
 * world origin through MeshSphere.CreateTriangleSphere and orients it with a single plane-to-plane
 * transform. Radius is applied during creation, so no separate scale step follows.
 */
using Grasshopper.Kernel;
using PolyhedraCommon.Geometry;
using Rhino.Geometry;
using System;
using System.Drawing;

namespace GhPolyhedra.Components
{
	public class MeshTriangleSphereComponent : GH_Component
	{
		public MeshTriangleSphereComponent()
			: base("Triangle Sphere", "TriSphere", "Create a triangulated mesh sphere with a maximum edge length", "Mesh", "Polyhedron") 
		{
		}

		protected override void RegisterInputParams(GH_InputParamManager parameters)
		{
			if (null == parameters)
			{
				throw new ArgumentNullException(nameof(parameters));
			}

			parameters.AddPlaneParameter("Plane", "P", "Plane of mesh triangle sphere", GH_ParamAccess.item, Plane.WorldXY);
			parameters.AddNumberParameter("Radius", "R", "Radius of mesh triangle sphere", GH_ParamAccess.item, 1.0);
			parameters.AddNumberParameter("MaxEdgeLength", "L", "Maximum mesh edge length", GH_ParamAccess.item, 1.0);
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
			var radius = 1.0;
			var maxEdgeLength = 1.0;

			// A failed read ends the solve with no output; indices match the order set in
			// RegisterInputParams.
			if (!data.GetData(0, ref plane)) { return; }
			if (!data.GetData(1, ref radius)) { return; }
			if (!data.GetData(2, ref maxEdgeLength)) { return; }

			if (!plane.IsValid)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Plane is invalid");

				return;
			}

			// Radius and edge length must be strictly positive.
			if (radius <= 0.0)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Radius must be bigger than zero");

				return;
			}

			if (maxEdgeLength <= 0.0)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "MaxEdgeLength must be bigger than zero");

				return;
			}

			var mesh = MeshSphere.CreateTriangleSphere(Point3d.Origin, radius, maxEdgeLength);

			// A null result from CreateTriangleSphere is reported as an error instead of being
			// passed downstream.
			if (null == mesh)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Error calculating triangle sphere");

				return;
			}

			// The mesh is built around Point3d.Origin, so mapping WorldXY to the input plane puts
			// that center on the plane origin and aligns the mesh with the plane's axes.
			var toPlane = Transform.PlaneToPlane(Plane.WorldXY, plane);

			mesh.Transform(toPlane);

			data.SetData(0, mesh);
		}

		public override GH_Exposure Exposure => GH_Exposure.primary;
		protected override Bitmap Icon => Properties.Resources.MeshTriangleSphere_24x24;
		public override Guid ComponentGuid => new Guid("82d73bdd-2f4b-4074-b689-40f2de008b98");
	}
}
