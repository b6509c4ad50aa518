/*
 * Adds a sphere-like mesh made by relaxing point charges on a sphere and wrapping the final points
 * in a convex hull. The count and jiggle values persist between runs in instance fields. The first
 * prompt picks a center, and the second previews a unitized mesh while taking a scale factor or
 * reference point. Both prompts share the same option objects, so a change at either one carries
 * over.
 */
using System;
using PolyhedraCommon.Geometry;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using PolyhedraCommon;
using RhinoPolyhedra.Helpers;

namespace RhinoPolyhedra.Commands
{
  public class MeshDiffuseSphereCommand : Command
  {
    public override string EnglishName
    {
      get { return "MeshDiffuseSphere"; }
    }

    /// <summary>
    /// Defaults for the next run, updated only after a mesh is added successfully.
    /// </summary>
    int m_number = 16;
    double m_jiggle = 0.003;
    bool m_limit = true;

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // At least four charges are required, matching the four points that GetMeshDiffuseSphere
      // needs to build a hull.
      OptionInteger number = new OptionInteger(m_number, 4, Int32.MaxValue);
      OptionToggle limit = new OptionToggle(m_limit, "Off", "On");
      OptionDouble jiggle = new OptionDouble(m_jiggle, RhinoMath.SqrtEpsilon, Double.MaxValue);

      GetPoint gp = new GetPoint();
      gp.SetCommandPrompt("Center of mesh diffuse sphere");
      gp.AddOptionInteger("Count", ref number, "Number of point charges on sphere");
      gp.AddOptionDouble("Jiggle", ref jiggle, "Lower limit of largest movement below which relaxation stops");

      // Option changes repeat the prompt, and anything other than a point ends the command.
      while (true)
      {
        GetResult result = gp.Get();
        // An option was changed; the prompt repeats until a center point is picked.
        if (result == GetResult.Option)
          continue;
        else if (result == GetResult.Point)
          break;
        else
          return Result.Nothing;
      }
      Point3d pt = gp.Point();
      GetMeshPoint gmp = new GetMeshPoint(pt);
      gmp.SetCommandPrompt("Scale factor or reference point");
      gmp.AcceptNumber(true, false);
      gmp.SetBasePoint(pt, true);
      gmp.DrawLineFromPoint(pt, true);
      // The same option objects are reused, so values set at the first prompt show up here.
      gmp.AddOptionInteger("Count", ref number, "Number of point charges on sphere");
      gmp.AddOptionDouble("Jiggle", ref jiggle, "Lower limit of largest movement below which relaxation stops");

      Transform xform = Transform.Identity;
      Result rc = Result.Cancel;
      while (true)
      {
        // Compute mesh diffuse sphere.
        Mesh mesh = GetMeshDiffuseSphere(number.CurrentValue, jiggle.CurrentValue);
        if (mesh == null)
        {
          RhinoApp.WriteLine("Unable to mesh diffuse sphere.");
          return Result.Cancel;
        }
        // The preview is unitized, so the scale factor or reference point acts on a mesh of unit
        // size.
        PolyhedraUtils.UnitizeMesh(mesh);
        gmp.Mesh = mesh;
        GetResult result = gmp.Get();
        if (result == GetResult.Option)
          continue;
        if (result == GetResult.Point)
        {
          RhinoView view = gmp.View();
          if (view != null)
          {
            if (gmp.CalculateTransform(view.ActiveViewport, gmp.Point(), ref xform))
              rc = xform.IsValid ? Result.Success : Result.Cancel;
          }
        }
        else if (result == GetResult.Number)
        {
          RhinoView view = gmp.View();
          if (view != null)
          {
            if (gmp.CalculateTransform(view.ActiveViewport, Math.Abs(gmp.Number()), ref xform))
              rc = xform.IsValid ? Result.Success : Result.Cancel;
          }
        }
        else
          rc = Result.Nothing;
        break;
      }
      if (rc != Result.Success)
        return rc;

      // The final mesh is unitized like the preview, so the transform gives it the previewed size.
      Mesh new_mesh = GetMeshDiffuseSphere(number.CurrentValue, jiggle.CurrentValue);
      if (new_mesh == null)
      {
        RhinoApp.WriteLine("Unable to mesh diffuse sphere.");
        return Result.Cancel;
      }
      PolyhedraUtils.UnitizeMesh(new_mesh);
      new_mesh.Transform(xform);
      doc.Objects.AddMesh(new_mesh);
      doc.Views.Redraw();

      m_number = number.CurrentValue;
      m_jiggle = jiggle.CurrentValue;
      return Result.Success;
    }

    /// <summary>
    /// Relaxation runs until the largest movement reported by MinMax is at or below
    /// mds.LimitThreshold, or until 200000 passes.
    /// </summary>
    private Mesh GetMeshDiffuseSphere(int number, double jiggle)
    {
      MeshDiffuseSphere mds = new MeshDiffuseSphere(number, jiggle, true);
      int iiter = 0;
      const int MAXITER = 200000;
      while (iiter < MAXITER)
      {
        mds.Relax(number);
        MinMaxPair mm = mds.MinMax(number);
        iiter++;
        if (mm.MaxChange <= mds.LimitThreshold)
          break;
      }
      Point3d[] pts = mds.GetPoints();
      // A convex hull in space needs at least four points, so fewer points give null, and callers
      // report the failure and cancel.
      if (pts.Length < 4)
        return null;
      return PolyhedraUtils.MeshFromConvexHull(pts);
    }
  }
}
