/*
 * Asks for a center point, then previews a rhombic spirallohedron mesh while the user picks a
 * reference point or types a scale factor, with the arm count and arm width adjustable as options.
 * Each pass of the input loop rebuilds and unitizes the mesh from the current option values and
 * hands it to the GetMeshPoint for drawing. The final mesh is built again the same way,
 * transformed and added to the document. The option values are stored in Settings only after that
 * succeeds.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using PolyhedraCommon.Geometry;
using PolyhedraCommon;
using RhinoPolyhedra.Helpers;

namespace RhinoPolyhedra.Commands
{
  /// <summary>Creates general rhombic Spirallohedra</summary>
  public class RhombicSpirallohedronCommand : Command
  {
    /// <summary>
    /// Lower limits for the two options; they are both the defaults passed to Settings and the
    /// floor of each OptionInteger.
    /// </summary>
    const int MIN_COUNT = 3;
    const int MIN_WIDTH = 2;
    public override string EnglishName => "RhombicSpirallohedron";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var gp = new GetPoint();
      gp.SetCommandPrompt("Center of rhombic spirallohedron");
      gp.Get();
      if (gp.CommandResult() != Result.Success)
        return gp.CommandResult();
      var center = gp.Point();

      int count = Settings.GetInteger("Count", MIN_COUNT, MIN_COUNT, true);
      int width = Settings.GetInteger("Width", MIN_WIDTH, MIN_WIDTH, true);
      var countOption = new OptionInteger(count, true, MIN_COUNT);
      var widthOption = new OptionInteger(width, true, MIN_WIDTH);

      var gpTransform = new GetMeshPoint(center);
      gpTransform.SetCommandPrompt("Scale factor or reference point");
      gpTransform.AcceptNumber(true, false);
      gpTransform.SetBasePoint(center, true);
      gpTransform.DrawLineFromPoint(center, true);
      gpTransform.AddOptionInteger("Count", ref countOption, "Number of helical arms");
      gpTransform.AddOptionInteger("Width", ref widthOption, "Number of rhombi across each arm");

      Mesh mesh;
      Transform xform = Transform.Identity;
      Result rc = Result.Failure;
      GetResult res;

      while (true)
      {
        // Update the mesh based on option values
        mesh = RhombicSpirallohedron.CreateKArmed(countOption.CurrentValue, widthOption.CurrentValue);

        if (mesh == null)
        {
          RhinoApp.WriteLine("Unable to compute rhombic spirallohedron.");
          return Result.Failure;
        }

        // Unitize the mesh
        PolyhedraUtils.UnitizeMesh(mesh);

        // Update the mesh with the visual object
        gpTransform.Mesh = mesh;

        // Get the command input. Need to rebuild geometry
        // when things change
        res = gpTransform.Get();
        // Changing Count or Width returns Option, and continuing goes back to the top so the
        // preview is rebuilt with the new values before asking again.
        if (res == GetResult.Option)
          continue;

        // Figure out point input
        if (res == GetResult.Point)
        {
          var view = gpTransform.View();
          if (view != null)
          {
            var xformCalculated = gpTransform.CalculateTransform(view.ActiveViewport,
                                              gpTransform.Point(),
                                              ref xform);
            // If no view is available rc stays Failure, so the command returns Failure after the
            // loop.
            rc = (xformCalculated && xform.IsValid) ? Result.Success : Result.Failure;
          }
        }
        else if (res == GetResult.Number)
        {
          var view = gpTransform.View();
          if (view != null)
          {
            // A typed negative factor is made positive, so -2 scales the same as 2.
            var xformCalculated = gpTransform.CalculateTransform(view.ActiveViewport,
                                              Math.Abs(gpTransform.Number()),
                                              ref xform);
            rc = (xformCalculated && xform.IsValid ) ? Result.Success : Result.Failure;
          }
        }
        else
        {
          rc = Result.Cancel;
        }

        // Every result other than Option leaves the loop after a single pass.
        break;
      }

      if (rc != Result.Success)
        return rc;
      
      // A fresh mesh is built rather than reusing the preview object held by gpTransform, and it
      // is unitized the same way so the transform computed against the preview fits it.
      mesh = RhombicSpirallohedron.CreateKArmed(countOption.CurrentValue, widthOption.CurrentValue);
      if (mesh == null)
      {
        RhinoApp.WriteLine("Unable to compute Rhombic Spirallohedron.");
        return Result.Failure;
      }

      // Unitize the mesh
      PolyhedraUtils.UnitizeMesh(mesh);
      mesh.Transform(xform);

      var attr = doc.CreateDefaultAttributes();
      attr.Name = EnglishName;

      doc.Objects.AddMesh(mesh, attr);
      doc.Views.Redraw();
      // Option values are stored only after the mesh has been added, so a cancelled or failed run
      // keeps the previously stored values.
      Settings.SetInteger("Count", countOption.CurrentValue);
      Settings.SetInteger("Width", widthOption.CurrentValue);
      return Result.Success;
    }
  }
}
