/*
 * Turns a seed polyhedron, named by text or given as a closed mesh, into a new polyhedron by
 * running a Conway operator string on it, then places it on a plane at a scale. Process reads the
 * inputs by their registration index and checks the plane, scale and operators. It then resolves
 * the seed into a ConwayMesh and evaluates the operators. It emits both the face outlines as
 * curves and the mesh, all moved by one shared transform. Each failed step adds an error and
 * returns before any output is set.
 */
using System;
using System.Collections.Generic;
using Grasshopper2.Components;
using Grasshopper2.Data.Meta;
using Grasshopper2.Parameters;
using Grasshopper2.UI;
using Grasshopper2.UI.Icon;
using Grasshopper2.UI.Icon.Vector;
using GrasshopperIO;
using PolyhedraCommon.Geometry.Conway;
using Rhino.Geometry;
using Grasshopper2Access = Grasshopper2.Parameters.Access;

namespace Gh2Polyhedra.Components
{
  /// <summary>
  /// Applies a Conway operator stack to a seed polyhedron.
  /// </summary>
  [IoId("47e048e3-a060-4383-8e92-fe8024e96db3")]
  [Author("Dale Lanvanex")]
  public sealed class ConwayComponent : Component
  {
    /// <summary>
    /// Appended only to the failure reason for a supplied mesh seed; the leading space keeps it a
    /// separate sentence after the reason text.
    /// </summary>
    const string JoinHint = " If these are separate faces, join them into a single mesh first.";

    /// <inheritdoc/>
    public ConwayComponent()
      : base(new Nomen("Conway", "Apply Conway operators to a seed polyhedron", "Mesh", "Polyhedron", 0, Rank.WIPPrimary))
    { }

    /// <inheritdoc/>
    public ConwayComponent(IReader reader)
      : base(reader)
    { }

    /// <inheritdoc/>
    protected override void AddInputs(InputAdder inputs)
    {
      // The registration order fixes the indices Process reads: 0 seed, 1 mesh, 2 operators, 3
      // plane, 4 scale.
      inputs.AddText("Seed", "S", "Seed letter (T, C, O, D, I, Pn, An, Yn) or name of polyhedron. Ignored when Mesh is supplied", Grasshopper2Access.Item, Requirement.NotRecommended)
        .Set("C");
      inputs.AddMesh("Mesh", "M", "Optional seed mesh, overriding Seed. Must be a single closed mesh", Grasshopper2Access.Item, Requirement.Optional);
      inputs.AddText("Operators", "O", "Conway operators, applied right to left, e.g. \"ktd\" or \"kt(0.2)d\"", Grasshopper2Access.Item, Requirement.NotRecommended)
        .Set(string.Empty);
      inputs.AddPlane("Plane", "P", "Plane of polyhedron", Grasshopper2Access.Item, Requirement.NotRecommended)
        .Set(Plane.WorldXY);
      inputs.AddNumber("Scale", "SC", "Scale of polyhedron", Grasshopper2Access.Item, Requirement.NotRecommended)
        .Set(1.0);
    }

    /// <inheritdoc/>
    protected override void AddOutputs(OutputAdder outputs)
    {
      outputs.AddCurve("Curves", "C", "Resulting boundary curves", Grasshopper2Access.List);
      outputs.AddMesh("Mesh", "M", "Resulting mesh", Grasshopper2Access.Item);
    }

