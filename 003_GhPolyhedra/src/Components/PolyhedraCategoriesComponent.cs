/*
 * Grasshopper component with no inputs that outputs, as a text list, the category names held by
 * the shared PolyhedronTable instance. Those texts are what the Polyhedra Names component takes as
 * its category input.
 */
using Grasshopper.Kernel;
using PolyhedraCommon.Library;
using System;
using System.Drawing;

namespace GhPolyhedra.Components
{
	public class PolyhedraCategoriesComponent : GH_Component
	{
		public PolyhedraCategoriesComponent() 
			: base("Polyhedra Categories", "Polyhedra Categories", "Provides a list of polyhedra categories", "Mesh", "Polyhedron") 
		{
		}

		/// <summary>
		/// No inputs are registered, so SolveInstance reads nothing and publishes the current
		/// table's categories each time it runs.
		/// </summary>
		protected override void RegisterInputParams(GH_InputParamManager parameters)
		{
		}

		protected override void RegisterOutputParams(GH_OutputParamManager parameters)
		{
			if (null == parameters)
			{
				throw new ArgumentNullException(nameof(parameters));
			}

			parameters.AddTextParameter("Categories", "C", "Polyhedra categories", GH_ParamAccess.list);
		}
		protected override void SolveInstance(IGH_DataAccess data)
		{
			var table = PolyhedronTable.ThePolyhedronTable;

			data.SetDataList(0, table.Categories);
		}

		public override GH_Exposure Exposure => GH_Exposure.secondary;
		protected override Bitmap Icon => Properties.Resources.PolyhedraCategories_24x24;
		public override Guid ComponentGuid => new Guid("6d9a30db-8630-4310-8621-536cb1368ce0");
	}
}
