/*
 * Grasshopper component that looks up the polyhedron names for a category text in the shared
 * PolyhedronTable and outputs them as a list. An empty category gives no output and no message. A
 * category with no entries raises an error.
 */
using Grasshopper.Kernel;
using PolyhedraCommon.Library;
using System;
using System.Drawing;

namespace GhPolyhedra.Components
{
	public class PolyhedraNamesComponent : GH_Component
	{
		public PolyhedraNamesComponent() 
			: base("Polyhedra Names", "Polyhedra Names", "Provides a list of polyhedra names based for a category", "Mesh", "Polyhedron")
		{
		}

		protected override void RegisterInputParams(GH_InputParamManager parameters)
		{
			if (null == parameters)
			{
				throw new ArgumentNullException(nameof(parameters));
			}

			parameters.AddTextParameter("Category", "C", "Category of polyhedra", GH_ParamAccess.item, string.Empty);
		}

		protected override void RegisterOutputParams(GH_OutputParamManager parameters)
		{
			if (null == parameters)
			{
				throw new ArgumentNullException(nameof(parameters));
			}

			parameters.AddTextParameter("Names", "N", "Names of polyhedron", GH_ParamAccess.list);
		}
		protected override void SolveInstance(IGH_DataAccess data)
		{
			if (null == data)
			{
				throw new ArgumentNullException(nameof(data));
			}

			var category = string.Empty;

			if (!data.GetData(0, ref category))
			{
				return;
			}

			// The registered default is the empty string, so an unconnected input stops here
			// silently instead of being reported as not found.
			if (string.IsNullOrEmpty(category))
			{
				return;
			}

			var names = PolyhedronTable.ThePolyhedronTable.ItemsByCategory(category);

			// A zero-length result means the category is unknown; the error message echoes the
			// category text and nothing is output.
			if (0 == names.Length)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, category + " not found");

				return;
			}

			data.SetDataList(0, names);
		}

		public override GH_Exposure Exposure => GH_Exposure.secondary;
		protected override Bitmap Icon => Properties.Resources.PolyhedraNames_24x24;
		public override Guid ComponentGuid => new Guid("4611e471-1098-4868-8113-a505f24944d5");
	}
}
