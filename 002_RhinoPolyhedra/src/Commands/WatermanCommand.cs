/*
 * Asks for a center, then previews a Waterman polyhedron as polylines while the user chooses root,
 * origin type and colorizing, and finally picks a reference point or types a scale factor. The
 * polylines are recomputed only when root or origin change; colorizing affects only the output.
 * Once the transform is found, the same polylines are transformed in place and turned into meshes.
 * The result is either one mesh per face, each with its own color in a new group, or a single
 * named mesh. The three choices are written back to Settings at the end.
 */
using System;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using PolyhedraCommon.Geometry;
using PolyhedraCommon;
using RhinoPolyhedra.Helpers;
using Rhino.DocObjects;

namespace RhinoPolyhedra.Commands
{
  /// <summary>Creates Waterman polyhedron</summary>
  public class WatermanCommand : Command
  {
    // Lower bound for the root, used both when reading the stored value and for the Root option.
    const int MIN_ROOT = 1;
    /// <summary>
    /// Upper bound for the root; the Root option refuses values above it.
    /// </summary>
    const int MAX_ROOT = 100000;
    public override string EnglishName => "Waterman";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var gp = new GetPoint();
      gp.SetCommandPrompt("Center of Waterman polyhedron");
      gp.Get();
      if (gp.CommandResult() != Result.Success)
        return gp.CommandResult();

      var center = gp.Point();
      // A stored root outside MIN_ROOT to MAX_ROOT is replaced by the default of 1.
      int waterman_root = Settings.GetInteger("Root", 1, MIN_ROOT, MAX_ROOT);
      bool colorized = Settings.GetBool("Colorize", false);
      var origin_type = Settings.GetEnumValue<WatermanOrigin>("Origin", WatermanOrigin.AtomCenter);

      var gpTransform = new GetPolyhedronPoint(center);
      gpTransform.SetCommandPrompt("Scale factor or reference point");
      gpTransform.AcceptNumber(true, false);
      gpTransform.SetBasePoint(center, true);
      gpTransform.DrawLineFromPoint(center, true);

      Polyline[] polylines = null;
      // Starts true so the first pass computes the polylines; later passes recompute only after
      // Root or Origin change.
      bool update_polylines = true;

      var root_option = new OptionInteger(waterman_root, MIN_ROOT, MAX_ROOT);
      var colorized_option = new OptionToggle(colorized, "No", "Yes");

      Transform xform = Transform.Identity;
      Result rc = Result.Failure;
      GetResult res;
      // This loop is necessary to update the GUI based on user input
      while (true)
      {
        // This does geometry calculations that are updated
        // whenever the user presses a key cord for an option
        gpTransform.ClearCommandOptions(); 

        // Update the mesh based on command option
        if(update_polylines==true)
        { 
          polylines = WatermanPolyhedron.Create(waterman_root, origin_type);

          if (polylines == null)
          {
            RhinoApp.WriteLine("Unable to calculate Waterman polyhedron.");
            return Result.Failure;
          }

          gpTransform.SetPolylines(polylines);
          update_polylines = false;
        }
        
        // Options are cleared and re-added every pass because the enum list takes origin_type by
        // value and must show the current choice. The returned indexes identify which option was
        // picked.
        int root_index = gpTransform.AddOptionInteger("Root", ref root_option);
        int origin_index = gpTransform.AddOptionEnumList("Origin", origin_type);
        int colorize_index = gpTransform.AddOptionToggle("Colorize", ref colorized_option);

        // Get the command input. Need to rebuild geometry
        // when things change
        res = gpTransform.Get();
        // Only option picks loop again; a point, number, cancel or any other result leaves the
        // loop and is sorted out below.
        if (res != GetResult.Option)
          break;
        
        // An option has been selected
        // Update which will cause the rebuild of geometry
        // due to the while loop
        var option = gpTransform.Option();
        if (option != null)
        {
          if (root_index == option.Index)
          {
            waterman_root = root_option.CurrentValue;
            update_polylines = true;
          }
          else if (origin_index == option.Index)
          {
            // The picked list position is cast directly to WatermanOrigin and forces the polylines
            // to be recomputed.
            origin_type = (WatermanOrigin)option.CurrentListOptionIndex;
            update_polylines = true;
          }
          else if( colorize_index == option.Index)
          {
            // Colorize needs no recomputation, since it only changes how the result is added to
            // the document.
            colorized = colorized_option.CurrentValue;
          }
        }
      }

      // Figure out point input
      if (res == GetResult.Point)
      {
        var view = gpTransform.View();
        if (view != null)
        {
          var xformCalculated = gpTransform.CalculateTransform(view.ActiveViewport,
                                            gpTransform.Point(),
                                            ref xform);
          rc = (xformCalculated && xform.IsValid) ? Result.Success : Result.Failure;
        }
      }
      else if (res == GetResult.Number)
      {
        var view = gpTransform.View();
        if (view != null)
        {
          // A typed negative factor is made positive, so -3 scales like 3.
          var xformCalculated = gpTransform.CalculateTransform(view.ActiveViewport,
                                            Math.Abs(gpTransform.Number()),
                                            ref xform);
          rc = (xformCalculated && xform.IsValid) ? Result.Success : Result.Failure;
        }
      }
      else
      {
        rc = Result.Cancel;
      }

      if (rc != Result.Success)
        return rc;

      // The polylines are transformed in place; they are the same objects last passed to
      // SetPolylines for the preview.
      foreach (var polyline in polylines)
      {
        polyline.Transform(xform);
      }

      var colorMap = colorized ? new ColorMap() : null;
      var attr = doc.CreateDefaultAttributes();

      if( colorMap !=null)
      {
        // All face meshes share one new group, and the attributes object is reused with only
        // ObjectColor changed per face. Unlike the single-mesh branch, no name is set here.
        attr.AddToGroup(doc.Groups.Add());
        attr.ColorSource = Rhino.DocObjects.ObjectColorSource.ColorFromObject;

        foreach (var mesh in PolyhedraUtils.MeshFacesFromClosedPolylines(polylines, doc.ModelAbsoluteTolerance))
        {
          // Each face gets the color that ColorMap returns for that mesh.
          attr.ObjectColor = colorMap.GetColor(mesh);
          doc.Objects.AddMesh(mesh, attr);
        }
      }
      else
      {
        attr.Name = EnglishName;

        var mesh = PolyhedraUtils.MeshFromClosedPolylines(polylines, doc.ModelAbsoluteTolerance);
        // If the polylines cannot be meshed nothing is added, but the command still returns
        // Success and stores the settings.
        if (mesh!= null)
        {
          doc.Objects.AddMesh(mesh, attr);
        }
      }

      doc.Views.Redraw();

      Settings.SetInteger("Root", waterman_root);
      Settings.SetBool("Colorize", colorized);
      Settings.SetEnumValue("Origin", origin_type);
      return Result.Success;
    }
  }
}
