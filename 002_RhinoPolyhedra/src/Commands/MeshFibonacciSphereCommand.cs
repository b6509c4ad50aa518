/*
 * Builds a convex-hull mesh from Fibonacci-sphere points and adds it to the document after the
 * user places and sizes it. RunCommand first gets a center point. It then runs a GetMeshPoint that
 * previews the mesh from GetMeshFibonacciSphere and turns a picked point or typed number into a
 * transform. Changing Count or Offset rebuilds the preview, and the final mesh is rebuilt from the
 * same option values before the transform is applied. The two fields keep the last accepted
 * options so the next run starts from them.
 */
using PolyhedraCommon;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoPolyhedra.Helpers;

namespace RhinoPolyhedra.Commands;

public class MeshFibonacciSphereCommand : Command
{
  /// <summary>
  /// Seeds the Count option, which rejects values below 4.
  /// </summary>
  private int m_number = 16;
  /// <summary>
  /// Seeds the Offset option; the default -1.0 is negative, so GetMeshFibonacciSphere uses the
  /// count-only constructor.
  /// </summary>
  private double m_offset = -1.0;

  public override string EnglishName => "MeshFibonacciSphere";

  protected override Result RunCommand(RhinoDoc doc, RunMode mode)
  {
    var optNumber = new OptionInteger(m_number, 4, int.MaxValue);
    var optOffset = new OptionDouble(m_offset, -1.0, double.MaxValue);

    GetPoint gp = new();
    gp.SetCommandPrompt("Center of mesh Fibonacci sphere");
    gp.AddOptionInteger("Count", ref optNumber, "Number of points on sphere");
    gp.AddOptionDouble("Offset", ref optOffset, "Polar offset for packing (negative for optimal, 0.5 for canonical)");

    // An option pick only updates optNumber or optOffset through the ref binding, so the prompt
    // repeats; any result other than a point cancels.
    for(; ; )
    {
      var get_rc = gp.Get();
      if(get_rc == GetResult.Option)
        continue;
      if(get_rc != GetResult.Point)
        return Result.Cancel;
      break;
    }

    Point3d center = gp.Point();

    GetMeshPoint gsp = new(center);
    gsp.SetCommandPrompt("Scale factor or reference point");
    gsp.AcceptNumber(true, false);
    gsp.SetBasePoint(center, true);
    gsp.DrawLineFromPoint(center, true);
    gsp.AddOptionInteger("Count", ref optNumber, "Number of points on sphere");
    gsp.AddOptionDouble("Offset", ref optOffset, "Polar offset for packing (negative for optimal, 0.5 for canonical)");

    Transform xform = Transform.Identity;
    Result getResult = Result.Nothing;
    for(; ; )
    {
      // Runs on every pass, so an option changed during the previous Get shows in the new preview
      // mesh.
      Mesh mesh = GetMeshFibonacciSphere(optNumber.CurrentValue, optOffset.CurrentValue);
      if(mesh == null)
      {
        RhinoApp.WriteLine("Unable to mesh Fibonacci sphere.");
        return Result.Nothing;
      }
      PolyhedraUtils.UnitizeMesh(mesh);
      gsp.Mesh = mesh;

      var get_rc = gsp.Get();
      if(get_rc == GetResult.Option)
      {
        continue;
      }

      if(get_rc == GetResult.Point)
      {
        var view = gsp.View();
        // If CalculateTransform fails, getResult stays Nothing and the check after the loop
        // returns without adding anything.
        if(view != null && gsp.CalculateTransform(view.ActiveViewport, gsp.Point(), ref xform))
        {
          getResult = xform.IsValid ? Result.Success : Result.Nothing;
        }
        break;
      }
      else if(get_rc == GetResult.Number)
      {
        var view = gsp.View();
        // The typed value is made positive, so -2 scales the same as 2.
        if(view != null && gsp.CalculateTransform(view.ActiveViewport, double.Abs(gsp.Number()), ref xform))
        {
          getResult = xform.IsValid ? Result.Success : Result.Nothing;
        }
      }
      else
      {
        getResult = Result.Cancel;
      }
      break;
    }

    if(getResult != Result.Success)
      return getResult;

    // The mesh is rebuilt rather than reusing the preview, and unitized like it, so the transform
    // gives it the previewed size.
    Mesh geom = GetMeshFibonacciSphere(optNumber.CurrentValue, optOffset.CurrentValue);
    if(geom == null)
    {
      RhinoApp.WriteLine("Unable to mesh Fibonacci sphere.");
      return Result.Nothing;
    }
    PolyhedraUtils.UnitizeMesh(geom);
    geom.Transform(xform);
    doc.Objects.AddMesh(geom);
    doc.Views.Redraw();

    // Saved only after the mesh was added; a canceled run keeps the previous values.
    m_number = optNumber.CurrentValue;
    m_offset = optOffset.CurrentValue;
    return Result.Success;
  }

  /// <summary>
  /// Get a mesh Fibonacci sphere
  /// </summary>
  /// <param name="number">Number of points.</param>
  /// <param name="offset">Offset for packing computation.</param>
  /// <returns>Convex hull mesh of the Fibonacci points.</returns>
  private Mesh GetMeshFibonacciSphere(int number, double offset)
  {
    // A negative offset picks the constructor that takes only the count; zero or above is passed
    // through as given.
    var sphere = offset < 0.0 ? new PolyhedraCommon.Geometry.MeshFibonacciSphere(number) : new PolyhedraCommon.Geometry.MeshFibonacciSphere(number, offset);
    var points = sphere.GetPoints();
    // With fewer than four points it returns null, and both callers print a message and stop.
    if(points.Length < 4)
      return null;
    return PolyhedraUtils.MeshFromConvexHull(points);
  }
}
