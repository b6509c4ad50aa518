/*
 * A hidden command that places a zonohedron dome. It asks for a base point and a height measured
 * along the active construction plane's Z axis, then lets the user adjust rings, strut angle, cut
 * proportion and kite ratio. Interactive runs use ZomeDialog and scripted runs use a GetOption
 * loop; both work on the same ZomeViewModel and preview through ZomeConduit. The final dome is
 * built again, moved from world XY onto the chosen plane and added. The view-model settings and
 * height are kept on the command object as starting values for the next run.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Rhino.UI.Gumball;
using PolyhedraCommon.Geometry;

namespace RhinoPolyhedra.Commands.ZomeCommand
{
  [CommandStyle(Style.Hidden)]
  public class ZomeCommand : Command
  {
    /// <summary>
    /// Kept between runs, and replaced only after a dome has been added.
    /// </summary>
    ZomeViewModelSettings ViewModelSettings { get; set; } = ZomeViewModelSettings.Default();
    double Height { get; set; } = 1.0;

    public override string EnglishName => "Zome";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Get base point
      var gp = new GetPoint();
      gp.SetCommandPrompt("Base of zonohedron dome");
      gp.Get();
      if (gp.CommandResult() != Result.Success)
        return gp.CommandResult();

      var basePoint = gp.Point();
      var view = gp.View();
      if (null == view)
        return Result.Failure;

      // The construction plane is moved to the picked point so the dome sits on that plane at the
      // base.
      var plane = view.ActiveViewport.ConstructionPlane();
      plane.Origin = gp.Point();

      // Get Height
      gp.SetCommandPrompt("Height of zonohedron dome");
      gp.SetDefaultNumber(Height);
      gp.SetBasePoint(basePoint, true);
      gp.DrawLineFromPoint(basePoint, true);
      gp.AcceptNumber(true, false);
      gp.AcceptNothing(true);
      var line = new Line(basePoint, basePoint + plane.ZAxis);
      // The height pick is constrained to the line through the base along the plane normal, so
      // only the distance along it counts.
      gp.Constrain(line);

      // Pressing Enter, or any result not handled below, keeps the stored Height as the default.
      double height = Height;
      var result = gp.Get();
      if (result == GetResult.Number)
      {
        // Typed negative heights are made positive; anything below the model tolerance ends the
        // command with Nothing.
        height = Math.Abs(gp.Number());
        // Check for 0 length extrusion
        if (height < doc.ModelAbsoluteTolerance)
          return Result.Nothing;
      }
      else if (result == GetResult.Point)
      {
        height = gp.Point().DistanceTo(basePoint);
        // Check for 0 length extrusion
        if (height < doc.ModelAbsoluteTolerance)
          return Result.Nothing;
      }
      else if (result == GetResult.Cancel)
        return Result.Cancel;

      if (!RhinoMath.IsValidDouble(height))
        return Result.Nothing;

      var viewModel = new ZomeViewModel(ViewModelSettings) { Plane = plane, Height = height };

      var conduit = new ZomeConduit { Enabled = true };
      Mesh dome;

      if (mode == RunMode.Interactive)
      {
        // The dialog drives the conduit preview, and the conduit is turned off whatever the dialog
        // returns.
        Result dialogResult = new ZomeDialog(doc, conduit, viewModel).ShowSemiModal(doc, RhinoEtoApp.MainWindow);
        conduit.Enabled = false;

        if (dialogResult != Result.Success)
        {
          doc.Views.Redraw();

          return Result.Cancel;
        }
      }
      else
      {
        var getOption = new GetOption();
        getOption.SetCommandPrompt("Zonohedron dome options. Press Enter when done");
        getOption.AcceptNothing(true);

        GetResult res;
        while (true)
        {
          // Update the mesh based on option values
          var mesh = viewModel.CreateZome();
          // The preview mesh is built in world XY and moved onto the chosen plane, the same way as
          // the final dome.
          if (null != mesh)
          {
            var xform = Transform.PlaneToPlane(Plane.WorldXY, viewModel.Plane);
            mesh.Transform(xform);
            conduit.Mesh = mesh;
            conduit.BoundingBox = mesh.GetBoundingBox(true);
            doc.Views.Redraw();
          }

          // Get the command input. Need to rebuild geometry
          // when things change during get option loop
          getOption.ClearCommandOptions();

          // Options are rebuilt each pass from the view model so they show its current values,
          // including those reset by RestoreDefaults. Their limits match the dialog sliders.
          var count = new OptionInteger(viewModel.Count, 3, 25);
          int idxCountOption = getOption.AddOptionInteger("Rings", ref count, "Number of rings");

          var angleDegree = new OptionDouble(viewModel.AngleDegrees, 15, 80);
          int idxAngleOption = getOption.AddOptionDouble("Angle", ref angleDegree, "Angle of top struts to vertical");

          var cutProportion = new OptionDouble(viewModel.CutProportion, 0.1, 1.0);
          int idxCutProportionOption = getOption.AddOptionDouble("Proportion", ref cutProportion, "Cut proportion");

          var kiteRatio = new OptionDouble(viewModel.KiteRatio, 0.8, 1.2);
          int idxRatioOption = getOption.AddOptionDouble("Radio", ref kiteRatio, "Kite ratio");

          int idxDefaults = getOption.AddOption("RestoreDefaults");

          res = getOption.Get();
          if (res != GetResult.Option)
            break;

          // An option has been selected
          // Update which will cause the rebuild of geometry
          // due to the while loop
          var option = getOption.Option();
          if (option != null)
          {
            if (idxCountOption == option.Index)
            {
              viewModel.Count = count.CurrentValue;
            }
            else if (idxAngleOption == option.Index)
            {
              viewModel.AngleDegrees = angleDegree.CurrentValue;
            }
            else if (idxCutProportionOption == option.Index)
            {
              viewModel.CutProportion = cutProportion.CurrentValue;
            }
            else if (idxRatioOption == option.Index)
            {
              viewModel.KiteRatio = kiteRatio.CurrentValue;
            }
            else if (idxDefaults == option.Index)
            {
              viewModel.SetDefaults();
            }
          }
        }

        // Only Enter accepts the options; cancel or any other result removes the preview and
        // cancels the command.
        if (res != GetResult.Nothing)
        {          
          conduit.Enabled = false;
          doc.Views.Redraw();

          return Result.Cancel;
        }
      }

      conduit.Enabled = false;

      // The dome is built again from the final view-model state instead of reusing the preview
      // mesh.
      dome = viewModel.CreateZome();
      if (null != dome)
      {
        var xform = Transform.PlaneToPlane(Plane.WorldXY, viewModel.Plane);
        dome.Transform(xform);
        doc.Objects.Add(dome);

        // Save the settings
        ViewModelSettings = viewModel.GetSettings();
        Height = height;
      }
      doc.Views.Redraw();

      return Result.Success;
    }
  }
}
