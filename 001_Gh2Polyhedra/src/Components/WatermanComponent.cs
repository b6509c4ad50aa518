using System;
using Gh2Polyhedra;
using Grasshopper2.Components;
using Grasshopper2.Data.Meta;
using Grasshopper2.Parameters;
using Grasshopper2.UI;
using Grasshopper2.UI.Icon;
using Grasshopper2.UI.Icon.Vector;
using GrasshopperIO;
using PolyhedraCommon.Geometry;
using Rhino.Geometry;

namespace Gh2Polyhedra.Components;

/// <summary>
/// Represents a component for creating a Waterman polyhedron.
/// </summary>
[Author("Dale Lanvanex")]
[IoId("9b12e1c3-cb91-4e96-8da9-690a4d92f15c")]
public sealed class WatermanComponent : Component
{
  #region Constructors
  /// <summary>
  /// Initializes a new instance of the <see cref="WatermanComponent"/> class.
  /// </summary>
  public WatermanComponent()
    : base(new Nomen("Waterman", "Create a Waterman polyhedron", "Mesh", "Polyhedron", 0, Rank.Earth))
  {
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="WatermanComponent"/> class.
  /// </summary>
  /// <param name="reader">Reader to deserialize component from.</param>
  public WatermanComponent(IReader reader)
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
    inputs.AddPlane("Plane", "P", "Plane of Waterman polyhedron").Set(Plane.WorldXY);
    inputs.AddNumber("Scale", "S", "Scale of Waterman polyhedron").Set(1.0);
    inputs.AddInteger("Root", "R", "Defines CCP spheres with radius of sqrt(root)").Set(1);
    inputs.AddInteger("Origin", "O", "Sweep origin: 0=Atom Center, 1=Touch Point, 2=Triangle Void, 3=Triangle Void Dual, 4=Tetrahedral Void, 5=Atom/Void Midpoint, 6=Octahedral Void").Set(0);
  }

  /// <summary>
  /// Adds outputs to the component.
  /// </summary>
  /// <param name="outputs">Output adder.</param>
  protected override void AddOutputs(OutputAdder outputs)
  {
    outputs.AddCurve("Curves", "C", "Resulting boundary curves").MarkList();
    outputs.AddMesh("Mesh", "M", "Resulting mesh");
  }

  /// <summary>
  /// Processes data.
  /// </summary>
  /// <param name="access">Data access.</param>
  protected override void Process(IDataAccess access)
  {
    // Input indices follow the order in AddInputs: 0 plane, 1 scale, 2 root, 3 origin.
    access.GetItem(0, out Plane plane);
    access.GetItem(1, out double scale);
    access.GetItem(2, out int root);
    access.GetItem(3, out int origin);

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
    if (root < 1)
    {
      access.AddError("Root is out of range", "Root must be greater than or equal to one.");
      return;
    }
    // The integer is cast to WatermanOrigin and checked with Enum.IsDefined, so only defined
    // members pass; the error text assumes these are 0 to 6, matching the input description.
    if (!Enum.IsDefined((WatermanOrigin)origin))
    {
      access.AddError("Origin is out of range", "Origin must be from 0 to 6.");
      return;
    }

    // Each closed loop is one boundary outline of the polyhedron, still in world coordinates
    // around the origin.
    Polyline[]? loops = WatermanPolyhedron.Create(root, (WatermanOrigin)origin, true);
    if (loops is null)
    {
      access.AddError("Error calculating Waterman lattice", "The Waterman polyhedron could not be created.");
      return;
    }

    Transform xf1 = Transform.PlaneToPlane(Plane.WorldXY, plane);
    Transform xf2 = Transform.Scale(plane, scale, scale, scale);
    // Scaling is about the target plane's origin, which is where the geometry sits after xf1; xf2
    // * xf1 applies xf1 first.
    Transform xf = xf2 * xf1;
    foreach (Polyline loop in loops)
    {
      // The transform changes the loop in place; the curves and mesh below depend on that.
      _ = loop.Transform(xf);
    }

    // Document tolerance is used both for curve building and for joining faces into the mesh.
    double tolerance = Gh2PolyhedraUtils.DocumentTolerance();
    PolylineCurve[]? curves = PolyhedraCommon.PolyhedraUtils.CurvesFromClosedPolylines(loops, tolerance);
    Mesh? mesh = PolyhedraCommon.PolyhedraUtils.MeshFromClosedPolylines(loops, tolerance);

    // Curves and mesh are built independently from the same loops; either may be null and is set
    // as is.
    access.SetTwig(0, curves);
    access.SetItem(1, mesh);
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

    // A 7-atom CCP cluster — recognisable as Waterman's sphere lattice at icon size.
    using (b.WithEdge(IconArt.Teal, 0.9f))
    {
      b.Circle(IconArt.Cx, IconArt.Cy, 3.2);
      for (int k = 0; k < 6; ++k)
      {
        // Six neighbours at 60° steps, 6.4 from the centre, twice the 3.2 radius, so each circle
        // touches the centre circle.
        double ang = k * Math.PI / 3.0;
        b.Circle(IconArt.Cx + (6.4 * Math.Cos(ang)), IconArt.Cy + (6.4 * Math.Sin(ang)), 3.2);
      }
    }

    return new VectorIcon(b);
  }
  #endregion
}