    /// <inheritdoc/>
    protected override void Process(IDataAccess access)
    {
      access.GetItem(0, out string seed);
      bool hasSeedMesh = access.GetItem(1, out Mesh seedMesh);
      access.GetItem(2, out string operators);
      access.GetItem(3, out Plane plane);
      access.GetItem(4, out double scale);

      // With neither a seed mesh nor seed text there is nothing to build, so the component returns
      // with no error and no output.
      if (!hasSeedMesh && string.IsNullOrWhiteSpace(seed))
      {
        return;
      }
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
      // Operator problems are reported before the seed is resolved, so a bad operator string hides
      // a bad seed.
      if (!TryValidateOperators(access, operators))
      {
        return;
      }

      // A supplied mesh wins over the seed text. The reason variable is declared in the first
      // branch and reused by the second, so it carries whichever resolver's message applies.
      ConwayMesh result = hasSeedMesh
        ? ConwaySeedResolver.FromMesh(seedMesh, out string reason)
        : ConwaySeedResolver.Resolve(seed, out reason);
      if (result is null)
      {
        access.AddError("Invalid seed", hasSeedMesh ? reason + JoinHint : reason);
        return;
      }

      // Any exception from evaluation becomes a component error carrying its message, so it never
      // leaves Process.
      try
      {
        result = ConwayNotation.Evaluate(result, operators);
      }
      catch (Exception ex)
      {
        access.AddError("Conway evaluation failed", ex.Message);
        return;
      }

      Transform toPlane = Transform.PlaneToPlane(Plane.WorldXY, plane);
      // The product applies the plane map first, then scales about the target plane's origin. Take
      // an unrotated plane at (5,0,0) and a scale of 2: a point at (1,0,0) moves to (6,0,0), then
      // to (7,0,0).
      Transform placement = Transform.Scale(plane, scale, scale, scale) * toPlane;

      // Every outline gets its own PolylineCurve, transformed with the same placement as the mesh
      // so that the curves and the mesh line up.
      Polyline[] polylines = result.ToPolylines();
      PolylineCurve[] curves = new PolylineCurve[polylines.Length];
      for (int i = 0; i < polylines.Length; i++)
      {
        PolylineCurve curve = new PolylineCurve(polylines[i]);
        curve.Transform(placement);
        curves[i] = curve;
      }

      Mesh resultMesh = result.ToRhinoMesh();
      resultMesh.Transform(placement);

      access.SetTwig(0, curves);
      access.SetItem(1, resultMesh);
    }

    /// <summary>Validates a caller's operator string token by token, reporting on failure.</summary>
    static bool TryValidateOperators(IDataAccess access, string operators)
    {
      // Checking happens in two passes. First, each token's symbol must be in the registry, and
      // the first unknown one is reported by name. Only then does ConwayNotation check the token
      // list as a whole.
      List<ConwayToken> tokens = ConwayNotation.Tokenize(operators);
      foreach (ConwayToken token in tokens)
      {
        if (!ConwayRegistry.TryGet(token.Symbol, out _))
        {
          access.AddError("Unsupported operator", $"'{token.Symbol}' is not a supported Conway operator.");
          return false;
        }
      }

      if (!ConwayNotation.TryValidateOperators(tokens, out string error))
      {
        access.AddError("Invalid operator stack", error);
        return false;
      }
      return true;
    }

    /// <inheritdoc/>
    protected override IIcon IconInternal => CreateVectorIcon();

    private static IIcon CreateVectorIcon()
    {
      // Draws on a 24 by 24 grid over the shared coin: two closed eight-vertex outlines, then
      // polylines and lines that join vertices of one outline to the other.
      Builder builder = new Builder(24);
      IconArt.Coin(builder, IconArt.SunPale);

      using (builder.WithEdge(IconArt.Teal, 1f))
      {
        IconArt.ClosedPolyline(builder, new double[] { 7.69, 5.69, 11.28, 4.11, 16.55, 5.92, 18.23, 9.29, 16.31, 14.24, 12.72, 15.82, 7.45, 14.02, 5.77, 10.64 });
        IconArt.ClosedPolyline(builder, new double[] { 12.72, 19.89, 16.31, 18.31, 18.23, 13.36, 16.55, 9.98, 11.28, 8.18, 7.69, 9.76, 5.77, 14.71, 7.45, 18.08 });

        builder.Polyline(new double[] { 16.31, 14.24, 19.9, 14.03, 19.9, 15.38, 16.31, 18.31 });
        builder.Polyline(new double[] { 12.72, 19.89, 9.12, 20.1, 9.12, 18.75, 12.72, 15.82 });
        builder.Polyline(new double[] { 16.55, 5.92, 14.88, 3.9, 14.88, 5.25, 16.55, 9.98 });
        builder.Polyline(new double[] { 7.69, 5.69, 4.1, 8.62, 4.1, 9.97, 7.69, 9.76 });

        builder.Line(18.23, 13.36, 19.9, 15.38);
        builder.Line(19.9, 14.03, 18.23, 9.29);
        builder.Line(11.28, 8.18, 14.88, 5.25);
        builder.Line(14.88, 3.9, 11.28, 4.11);
        builder.Line(7.45, 14.02, 9.12, 18.75);
        builder.Line(9.12, 20.1, 7.45, 18.08);
        builder.Line(5.77, 14.71, 4.1, 9.97);
        builder.Line(4.1, 8.62, 5.77, 10.64);
      }

      return new VectorIcon(builder);
    }
  }
}
