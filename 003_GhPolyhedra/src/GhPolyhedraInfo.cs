/*
 * Supplies the plug-in metadata Grasshopper reads for this assembly: display name, icon,
 * description, author fields and a fixed assembly id.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace GhPolyhedra
{
  public class GhPolyhedraInfo : GH_AssemblyInfo
  {
    public override string Name => "Rhino Polyhedra";

    public override Bitmap Icon => Properties.Resources.GhPolyhedra;

    /// <summary>
    /// Keep this fixed, because Grasshopper uses the id to identify the assembly.
    /// </summary>
    public override Guid Id => new Guid("217ff11d-032d-4ac7-ae35-11ec16ba99cb");

    public override string AuthorName => "Sam Example";

    public override string AuthorContact => "https://author.example";

    public override string Description { get; } = "Polyhedra Plug-in for Grasshopper®";
  }
}
