/*
 * Grasshopper component that builds a named polyhedron from the shared PolyhedronTable, places it
 * on a plane at a scale, and outputs face curves, face meshes and a solid flag. SolveInstance
 * resolves the text to a Type, first as a name and then as a type key. It instantiates that type
 * by reflection and calls Create to fill its faces. It transforms each face polyline in place and
 * only then converts the faces using the document tolerance.
 */
using Grasshopper.Kernel;
using PolyhedraCommon.Library;
using Rhino.Geometry;
using System;
using System.Drawing;

namespace GhPolyhedra.Components
{
	public class PolyhedronComponent : GH_Component
	{
		public PolyhedronComponent()
			: base("Polyhedron", "Polyhedron", "Create a polyhedron", "Mesh", "Polyhedron")
		{
		}

		protected override void RegisterInputParams(GH_InputParamManager parameters)
		{
			if (null == parameters)
			{
				throw new ArgumentNullException(nameof(parameters));
			}

			parameters.AddTextParameter("Name", "N", "Name of polyhedron", GH_ParamAccess.item, string.Empty);
			parameters.AddPlaneParameter("Plane", "P", "Plane of polyhedron", GH_ParamAccess.item, Plane.WorldXY);
			parameters.AddNumberParameter("Scale", "S", "Scale of polyhedron", GH_ParamAccess.item, 1.0);
		}

		protected override void RegisterOutputParams(GH_OutputParamManager parameters)
		{
			if (null == parameters)
			{
				throw new ArgumentNullException(nameof(parameters));
			}

			parameters.AddCurveParameter("Curves", "C", "Resulting boundary curves", GH_ParamAccess.list);
			parameters.AddMeshParameter("Meshes", "M", "Resulting meshes", GH_ParamAccess.list);
			parameters.AddBooleanParameter("Solid", "SD", "Resulting polyhedron is solid", GH_ParamAccess.item);
		}
		protected override void SolveInstance(IGH_DataAccess data)
		{
			if (null == data)
			{
				throw new ArgumentNullException(nameof(data));
			}

			var name = string.Empty;
			var plane = Plane.WorldXY;
			var scale = 1.0;

			if (!data.GetData(0, ref name)) { return; }
			if (!data.GetData(1, ref plane)) { return; }
			if (!data.GetData(2, ref scale)) { return; }

			// An empty name, which is the registered default, ends the solve silently with no
			// outputs.
			if (string.IsNullOrEmpty(name))
			{
				return;
			}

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

			var table = PolyhedronTable.ThePolyhedronTable;
			// FindByName is tried first, and FindByType is used only when it returns null, so a
			// string that matches both resolves through the name.
			var type = table.FindByName(name) ?? table.FindByType(name);

			if (null == type)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, name + " not found");

				return;
			}

			// The created object must be a Polyhedron and Create must return true; either failure
			// produces the same creation error message.
			if (!(Activator.CreateInstance(type) is Polyhedron polyhedron) || !polyhedron.Create())
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, name + " creation error");

				return;
			}

			var toPlane = Transform.PlaneToPlane(Plane.WorldXY, plane);
			var xform = Transform.Scale(plane, scale, scale, scale) * toPlane;

			// Faces are transformed in place before ToCurves and ToMeshFaces run, so both outputs
			// reflect the plane and scale. The transform maps WorldXY onto the plane first, then
			// scales about the plane origin.
			foreach (var polyline in polyhedron.Faces)
			{
				polyline.Transform(xform);
			}

			var tolerance = DocumentTolerance();

			data.SetDataList(0, polyhedron.ToCurves(tolerance));
			data.SetDataList(1, polyhedron.ToMeshFaces(tolerance));
			data.SetData(2, polyhedron.IsSolid);
		}

		public override GH_Exposure Exposure => GH_Exposure.primary;
		protected override Bitmap Icon => Properties.Resources.Polyhedron_24x24;
		public override Guid ComponentGuid => new Guid("e09a90a0-cfda-48b3-b01c-fa4654cf18b5");
	}
}
