/*
 * Builds a triangulated sphere whose edges are kept under a given length and places it on a plane.
 * The radius and edge limit go directly to MeshSphere.CreateTriangleSphere, so size is fixed at
 * creation and only a plane mapping follows. Process rejects an invalid plane, a radius of zero or
 * less, or an edge length of zero or less. A null mesh from the builder is reported as an error,
 * and nothing is output.
 */
using GrasshopperIO;
using Grasshopper2.Components;
using Grasshopper2.Parameters;
using Grasshopper2.UI;
using Grasshopper2.UI.Icon;
using Grasshopper2.UI.Icon.Vector;
using PolyhedraCommon.Geometry;
using Rhino.Geometry;

namespace Gh2Polyhedra.Components
{
  /// <summary>
  /// Mesh triangle sphere component.
  /// </summary>
  [IoId("ad08a48a-a4b4-4046-9f42-41e88f7cd3fa")]
  [Author("Sam Tinker")]
  public sealed class MeshTriangleSphereComponent : Component
  {
    public MeshTriangleSphereComponent()
      : base(new Nomen("TriSphere", "Create a triangulated mesh sphere with a maximum edge length", "Mesh", "Polyhedron"))
    { }

    /// <summary>
    /// Restores the component from a reader when a saved file is opened.
    /// </summary>
    public MeshTriangleSphereComponent(IReader reader)
      : base(reader)
    { }

    protected override void AddInputs(InputAdder inputs)
    {
      inputs.AddPlane("Plane", "P", "Plane of mesh triangle sphere", Access.Item, Requirement.MayBeMissing)
        .Set(Plane.WorldXY);
      // With the defaults of radius 1 and edge length 1, the component runs on world XY with
      // nothing connected.
      inputs.AddNumber("Radius", "R", "Radius of mesh triangle sphere", Access.Item, Requirement.MayBeMissing)
        .Set(1);
      inputs.AddNumber("MaxEdgeLength", "L", "Maximum mesh edge length", Access.Item, Requirement.MayBeMissing)
        .Set(1);
    }

    protected override void AddOutputs(OutputAdder outputs)
    {
      outputs.AddMesh("Mesh", "M", "Resulting mesh");
    }


    protected override void Process(IDataAccess access)
    {
      access.GetItem(0, out Plane plane);
      access.GetItem(1, out double radius);
      access.GetItem(2, out double maxLength);

      if (!plane.IsValid)
      {
        access.AddError("Plane is invalid", "The input plane is not valid.");
        return;
      }
      if (radius <= 0)
      {
        access.AddError("Radius must be bigger than zero", "The radius value must be greater than zero.");
        return;
      }
      if (maxLength <= 0)
      {
        access.AddError("MaxEdgeLength must be bigger than zero", "The maximum edge length must be greater than zero.");
        return;
      }
      // The sphere is built about the world origin, so the plane mapping that follows moves its
      // centre to the plane's origin.
      var mesh = MeshSphere.CreateTriangleSphere(Point3d.Origin, radius, maxLength);
      if (mesh is null)
      {
        access.AddError("Error calculating triangle sphere", "The triangle sphere could not be created.");
        return;
      }

      // No scale step is needed here because the radius was already applied when the mesh was
      // built.
      var xform = Transform.PlaneToPlane(Plane.WorldXY, plane);
      mesh.Transform(xform);
      access.SetItem(0, mesh);
    }

    protected override IIcon IconInternal => CreateVectorIcon();

    private static IIcon CreateVectorIcon()
    {
      var b = new Builder(24);
      IconArt.Coin(b, IconArt.SunPale, 1.6f);
      using (b.WithEdge(IconArt.Teal, 1f))
      {
        IconArt.ClosedPolyline(b, new double[] { 12, 4.5, 19.5, 17.5, 4.5, 17.5 });
        // These points are the midpoints of the outer triangle's sides, for example (12 + 19.5) /
        // 2 = 15.75 and (4.5 + 17.5) / 2 = 11, so the icon shows a triangle split into four.
        IconArt.ClosedPolyline(b, new double[] { 15.75, 11, 12, 17.5, 8.25, 11 });
      }
      return new VectorIcon(b);
    }
  }
}
