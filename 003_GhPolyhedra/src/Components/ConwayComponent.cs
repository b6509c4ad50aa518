/*
 * Grasshopper component that builds a polyhedron from a seed and a string of Conway operators,
 * then places it on a plane at a given scale. SolveInstance reads and checks the inputs, validates
 * the operator string through TryValidateOperators, and resolves the seed from either the optional
 * mesh or the seed text. It then evaluates the operators with ConwayNotation and moves the result
 * into place. Each polyline of the result becomes a curve, and the whole result is also output as
 * one mesh. Any failed check adds an error message and leaves the outputs unset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using PolyhedraCommon.Geometry.Conway;
using Rhino.Geometry;

namespace GhPolyhedra.Components
{
  public class ConwayComponent : GH_Component
  {
    /// <summary>
    /// Appended only to resolve errors that come from the Mesh input, not to errors from the seed
    /// name.
    /// </summary>
    private const string JoinHint = " If these are separate faces, join them into a single mesh first.";

    public ConwayComponent()
      : base("Conway", "Conway", "Apply Conway operators to a seed polyhedron", "Mesh", "Polyhedron")
    {
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager parameters)
    {
      if (parameters is null) throw new ArgumentNullException(nameof(parameters));

      parameters.AddTextParameter("Seed", "S", "Seed letter (T, C, O, D, I, Pn, An, Yn) or name of polyhedron. Ignored when Mesh is connected", GH_ParamAccess.item, "C");
      parameters.AddMeshParameter("Mesh", "M", "Seed mesh, overriding Seed. Must be a single closed mesh", GH_ParamAccess.item);
      parameters.AddTextParameter("Operators", "O", "Conway operators, applied right to left, e.g. \"ktd\" or \"kt(0.2)d\"", GH_ParamAccess.item, string.Empty);
      parameters.AddPlaneParameter("Plane", "P", "Plane of polyhedron", GH_ParamAccess.item, Plane.WorldXY);
      parameters.AddNumberParameter("Scale", "SC", "Scale of polyhedron", GH_ParamAccess.item, 1.0);
      // Only the mesh input is optional. When it is unwired, GetData at index 1 returns false, and
      // SolveInstance uses that to choose between the mesh seed and the named seed.
      parameters[1].Optional = true;
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager parameters)
    {
      if (parameters is null) throw new ArgumentNullException(nameof(parameters));

      parameters.AddCurveParameter("Curves", "C", "Resulting boundary curves", GH_ParamAccess.list);
      parameters.AddMeshParameter("Mesh", "M", "Resulting mesh", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess data)
    {
      if (data is null) throw new ArgumentNullException(nameof(data));

      // Clears any message left under the component by an earlier solve.
      Message = null;

      string seed = string.Empty;
      Mesh seedMesh = null;
      string operators = string.Empty;
      Plane plane = Plane.WorldXY;
      double scale = 1d;

      // Retrieve input data
      if (!data.GetData(0, ref seed)) return;
      bool hasMesh = data.GetData(1, ref seedMesh);
      if (!data.GetData(2, ref operators)) return;
      if (!data.GetData(3, ref plane)) return;
      if (!data.GetData(4, ref scale)) return;

      // A blank seed name with no mesh counts as nothing to build, so the method returns without
      // an error.
      if (!hasMesh && string.IsNullOrWhiteSpace(seed))
        return;
      if (!plane.IsValid)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Plane is invalid");
        return;
      }
      if (scale <= 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Scale must be bigger than zero");
        return;
      }

      // Operators are checked before the seed is resolved, so a bad operator string is reported
      // even when the seed is also bad.
      if (!TryValidateOperators(operators))
        return;

      // Resolve the seed: the Mesh input takes precedence over the Seed name
      ConwayMesh seedPolyhedron = hasMesh
        ? ConwaySeedResolver.FromMesh(seedMesh, out string resolveError)
        : ConwaySeedResolver.Resolve(seed, out resolveError);
      if (seedPolyhedron is null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, hasMesh ? resolveError + JoinHint : resolveError);
        return;
      }

      ConwayMesh result;
      // Evaluation failures arrive as an exception, and its message becomes the component error so
      // the solve ends quietly.
      try
      {
        result = ConwayNotation.Evaluate(seedPolyhedron, operators);
      }
      catch (Exception ex)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
        return;
      }

      // World space is requested as the plane's rotation followed by a uniform scale
      Transform toPlane = Transform.PlaneToPlane(Plane.WorldXY, plane);
      // Rhino applies the right-hand transform first, so a world point is mapped onto the plane
      // and then scaled about the plane origin. With plane origin (10,0,0), world axes and scale
      // 2, the point (1,0,0) goes to (11,0,0) and then to (12,0,0).
      Transform space = Transform.Scale(plane, scale, scale, scale) * toPlane;

      var curves = new List<Curve>();
      foreach (Polyline polyline in result.ToPolylines())
      {
        var curve = new PolylineCurve(polyline);
        curve.Transform(space);
        curves.Add(curve);
      }

      Mesh mesh = result.ToRhinoMesh();
      mesh.Transform(space);

      // Store the data
      data.SetDataList(0, curves);
      data.SetData(1, mesh);
    }

    /// <summary>
    /// The method first checks each token's symbol against ConwayRegistry, so an unknown symbol is
    /// reported by name. It then lets ConwayNotation check the token sequence as a whole. The loop
    /// stops at the first symbol missing from the registry, and the sequence check never runs after
    /// that. The method adds exactly one error before returning false.
    /// </summary>
    private bool TryValidateOperators(string operators)
    {
      var tokens = ConwayNotation.Tokenize(operators);
      foreach (ConwayToken token in tokens)
      {
        if (!ConwayRegistry.TryGet(token.Symbol, out ConwayOperatorInfo _))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{token.Symbol}' is not a supported Conway operator");
          return false;
        }
      }
      if (!ConwayNotation.TryValidateOperators(tokens, out string error))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, error);
        return false;
      }
      return true;
    }

    public override GH_Exposure Exposure => GH_Exposure.secondary;

    protected override Bitmap Icon => Properties.Resources.Conway_24x24;

    /// <summary>
    /// Grasshopper identifies this component in saved definitions by this GUID, so it must not
    /// change.
    /// </summary>
    public override Guid ComponentGuid => new Guid("cbb3961a-cab7-4cec-8ecb-6a67a6c9a437");
  }
}
