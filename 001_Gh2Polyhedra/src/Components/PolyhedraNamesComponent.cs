/*
 * Lists the polyhedron names filed under one category of the shared polyhedron table. Process
 * reads the category text and returns without output or error when it is null or empty. Otherwise
 * it asks the table for that category's items and reports an error when the result is empty. A
 * valid category's names are written out as one twig.
 */
using GrasshopperIO;
using Grasshopper2.Components;
using Grasshopper2.Parameters;
using Grasshopper2.UI;
using Grasshopper2.UI.Icon;
using Grasshopper2.UI.Icon.Vector;
using Rhino.Collections;
using PolyhedraCommon.Library;

namespace Gh2Polyhedra.Components
{
  /// <summary>
  /// Polyhedra names component.
  /// </summary>
  [IoId("15e50768-86b9-461f-b491-ef1771d69798")]
  [Author("Sam Tinker")]
  public sealed class PolyhedraNamesComponent : Component
  {
    public PolyhedraNamesComponent()
      : base(new Nomen("Polyhedra Names", "Provides a list of polyhedra names based on a category", "Mesh", "Polyhedron", 0, Rank.Low))
    { }

    /// <summary>
    /// Restores the component from a reader when a file is loaded.
    /// </summary>
    public PolyhedraNamesComponent(IReader reader)
      : base(reader)
    { }

    protected override void AddInputs(InputAdder inputs)
    {
      // The empty default means the component stays silent until a category is supplied.
      inputs.AddText("Category", "C", "Category of polyhedra", Access.Item, Requirement.MayBeMissing)
        .Set(string.Empty);
    }

    protected override void AddOutputs(OutputAdder outputs)
    {
      outputs.AddText("Names", "N", "Names of polyhedron", Access.Twig);
    }

    protected override void Process(IDataAccess access)
    {
      access.GetItem(0, out string category);

      // An unset category produces no error, so a freshly placed component shows no warning.
      if (string.IsNullOrEmpty(category))
        return;

      var names = PolyhedronTable.ThePolyhedronTable.ItemsByCategory(category);
      // An empty array is treated as an unknown category and the text is echoed in the error
      // message.
      if (names.Length == 0)
      {
        access.AddError("Category not found", $"{category} not found.");
        return;
      }
      access.SetTwig(0, names);
    }

    protected override IIcon IconInternal => CreateVectorIcon();

    private static IIcon CreateVectorIcon()
    {
      var b = new Builder(24);
      IconArt.Coin(b, IconArt.SunPale, 1.6f);

      // Filled dots and lines drawn in separate blocks give the look of a bulleted list.
      using (b.WithFill(IconArt.Teal))
      {
        b.Circle(7, 8, 1.1);
        b.Circle(7, 12, 1.1);
        b.Circle(7, 16, 1.1);
      }
      using (b.WithEdge(IconArt.Teal, 1.4f))
      {
        b.Line(10, 8, 18, 8);
        b.Line(10, 12, 18, 12);
        b.Line(10, 16, 18, 16);
      }
      return new VectorIcon(b);
    }
  }
}
