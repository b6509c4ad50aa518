/*
 * Adds an icosphere mesh that the user centers and sizes. After a center is picked, a
 * GetMeshIcoSpherePoint holds the preview mesh. SetSubdivisions is called before every Get, so a
 * changed Subdivisions option replaces that mesh. A typed radius or a picked point is turned into
 * a transform by CalculateTransform, which is applied to the previewed mesh itself before it is
 * added. The radius and subdivision count stay in fields for the next run.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoPolyhedra.Helpers;

namespace RhinoPolyhedra.Commands;

public class MeshIcoSphereCommand : Command
{
  public override string EnglishName => "MeshIcoSphere";

  private double m_radius = 1.0;
  private int m_subdivisions = 1;

  protected override Result RunCommand(RhinoDoc doc, RunMode mode)
  {
    // Bounded from 0 to MeshIcoSphere.MaximumSubdivisions, so SetSubdivisions only ever gets a
    // value in that range.
    var optSubd = new OptionInteger(m_subdivisions, 0, PolyhedraCommon.Geometry.MeshIcoSphere.MaximumSubdivisions);

    GetPoint gp = new();
    gp.SetCommandPrompt("Center of mesh icosphere");
    gp.AddOptionInteger("Subdivisions", ref optSubd, "Number of subdivisions");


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

    GetMeshIcoSpherePoint gs = new(center);
    gs.SetCommandPrompt("Radius");
    // The last radius used becomes the default that pressing Enter accepts.
    gs.SetDefaultNumber(m_radius);
    gs.SetBasePoint(center, true);
    gs.DrawLineFromPoint(center, true);

    gs.AcceptNumber(true, false);
    gs.AddOptionInteger("Subdivisions", ref optSubd, "Number of subdivisions");

    for(; ; )
    {
      gs.SetSubdivisions(optSubd.CurrentValue);

      var get_rc = gs.Get();
      if(get_rc == GetResult.Option)
      {
        continue;
      }
      if(get_rc == GetResult.Number)
      {
        // A negative typed radius is made positive before it reaches CalculateTransform.
        double radius = double.Abs(gs.Number());
        var view = gs.View();
        var xform = Transform.Identity;
        if(gs.CalculateTransform(view.ActiveViewport, radius, ref xform))
        {
          // The transform changes the same Mesh instance that gs holds, and that instance is what
          // gets added.
          var mesh = gs.Mesh;
          if(mesh is not null)
          {
            mesh.Transform(xform);
            doc.Objects.AddMesh(gs.Mesh);
            doc.Views.Redraw();
            m_radius = radius;
          }
        }
      }
      else if(get_rc == GetResult.Point)
      {
        var pt = gs.Point();
        var view = gs.View();
        var xform = Transform.Identity;
        if(gs.CalculateTransform(view.ActiveViewport, pt, ref xform))
        {
          var mesh = gs.Mesh;
          if(mesh is not null)
          {
            mesh.Transform(xform);
            doc.Objects.AddMesh(gs.Mesh);
            doc.Views.Redraw();
            // The picked point's distance from the center is stored as the next run's default
            // radius.
            m_radius = pt.DistanceTo(center);
          }
        }
      }
      else
      {
        return Result.Cancel;
      }
      break;
    }

    m_subdivisions = optSubd.CurrentValue;
    return Result.Success;

  }
}
internal class GetMeshIcoSpherePoint : GetMeshSpherePoint
{ 
  public GetMeshIcoSpherePoint(Point3d origin) : base(origin) { }
  /// <summary>
  /// Replaces Mesh with a new icosphere on each call; scaling and placement come later, from the
  /// transform.
  /// </summary>
  public override void SetSubdivisions(int subdivisions)
  {
    Mesh = PolyhedraCommon.Geometry.MeshSphere.CreateIcoSphere(subdivisions);
  }
}
