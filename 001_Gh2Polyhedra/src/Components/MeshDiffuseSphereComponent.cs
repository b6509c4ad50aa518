/*
 * Creates a sphere mesh by spreading a chosen number of point charges over a sphere, relaxing them
 * until their largest step falls under a threshold, and taking the convex hull of the final
 * points. Process validates the inputs, and GetMeshDiffuseSphere does the relaxation and hulling.
 * The mesh is then placed on the plane at the scale.
 */
using Grasshopper2.Components;
using Grasshopper2.Parameters;
using Grasshopper2.UI;
using Grasshopper2.UI.Icon;
using Grasshopper2.UI.Icon.Vector;
using GrasshopperIO;
using PolyhedraCommon;
using PolyhedraCommon.Geometry;
using Rhino.Geometry;
using Grasshopper2Access = Grasshopper2.Parameters.Access;

namespace Gh2Polyhedra.Components
{
  /// <summary>
  /// Creates a mesh sphere from electrostatically repelled points.
  /// </summary>
  [IoId("fa3f7fb4-e284-4950-ad6b-0bbee7fb7f10")]
  [Author("Dale Lanvanex")]
  public sealed class MeshDiffuseSphereComponent : Component
  {
    /// <inheritdoc/>
    public MeshDiffuseSphereComponent()
      : base(new Nomen("DiffuseSphere", "Create a mesh sphere from charge-repelled points", "Mesh", "Polyhedron", 0, Rank.WIPPrimary))
    { }

    /// <inheritdoc/>
    public MeshDiffuseSphereComponent(IReader reader)
      : base(reader)
    { }

    /// <inheritdoc/>
    protected override void AddInputs(InputAdder inputs)
    {
      inputs.AddPlane("Plane", "P", "Plane of mesh diffuse sphere", Grasshopper2Access.Item, Requirement.NotRecommended)
        .Set(Plane.WorldXY);
      inputs.AddNumber("Scale", "S", "Scale of mesh diffuse sphere", Grasshopper2Access.Item, Requirement.NotRecommended)
        .Set(1.0);
      inputs.AddInteger("Count", "N", "Number of point charges on the sphere", Grasshopper2Access.Item, Requirement.NotRecommended)
        .Set(16);
      inputs.AddNumber("Jiggle", "J", "Lower limit of largest movement below which relaxation stops", Grasshopper2Access.Item, Requirement.NotRecommended)
        .Set(0.003);
    }

    /// <inheritdoc/>
    protected override void AddOutputs(OutputAdder outputs)
    {
      outputs.AddMesh("Mesh", "M", "Resulting mesh", Grasshopper2Access.Item);
    }

    /// <inheritdoc/>
    protected override void Process(IDataAccess access)
    {
      access.GetItem(0, out Plane plane);
      access.GetItem(1, out double scale);
      access.GetItem(2, out int count);
      access.GetItem(3, out double jiggle);

      if (!plane.IsValid)
      {
        access.AddError("Plane is invalid", "The input plane is not valid.");
        return;
      }
      if (scale <= 0.0)
      {
        access.AddError("Scale must be bigger than zero", "The scale value must be greater than zero.");
        return;
      }
      // At least four points are needed, because a closed convex hull in 3D needs four points that
      // do not lie in one plane.
      if (count < 4)
      {
        access.AddError("Count must be at least four", "The count value must be four or greater.");
        return;
      }
      // Jiggle must be positive; it is passed straight into the MeshDiffuseSphere constructor.
      if (jiggle <= 0.0)
      {
        access.AddError("Jiggle must be bigger than zero", "The jiggle value must be greater than zero.");
        return;
      }

      Mesh result = GetMeshDiffuseSphere(count, jiggle);
      if (result is null)
      {
        access.AddError("Error calculating diffuse sphere", "The diffuse sphere could not be created.");
        return;
      }

      Transform toPlane = Transform.PlaneToPlane(Plane.WorldXY, plane);
      Transform scaling = Transform.Scale(plane, scale, scale, scale);
      result.Transform(scaling * toPlane);

      access.SetItem(0, result);
    }

    private static Mesh GetMeshDiffuseSphere(int count, double jiggle)
    {
      MeshDiffuseSphere diffuse = new MeshDiffuseSphere(count, jiggle, true);
      // The cap bounds the work if the largest movement never drops to the threshold. When the cap
      // is reached, the points from the last pass are used without any error.
      const int MaximumIterations = 200000;
      int iteration = 0;
      while (iteration < MaximumIterations)
      {
        diffuse.Relax(count);
        // MinMax is measured after every relaxation, so at least one relaxation always runs. The
        // loop ends as soon as MaxChange is at or below the object's LimitThreshold.
        MinMaxPair pair = diffuse.MinMax(count);
        iteration++;
        if (pair.MaxChange <= diffuse.LimitThreshold)
        {
          break;
        }
      }
      Point3d[] points = diffuse.GetPoints();
      // Fewer than four points gives null, which Process turns into an error; otherwise the hull
      // of the points becomes the mesh.
      return points.Length < 4 ? null : PolyhedraUtils.MeshFromConvexHull(points);
    }

    /// <inheritdoc/>
    protected override IIcon IconInternal => CreateVectorIcon();

    private static IIcon CreateVectorIcon()
    {
      Builder builder = new Builder(24);
      IconArt.Coin(builder, IconArt.SunPale);

      using (builder.WithFill(IconArt.Teal))
      {
        // Nine x,y pairs, read two at a time below, each drawn as a filled dot of radius 1.1.
        double[] points = new double[] { 12, 6.5, 8, 8.5, 16, 9, 6, 12.5, 12.5, 12, 18, 13.5, 9, 16, 15, 16.5, 11.5, 19 };
        for (int i = 0; i < points.Length; i += 2)
        {
          builder.Circle(points[i], points[i + 1], 1.1);
        }
      }

      return new VectorIcon(builder);
    }
  }
}
