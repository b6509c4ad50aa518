/*
 * Outputs the category list held by the shared polyhedron table, with no inputs. Process reads
 * PolyhedronTable.ThePolyhedronTable each run and writes its Categories as one twig. Those names
 * are the values the names component expects as its category input. The icon shows three bars
 * suggesting a list.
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
  /// Polyhedra categories component.
  /// </summary>
  [IoId("e632b8fd-1a8b-4206-94cc-aa8a9b5bfd11")]
  [Author("Sam Tinker")]
  public sealed class PolyhedraCategoriesComponent : Component
  {
    /// <summary>
    /// The extra arguments 0 and Rank.Low are passed to the Nomen along with the name, description
    /// and tab placement.
    /// </summary>
    public PolyhedraCategoriesComponent()
      : base(new Nomen("Polyhedra Categories", "Provides a list of polyhedra categories", "Mesh", "Polyhedron", 0, Rank.Low))
    { }

    /// <summary>
    /// Restores the component from saved data through the reader.
    /// </summary>
    public PolyhedraCategoriesComponent(IReader reader)
      : base(reader)
    { }

    protected override void AddInputs(InputAdder inputs)
    {
    }

    protected override void AddOutputs(OutputAdder outputs)
    {
      outputs.AddText("Categories", "C", "Polyhedra categories", Access.Twig);
    }

    protected override void Process(IDataAccess access)
    {
      // The table is fetched through the static property each run rather than stored in a field.
      var table = PolyhedronTable.ThePolyhedronTable;
      access.SetTwig(0, table.Categories);
    }

    protected override IIcon IconInternal => CreateVectorIcon();

    private static IIcon CreateVectorIcon()
    {
      var b = new Builder(24);
      IconArt.Coin(b, IconArt.SunPale, 1.6f);

      // The heavier 1.6 stroke makes the three bars read as a list at icon size.
      using (b.WithEdge(IconArt.Teal, 1.6f))
      {
        b.Line(6, 8, 18, 8);
        b.Line(6, 12, 18, 12);
        b.Line(6, 16, 18, 16);
      }
      return new VectorIcon(b);
    }
  }
}
