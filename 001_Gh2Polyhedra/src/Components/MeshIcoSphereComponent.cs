/*
 * Builds an icosphere mesh from a subdivision count, then places it on a plane at a uniform scale.
 * Process reads the three inputs by index and checks them in turn. An invalid plane, a scale of
 * zero or less, or a density outside zero to MeshIcoSphere.MaximumSubdivisions each stops the run
 * with an error and no output. Only after all checks pass does it ask MeshSphere for the unplaced
 * mesh and transform it. The icon is drawn separately from fixed coordinates on a 24-unit canvas.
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
  /// Mesh icosphere component.
  /// </summary>
  [IoId("01f5630f-d398-41a3-82c4-78a3339bcc57")]
  [Author("Sam Tinker")]
  public sealed class MeshIcoSphereComponent : Component
  {
    public MeshIcoSphereComponent()
      : base(new Nomen("IcoSphere", "Create a mesh icosphere", "Mesh", "Polyhedron"))
    { }

    /// <summary>
    /// Used when the component is restored from a saved file; the reader supplies the state in
    /// place of a new Nomen.
    /// </summary>
    public MeshIcoSphereComponent(IReader reader)
      : base(reader)
    { }

    protected override void AddInputs(InputAdder inputs)
    {
      // Every input has a default, so each may be left unconnected: world XY, scale 1, and density
      // 0 for the unsubdivided sphere.
      inputs.AddPlane("Plane", "P", "Plane of mesh icosphere", Access.Item, Requirement.MayBeMissing)
        .Set(Plane.WorldXY);
      inputs.AddNumber("Scale", "S", "Scale of mesh icosphere", Access.Item, Requirement.MayBeMissing)
        .Set(1);
      inputs.AddInteger("Density", "D", "Number of times to subdivide mesh icosphere", Access.Item, Requirement.MayBeMissing)
        .Set(0);
    }

    protected override void AddOutputs(OutputAdder outputs)
    {
      outputs.AddMesh("Mesh", "M", "Resulting mesh");
    }


    protected override void Process(IDataAccess access)
    {
      access.GetItem(0, out Plane plane);
      access.GetItem(1, out double scale);
      access.GetItem(2, out int density);

      if (!plane.IsValid)
      {
        access.AddError("Plane is invalid", "The input plane is not valid.");
        return;
      }
      if (scale <= 0)
      {
        access.AddError("Scale must be bigger than zero", "The scale value must be greater than zero.");
        return;
      }
      if (density < 0)
      {
        access.AddError("Density must be bigger than zero", "The density value must be zero or greater.");
        return;
      }
      // The maximum itself passes this test; only values above it are rejected.
      if (density > MeshIcoSphere.MaximumSubdivisions)
      {
        access.AddError("Density is too large", $"Density must be less than {MeshIcoSphere.MaximumSubdivisions}.");
        return;
      }

      var mesh = MeshSphere.CreateIcoSphere(density);
      // In Rhino's product A * B the right-hand transform applies first, so the mesh is moved from
      // world XY onto the plane and then scaled about the plane's origin.
      var xform1 = Transform.PlaneToPlane(Plane.WorldXY, plane);
      var xform2 = Transform.Scale(plane, scale, scale, scale);
      mesh.Transform(xform2 * xform1);
      access.SetItem(0, mesh);
    }

    protected override IIcon IconInternal => CreateVectorIcon();

    private static IIcon CreateVectorIcon()
    {
      var b = new Builder(24);
      IconArt.Coin(b, IconArt.SunPale, 1.6f);

      // Polygon returns flat x, y pairs, so vertex i sits at indices 2i and 2i+1; the loop draws
      // one spoke from the centre to each of the five vertices.
      var verts = IconArt.Polygon(5, 7, -90);
      using (b.WithEdge(IconArt.Teal, 1f))
      {
        IconArt.ClosedPolyline(b, verts);
        for (int i = 0; i < 5; i++)
          b.Line(IconArt.Cx, IconArt.Cy, verts[i * 2], verts[i * 2 + 1]);
      }
      return new VectorIcon(b);
    }
  }
}
