/*
 * Creates a sphere mesh from points laid out on a Fibonacci lattice and hulled into a closed
 * convex mesh, then places it on a plane at a scale. Process validates the inputs.
 * GetMeshFibonacciSphere picks the lattice constructor from the sign of the offset and builds the
 * hull. Every failure adds an error and returns before the output is set.
 */
using System;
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
  /// Creates a mesh sphere from Fibonacci lattice points.
  /// </summary>
  [IoId("758d3bec-215e-4bbb-aa3c-dee29f9dc724")]
  [Author("Dale Lanvanex")]
  public sealed class MeshFibonacciSphereComponent : Component
  {
    /// <inheritdoc/>
    public MeshFibonacciSphereComponent()
      : base(new Nomen("FibonacciSphere", "Create a mesh sphere from evenly distributed Fibonacci lattice points", "Mesh", "Polyhedron", 0, Rank.WIPPrimary))
    { }

    /// <inheritdoc/>
    public MeshFibonacciSphereComponent(IReader reader)
      : base(reader)
    { }

    /// <inheritdoc/>
    protected override void AddInputs(InputAdder inputs)
    {
      inputs.AddPlane("Plane", "P", "Plane of mesh Fibonacci sphere", Grasshopper2Access.Item, Requirement.NotRecommended)
        .Set(Plane.WorldXY);
      inputs.AddNumber("Scale", "S", "Scale of mesh Fibonacci sphere", Grasshopper2Access.Item, Requirement.NotRecommended)
        .Set(1.0);
      inputs.AddInteger("Count", "N", "Number of points on the sphere", Grasshopper2Access.Item, Requirement.NotRecommended)
        .Set(16);
      // The default of -1 is negative, so by default the constructor without an offset is used.
      inputs.AddNumber("Offset", "O", "Polar offset for packing; use 0.5 for the canonical lattice, or a negative value for the optimal offset", Grasshopper2Access.Item, Requirement.NotRecommended)
        .Set(-1.0);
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
      access.GetItem(3, out double offset);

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
      // Four is the fewest points from which a closed convex hull can be formed. The offset itself
      // is not range-checked here.
      if (count < 4)
      {
        access.AddError("Count must be at least four", "The count value must be four or greater.");
        return;
      }

      Mesh result = GetMeshFibonacciSphere(count, offset);
      if (result is null)
      {
        access.AddError("Error calculating Fibonacci sphere", "The Fibonacci sphere could not be created.");
        return;
      }

      Transform toPlane = Transform.PlaneToPlane(Plane.WorldXY, plane);
      Transform scaling = Transform.Scale(plane, scale, scale, scale);
      result.Transform(scaling * toPlane);

      access.SetItem(0, result);
    }

    private static Mesh GetMeshFibonacciSphere(int count, double offset)
    {
      // Only a negative offset selects the single-argument constructor; zero counts as a given
      // offset and is passed on as 0.0.
      MeshFibonacciSphere fibonacci = offset < 0.0
        ? new MeshFibonacciSphere(count)
        : new MeshFibonacciSphere(count, offset);
      Point3d[] points = fibonacci.GetPoints();
      // Fewer than four lattice points yields null, which Process reports as an error.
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
        // Points spread by the golden angle across the coin
        const int N = 22;
        double maxR = 8.5;
        for (int i = 0; i < N; i++)
        {
          // The square root spaces the dots by area rather than by radius. For example, i = 0
          // gives r = 8.5 x sqrt(0.5/22), about 1.28, and i = 21 gives about 8.40, inside the
          // coin's radius of 10.5.
          double r = maxR * Math.Sqrt((i + 0.5) / N);
          // Each dot turns by a further 2 pi divided by MeshFibonacciSphere.GoldenRatio, so
          // successive dots wind around the centre.
          double th = 2.0 * Math.PI * i / MeshFibonacciSphere.GoldenRatio;
          double px = IconArt.Cx + r * Math.Cos(th);
          double py = IconArt.Cy + r * Math.Sin(th);
          builder.Circle(px, py, 1.0);
        }
      }

      return new VectorIcon(builder);
    }
  }
}
