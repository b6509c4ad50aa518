/*
 * Adds a triangle-mesh sphere whose edge length is capped by the MaxEdgeLength option. After a
 * center is picked, GetMeshTriangleSpherePoint rebuilds a full-size sphere on each mouse move and
 * draws its wires as a preview. Once the user types a radius or picks a point, the same
 * CalculateMesh overloads build a new mesh, which is added. The radius and the edge length are
 * kept in fields for the next run.
 */
using System.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using RhinoPolyhedra.Helpers;

namespace RhinoPolyhedra.Commands;

public class MeshTriangleSphereCommand : Command
{
  private double m_radius = 1.0;
  private double m_max_edge_length = 1.0;

  public override string EnglishName => "MeshTriangleSphere";

  protected override Result RunCommand(RhinoDoc doc, RunMode mode)
  {
    // The option has a lower limit of 0.0 and no upper limit.
    var optLength = new OptionDouble(m_max_edge_length, true, 0.0);

    GetPoint gp = new();
    gp.SetCommandPrompt("Center of mesh triangle sphere");
    gp.AddOptionDouble("MaxEdgeLength", ref optLength, "Maximum edge length");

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

    GetMeshTriangleSpherePoint gs = new(center);
    gs.SetCommandPrompt("Radius");
    gs.SetDefaultNumber(m_radius);
    gs.SetBasePoint(center, true);
    gs.DrawLineFromPoint(center, true);

    gs.AcceptNumber(true, false);
    gs.AddOptionDouble("MaxEdgeLength", ref optLength, "Maximum edge length");

    GetResult gr;
    for(; ; )
    {
      // Set before each Get; the preview only uses the new length when the next mouse move
      // recomputes m_mesh.
      gs.MaxEdgeLength = optLength.CurrentValue;
      gr = gs.Get();
      if(gr != GetResult.Option)
        break;
    }
    if(gr == GetResult.Number)
    {
      double radius = double.Abs(gs.Number());
      // A new mesh is built from the final input rather than reusing the last preview in m_mesh.
      if(gs.CalculateMesh(gs.View().ActiveViewport, radius) is Mesh mesh)
      {
        doc.Objects.AddMesh(mesh);
        doc.Views.Redraw();
        m_radius = radius;
      }
    }
    else if(gr == GetResult.Point)
    {
      var pt = gs.Point();
      if(gs.CalculateMesh(gs.View().ActiveViewport, pt) is Mesh mesh)
      {
        doc.Objects.AddMesh(mesh);
        doc.Views.Redraw();
        m_radius = pt.DistanceTo(center);
      }
    }
    else
    {
      return Result.Cancel;
    }

    m_max_edge_length = optLength.CurrentValue;
    return Result.Success;

  }
}
/// <summary>
/// A point getter that keeps the latest preview sphere in m_mesh and builds spheres around the
/// fixed center m_origin.
/// </summary>
internal class GetMeshTriangleSpherePoint : GetPoint
{
  private Mesh m_mesh;
  private readonly Point3d m_origin = Point3d.Origin;

  public double MaxEdgeLength { get; set; } = 1.0;

  public GetMeshTriangleSpherePoint(Point3d origin)
  {
    m_origin = origin;
  }

  protected override void OnMouseMove(GetPointMouseEventArgs ev)
  {
    base.OnMouseMove(ev);
    // Recomputed on every mouse move, so m_mesh always matches the cursor's last position, or is
    // null if that position was not usable.
    m_mesh = CalculateMesh(ev.Viewport, ev.Point);
  }

  protected override void OnDynamicDraw(GetPointDrawEventArgs ev)
  {
    base.OnDynamicDraw(ev);
    if(m_mesh is not null)
    {
      // Preview wires use the document's current layer color.
      Color color = ev.RhinoDoc.Layers.CurrentLayer.Color;
      ev.Display.DrawMeshWires(m_mesh, color);
    }
  }

  /// <summary>
  /// The radius is the distance from the center to pt, and the sphere is turned so its X axis
  /// points toward pt. For example, with center (0,0,0), pt (0,0,5) and a world-top construction
  /// plane, the radius is 5 and the new plane's X axis is +Z. Returns null for a null viewport, an
  /// invalid point, or a radius below ZeroTolerance.
  /// </summary>
  public Mesh CalculateMesh(RhinoViewport vp, Point3d pt)
  {
    if(vp is null || pt.IsValid is false) { return null; }

    Mesh mesh = null;
    Plane plane = new(vp.ConstructionPlane()) { Origin = m_origin };  

    var vec = pt - plane.Origin;
    double radius = vec.Length;

    if(radius >= RhinoMath.ZeroTolerance)
    {
      // When vec runs along the plane normal, the cross product would be near zero, so the
      // construction plane's Y axis is used; otherwise normal × vec is perpendicular to both.
      Vector3d yaxis = (vec.IsParallelTo(plane.Normal) != 0) ? plane.YAxis : Vector3d.CrossProduct(plane.Normal, vec);
      plane = new(plane.Origin, vec, yaxis);
      if(plane.IsValid)
      {
        // compute
        Mesh sphere = PolyhedraCommon.Geometry.MeshSphere.CreateTriangleSphere(Point3d.Origin, radius, MaxEdgeLength);
        if(sphere is not null)
        {
          // Moves the sphere from the world origin to the center and aligns its world axes with
          // the new plane.
          Transform xform = Transform.PlaneToPlane(Plane.WorldXY, plane);
          sphere.Transform(xform);
          mesh = sphere;
        }
      }
    }
    return mesh;
  }

  /// <summary>
  /// Orients the sphere to the construction plane rather than to a cursor direction; a radius below
  /// ZeroTolerance gives null.
  /// </summary>
  public Mesh CalculateMesh(RhinoViewport vp, double radius)
  {
    if(vp is null || radius < RhinoMath.ZeroTolerance) { return null; }

    Mesh mesh = PolyhedraCommon.Geometry.MeshSphere.CreateTriangleSphere(Point3d.Origin, radius, MaxEdgeLength);
    if(mesh is not null)
    {
      Plane plane = new(vp.ConstructionPlane()) { Origin = m_origin };
      Transform xform = Transform.PlaneToPlane(Plane.WorldXY, plane);
      mesh.Transform(xform);
    }
    return mesh;
  }
}
