using System;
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
/// Represents a component for creating a rhombic spirallohedron.
/// </summary>
[Author("Dale Lanvanex")]
[IoId("de2e2569-dd51-436f-b35e-1c130ea27e03")]
public sealed class RhombicSpirallohedronComponent : Component
{
  #region Constructors
  /// <summary>
  /// Initializes a new instance of the <see cref="RhombicSpirallohedronComponent"/> class.
  /// </summary>
  public RhombicSpirallohedronComponent()
    : base(new Nomen("Spirallohedron", "Create a rhombic spirallohedron", "Mesh", "Polyhedron", 0, Rank.Earth))
  {
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="RhombicSpirallohedronComponent"/> class.
  /// </summary>
  /// <param name="reader">Reader to deserialize component from.</param>
  public RhombicSpirallohedronComponent(IReader reader)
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
    inputs.AddPlane("Plane", "P", "Plane of rhombic spirallohedron").Set(Plane.WorldXY);
    inputs.AddNumber("Scale", "S", "Scale of rhombic spirallohedron").Set(1.0);
    inputs.AddInteger("Arms", "A", "Number of helical arms").Set(5);
    inputs.AddInteger("Width", "W", "Number of rhombi across each arm").Set(2);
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
    // Input indices follow the order in AddInputs: 0 plane, 1 scale, 2 arms, 3 width.
    access.GetItem(0, out Plane plane);
    access.GetItem(1, out double scale);
    access.GetItem(2, out int arms);
    access.GetItem(3, out int width);

    if (!plane.IsValid)
    {
      access.AddError("Plane is invalid", "The input plane is not valid.");
      return;
    }
    if (scale <= 0.0)
    {
      access.AddError("Scale must be bigger than zero", "The scale value must be greater than zero.");
      return;
    }
    // Fewer than two arms cannot form the spiral, so it is rejected before generation.
    if (arms < 2)
    {
      access.AddError("Arms must be at least two", "The arms value must be two or greater.");
      return;
    }
    if (width < 1)
    {
      access.AddError("Width must be at least one", "The width value must be one or greater.");
      return;
    }

    // NaN is passed as the third argument rather than a computed value; a null result is reported
    // as an error below.
    Mesh? mesh = PolyhedraCommon.Geometry.RhombicSpirallohedron.CreateKArmed(arms, width, double.NaN);
    if (mesh is null)
    {
      access.AddError("Error calculating rhombic spirallohedron", "The rhombic spirallohedron could not be created.");
      return;
    }
    // The mesh is unitized first so the Scale input is an absolute size, independent of arm and
    // width counts.
    _ = PolyhedraCommon.PolyhedraUtils.UnitizeMesh(mesh);

    // The mesh is built around the world origin, so it is mapped onto the input plane first.
    Transform xf1 = Transform.PlaneToPlane(Plane.WorldXY, plane);
    // Scaling is about the target plane's origin, which is where the mesh sits after xf1; xf2 *
    // xf1 applies xf1 first.
    Transform xf2 = Transform.Scale(plane, scale, scale, scale);
    _ = mesh.Transform(xf2 * xf1);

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

    using (b.WithEdge(IconArt.Teal, 1.2f))
    {
      // 44 segments give 45 points, hence the (n + 1) * 2 interleaved x/y array.
      const int n = 44;
      double[] pts = new double[(n + 1) * 2];
      for (int j = 0; j <= n; ++j)
      {
        double t = j / (double)n;
        // 1.75 turns: t runs 0 to 1, so the angle ends at 3.5π.
        double ang = t * 2.0 * Math.PI * 1.75;
        // Radius grows from 1 to 8.5, keeping the spiral inside the 24-unit icon centred at 12.
        double rad = 1.0 + t * 7.5;
        pts[j * 2] = IconArt.Cx + (rad * Math.Cos(ang));
        pts[(j * 2) + 1] = IconArt.Cy + (rad * Math.Sin(ang));
      }
      b.Polyline(pts);
    }

    return new VectorIcon(b);
  }
  #endregion
}
