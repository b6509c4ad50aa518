/*
 * Adds a polar zonohedron mesh that the user centers and scales. Frequency and pitch come from the
 * command's persistent Settings and are exposed as options. On each prompt pass, the polylines are
 * rebuilt on WorldXY, unitized, and handed to a GetPolyhedronPoint for preview. A picked point or
 * typed number becomes a transform through CalculateTransform. The polylines are then rebuilt,
 * meshed, transformed, named, and added, and the options are written back to Settings.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using PolyhedraCommon;
using RhinoPolyhedra.Helpers;

namespace RhinoPolyhedra.Commands;

public class PolarZonohedronCommand : Command
{
  private const int MIN_FREQUENCY = 3;
  private const int MAX_FREQUENCY = 100;
  private const int DEF_FREQUENCY = 8;
  private const double MIN_PITCH = 1.0;
  private const double MAX_PITCH = 89.0;
  private const double DEF_PITCH = 35.25;

  public override string EnglishName => "PolarZonohedron";

  protected override Result RunCommand(RhinoDoc doc, RunMode mode)
  {
    GetPoint gp = new();
    gp.SetCommandPrompt("Center of polar zonohedron");
    // This first prompt has no options, so any result other than success is returned directly.
    gp.Get();
    if(gp.CommandResult() != Result.Success)
      return gp.CommandResult();

    var center = gp.Point();

    // The stored frequency is read with the default and bounds; pitch is read with only a default
    // and is limited by the option below.
    int freq = Settings.GetInteger("Frequency", DEF_FREQUENCY, MIN_FREQUENCY, MAX_FREQUENCY);
    double pitch = Settings.GetDouble("Pitch", DEF_PITCH);

    OptionInteger optFrequency = new(freq, MIN_FREQUENCY, MAX_FREQUENCY);
    OptionDouble optPitch = new(pitch, MIN_PITCH, MAX_PITCH);

    GetPolyhedronPoint gs = new(center);
    gs.SetCommandPrompt("Scale factor or reference point");
    gs.AcceptNumber(true, false);
    gs.SetBasePoint(center, true);
    gs.DrawLineFromPoint(center, true);

    gs.AddOptionInteger("Frequency", ref optFrequency, "Frequency");
    gs.AddOptionDouble("Pitch", ref optPitch, "Pitch in degrees");

    Polyline[] polylines;
    var result = Result.Nothing;
    var xform = Transform.Identity;

    for(; ; )
    {
      // Rebuilt on every pass so a changed Frequency or Pitch shows in the preview; pitch is
      // converted from degrees to radians.
      polylines = PolyhedraCommon.Geometry.PolarZonohedron.Create(
        Plane.WorldXY,
        optFrequency.CurrentValue,
        RhinoMath.ToRadians(optPitch.CurrentValue));
      if(polylines == null)
      {
        RhinoApp.WriteLine("Unable to compute Polar Zonohedron.");
        return Result.Nothing;
      }
      // Unitized here and again before meshing, so the preview and the final mesh share one scale
      // for the transform.
      PolyhedraUtils.UnitizePolylines(polylines);
      gs.SetPolylines(polylines);

      var rc = gs.Get();
      if(rc == GetResult.Option)
      {
        continue;
      }
      if(rc == GetResult.Point)
      {
        var view = gs.View();
        // A failed CalculateTransform leaves result at Nothing, which the check after the loop
        // returns.
        if(view != null && gs.CalculateTransform(view.ActiveViewport, gs.Point(), ref xform))
        {
          result = xform.IsValid ? Result.Success : Result.Nothing;
        }
        break;
      }
      else if(rc == GetResult.Number)
      {
        var view = gs.View();
        // A typed scale is made positive before the transform is calculated.
        if(view != null && gs.CalculateTransform(view.ActiveViewport, double.Abs(gs.Number()), ref xform))
        {
          result = xform.IsValid ? Result.Success : Result.Nothing;
        }
      }
      else
      {
        result = Result.Cancel;
      }
      break;
    }

    if(result != Result.Success)
      return result;

    // Calculate the polar zonohedron
    polylines = PolyhedraCommon.Geometry.PolarZonohedron.Create(
        Plane.WorldXY,
        optFrequency.CurrentValue,
        RhinoMath.ToRadians(optPitch.CurrentValue));
    if(polylines == null)
    {
      RhinoApp.WriteLine("Unable to compute Polar Zonohedron.");
      return Result.Nothing;
    }
    PolyhedraUtils.UnitizePolylines(polylines);

    // Joins the closed face polylines using the model's absolute tolerance; a null result stops
    // the command.
    Mesh zono = PolyhedraUtils.MeshFromClosedPolylines(polylines, doc.ModelAbsoluteTolerance);
    if(zono == null)
    {
      RhinoApp.WriteLine("Unable to compute Polar Zonohedron.");
      return Result.Nothing;
    }
    zono.Transform(xform);

    ObjectAttributes zonoAttribs = doc.CreateDefaultAttributes();
    // The mesh object is named after the command's EnglishName.
    zonoAttribs.Name = EnglishName;
    doc.Objects.AddMesh(zono, zonoAttribs);
    doc.Views.Redraw();

    // Written only after a mesh was added, so a canceled or failed run leaves the stored values
    // unchanged.
    Settings.SetInteger("Frequency", optFrequency.CurrentValue);
    Settings.SetDouble("Pitch", optPitch.CurrentValue);

    return Result.Success;
  }
}
