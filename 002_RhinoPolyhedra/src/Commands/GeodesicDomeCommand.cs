/*
 * Adds a geodesic dome mesh to the document: it picks a center, then a radius or reference point
 * while a preview dome follows the cursor. Shape, frequency and portion start from the stored
 * settings. Changing one of them at the second prompt rebuilds the dome and asks again. The final
 * values are written back only when the dome is added.
 */
using System;
using System.Linq;
using PolyhedraCommon.Geometry;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoPolyhedra.Helpers;

namespace RhinoPolyhedra.Commands
{
  public class GeodesicDomeCommand : Command
  {
    /// <summary>
    /// Frequency is bounded by MIN_FREQUENCY and GeodesicDome.MaximumFrequency. Portion is bounded
    /// by 0.05 and 1, where 0.5 is a hemisphere and 1 is a full sphere.
    /// </summary>
    const int MIN_FREQUENCY = 1;
    const int DEF_FREQUENCY = 4;
    const double MIN_PORTION = 0.05;
    const double MAX_PORTION = 1;
    const double DEF_PORTION = 0.5;

    public override string EnglishName
    {
      get { return "Dome"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var get_point = new GetPoint();
      get_point.SetCommandPrompt("Center of geodesic dome");
      get_point.Get();
      if (get_point.CommandResult() != Result.Success)
        return get_point.CommandResult();

      var center_point = get_point.Point();
      var shape = Settings.GetEnumValue("Shape", GeodesicBaseShape.Icosahedron);
      var frequency = Settings.GetInteger("Frequency", DEF_FREQUENCY, MIN_FREQUENCY, GeodesicDome.MaximumFrequency);
      var portion = Settings.GetDouble("Portion", DEF_PORTION);

      var frequency_option = new OptionInteger(frequency, MIN_FREQUENCY, GeodesicDome.MaximumFrequency);
      var portion_option = new OptionDouble(portion, MIN_PORTION, MAX_PORTION);

      var gmp = new GetMeshPoint(center_point);
      gmp.SetCommandPrompt("Radius or reference point");
      gmp.AcceptNumber(true, false);
      gmp.SetBasePoint(center_point, true);
      gmp.DrawLineFromPoint(center_point, true);
      Mesh mesh;
      var xform = Transform.Identity;
      var rc = Result.Cancel;
      // Each pass rebuilds the dome from the current option values so the preview matches them,
      // and it only exits through the break after a non-option result.
      for (;;)
      {
        // Compute the dome.
        mesh = GeodesicDome.Create(shape, frequency_option.CurrentValue, portion_option.CurrentValue);
        if (mesh == null)
        {
          RhinoApp.WriteLine("Unable to compute Geodesic Dome.");
          return Result.Cancel;
        }

        // Add options to the GetPoint.
        gmp.Mesh = mesh;
        // Options are added again on every pass, so the old ones are cleared first to avoid
        // duplicates.
        gmp.ClearCommandOptions();
        var shape_list_index = gmp.AddOptionEnumList(
          "Shape",
          shape);
        gmp.AddOptionInteger(
          "Frequency",
          ref frequency_option,
          "Subdivision frequency (nV)");
        gmp.AddOptionDouble(
          "Portion",
          ref portion_option,
          "Fraction of the sphere height to keep (0.5 = hemisphere, 1.0 = full sphere)");

        // Get the point to scale the dome.
        var result = gmp.Get();
        // Choosing a command option loops to rebuild rather than ending the command.
        if (result == GetResult.Option)
        {
          // Return to the GetPoint loop if the user selected a new option.
          var option = gmp.Option();
          // The list index is a position in Enum.GetValues order. Frequency and portion need no
          // handling here, because their option objects are passed by ref and updated by the
          // getter.
          if (option != null && shape_list_index == option.Index)
          {
            var shapes = Enum.GetValues(typeof(GeodesicBaseShape)).Cast<GeodesicBaseShape>().ToList();
            shape = shapes[option.CurrentListOptionIndex];
          }
          continue;
        }

        // Calculate transformation
        if (result == GetResult.Point)
        {
          var rhino_view = gmp.View();
          if (rhino_view != null)
          {
            if (gmp.CalculateTransform(rhino_view.ActiveViewport, gmp.Point(), ref xform))
              rc = xform.IsValid ? Result.Success : Result.Cancel;
          }
        }
        else if (result == GetResult.Number)
        {
          var rhino_view = gmp.View();
          if (rhino_view != null)
          {
            // A negative typed radius is made positive before computing the transform.
            if (gmp.CalculateTransform(rhino_view.ActiveViewport, Math.Abs(gmp.Number()), ref xform))
              rc = xform.IsValid ? Result.Success : Result.Cancel;
          }
        }
        else
          rc = Result.Nothing;

        break;
      }

      if (rc != Result.Success)
        return rc;

      // Recompute the mesh with the final option values.
      mesh = GeodesicDome.Create(shape, frequency_option.CurrentValue, portion_option.CurrentValue);
      if (mesh == null)
      {
        RhinoApp.WriteLine("Unable to compute Geodesic Dome.");
        return Result.Cancel;
      }
      mesh.Transform(xform);

      // Add Geodesic dome to the document.
      var attr = doc.CreateDefaultAttributes();
      attr.Name = EnglishName;
      doc.Objects.AddMesh(mesh, attr);
      doc.Views.Redraw();

      // Update sticky.
      Settings.SetEnumValue("Shape", shape);
      Settings.SetInteger("Frequency", frequency_option.CurrentValue);
      Settings.SetDouble("Portion", portion_option.CurrentValue);
      return Result.Success;
    }
  }
}
