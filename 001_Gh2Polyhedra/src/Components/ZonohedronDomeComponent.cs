using Gh2Polyhedra;
using Grasshopper2.Components;
using Grasshopper2.Data.Meta;
using Grasshopper2.Parameters;
using Grasshopper2.UI;
using Grasshopper2.UI.Icon;
using Grasshopper2.UI.Icon.Vector;
using GrasshopperIO;
using Rhino.Geometry;

namespace Gh2Polyhedra.Components;

/// <summary>
/// Represents a component for creating a zonohedron dome.
/// </summary>
[Author("Dale Lanvanex")]
[IoId("0bbf0f1f-87c2-4615-a9d0-3acfbb12d5b0")]
public sealed class ZonohedronDomeComponent : Component
{
  #region Constructors
  /// <summary>
  /// Initializes a new instance of the <see cref="ZonohedronDomeComponent"/> class.
  /// </summary>
  public ZonohedronDomeComponent()
    : base(new Nomen("Zome", "Create a zonohedron dome", "Mesh", "Polyhedron", 0, Rank.Earth))
  {
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="ZonohedronDomeComponent"/> class.
  /// </summary>
  /// <param name="reader">Reader to deserialize component from.</param>
  public ZonohedronDomeComponent(IReader reader)
    : base(reader)
  {
  }
  #endregion
  #region Input and output
  /// <summary>
  /// Adds inputs to the component.
  /// </summary>
  /// <param name="inputs">Input adder.</param>
  protected override void AddInputs(InputAdder inputs)
  {
    inputs.AddPlane("Plane", "P", "Base plane of zome").Set(Plane.WorldXY);
    inputs.AddNumber("Height", "H", "Height of zome").Set(10.0);
    inputs.AddInteger("Rings", "N", "Number of rings").Set(18);
    inputs.AddNumber("Angle", "A", "Angle of the top struts to vertical, in degrees").Set(58.6);
    inputs.AddNumber("Proportion", "C", "Cut proportion (fraction of the full polar height kept)").Set(0.5252);
    inputs.AddNumber("Ratio", "K", "Kite ratio (1.0 = rhombi)").Set(1.033);
  }

  /// <summary>
  /// Adds outputs to the component.
  /// </summary>
  /// <param name="outputs">Output adder.</param>
  protected override void AddOutputs(OutputAdder outputs)
  {
    outputs.AddMesh("Mesh", "M", "Resulting mesh");
  }

  /// <summary>
  /// Processes data.
  /// </summary>
  /// <param name="access">Data access.</param>
  protected override void Process(IDataAccess access)
  {
    // Index order follows AddInputs: plane, height, rings, angle, proportion, ratio.
    access.GetItem(0, out Plane plane);
    access.GetItem(1, out double height);
    access.GetItem(2, out int rings);
    access.GetItem(3, out double angle);
    access.GetItem(4, out double proportion);
    access.GetItem(5, out double ratio);

    if (!plane.IsValid)
    {
      access.AddError("Plane is invalid", "The input plane is not valid.");
      return;
    }
    // Only plane and height are checked here; rings, angle, proportion and ratio go unchecked to
    // ZonohedronDome.Create, and a null result is reported as an error.
    if (height <= 0.0)
    {
      access.AddError("Height must be bigger than zero", "The height value must be greater than zero.");
      return;
    }

    Mesh? mesh = PolyhedraCommon.Geometry.ZonohedronDome.Create(rings, height, angle, proportion, ratio);
    if (mesh is null)
    {
      access.AddError("Error calculating zome", "The zonohedron dome could not be created.");
      return;
    }

    // No scale step here: the height input already sets the size, so the mesh is only mapped from
    // world XY onto the base plane.
    Transform xf = Transform.PlaneToPlane(Plane.WorldXY, plane);
    _ = mesh.Transform(xf);

    access.SetItem(0, mesh);
  }
  #endregion
  #region Icon

  /// <summary>
  /// Returns the icon for the component.
  /// </summary>
  /// <returns>Icon.</returns>
  protected override IIcon? IconInternal => CreateVectorIcon();

  private static IIcon CreateVectorIcon()
  {
    var b = new Builder(24);
    IconArt.Coin(b, IconArt.SunPale, 1.6f);

    using (b.WithEdge(IconArt.Teal, 1.0f))
    {
      // Outer diamond with corners 8.5 units from the centre at (12, 12).
      IconArt.ClosedPolyline(b, new[] {
        12.0, 3.5, 20.5, 12.0,
        12.0, 20.5, 3.5, 12.0 });

      // Inner diamond with corners 4 units from the centre, nested inside the outer one.
      IconArt.ClosedPolyline(b, new[] {
        12.0, 8.0, 16.0, 12.0,
        12.0, 16.0, 8.0, 12.0 });
    }

    return new VectorIcon(b);
  }
  #endregion
}
