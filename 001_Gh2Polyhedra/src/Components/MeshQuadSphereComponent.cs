/*
 * Builds a quad sphere mesh from a subdivision count and places it on a plane at a uniform scale.
 * Process checks the inputs in order: an invalid plane, a scale of zero or less, or a density
 * outside zero to MeshQuadSphere.MaximumSubdivisions each ends the run with an error and no mesh.
 * A valid set goes to MeshSphere.CreateQuadSphere and the result is transformed once. The icon
 * draws a square divided into a three-by-three grid.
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
  /// Mesh quad sphere component.
  /// </summary>
  [IoId("9d8aba35-1023-47f9-aeda-c19cc33ec7a7")]
  [Author("Sam Tinker")]
  public sealed class MeshQuadSphereComponent : Component
  {
    public MeshQuadSphereComponent()
      : base(new Nomen("QuadSphere", "Create a mesh quad sphere", "Mesh", "Polyhedron"))
    { }

    /// <summary>
    /// Restores the component from saved data through the reader rather than a new Nomen.
    /// </summary>
    public MeshQuadSphereComponent(IReader reader)
      : base(reader)
    { }

    protected override void AddInputs(InputAdder inputs)
    {
      // Defaults of world XY, scale 1 and density 0 let the component run with nothing connected.
      inputs.AddPlane("Plane", "P", "Plane of mesh quad sphere", Access.Item, Requirement.MayBeMissing)
        .Set(Plane.WorldXY);
      inputs.AddNumber("Scale", "S", "Scale of mesh quad sphere", Access.Item, Requirement.MayBeMissing)
        .Set(1);
      inputs.AddInteger("Density", "D", "Number of times to subdivide mesh quad sphere", Access.Item, Requirement.MayBeMissing)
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
      // Equality with the maximum is allowed; the error fires only for larger values.
      if (density > MeshQuadSphere.MaximumSubdivisions)
      {
        access.AddError("Density is too large", $"Density must be less than {MeshQuadSphere.MaximumSubdivisions}.");
        return;
      }

      var mesh = MeshSphere.CreateQuadSphere(density);
      // The combined transform maps from world XY to the plane first and then scales about the
      // plane's origin, because the right-hand factor of xform2 * xform1 applies first.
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

      using (b.WithEdge(IconArt.Teal, 1f))
      {
        b.Box(5, 5, 19, 19);
        // 9.67 and 14.33 split the 5 to 19 span into thirds, since 14 / 3 is about 4.67, which
        // gives the three-by-three grid.
        b.Line(9.67, 5, 9.67, 19);
        b.Line(14.33, 5, 14.33, 19);
        b.Line(5, 9.67, 19, 9.67);
        b.Line(5, 14.33, 19, 14.33);
      }
      return new VectorIcon(b);
    }
  }
}
