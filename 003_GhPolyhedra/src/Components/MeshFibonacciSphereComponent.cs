/*
 * Grasshopper component that outputs a sphere-like mesh as the convex hull of Fibonacci lattice
 * points. SolveInstance validates the plane, the scale and the count, then builds the mesh in
 * GetMeshFibonacciSphere. It reports an error when that returns null, and otherwise places the
 * mesh on the plane and scales it about the plane.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using PolyhedraCommon;
using PolyhedraCommon.Geometry;
using Rhino.Geometry;

namespace GhPolyhedra.Components
{
  public class MeshFibonacciSphereComponent : GH_Component
  {
    public MeshFibonacciSphereComponent()
      : base("Fibonacci Sphere", "FibonacciSphere", "Create a mesh sphere from evenly distributed Fibonacci lattice points", "Mesh", "Polyhedron")
    {
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager parameters)
    {
      if (parameters == null)
        throw new ArgumentNullException(nameof(parameters));

      parameters.AddPlaneParameter("Plane", "P", "Plane of mesh Fibonacci sphere", GH_ParamAccess.item, Plane.WorldXY);
      parameters.AddNumberParameter("Scale", "S", "Scale of mesh Fibonacci sphere", GH_ParamAccess.item, 1.0);
      parameters.AddIntegerParameter("Count", "N", "Number of points on the sphere", GH_ParamAccess.item, 16);
      // A negative value acts as a sentinel handled in GetMeshFibonacciSphere, and the default of
      // -1 selects that path.
      parameters.AddNumberParameter("Offset", "O", "Polar offset for packing; use 0.5 for the canonical lattice, or a negative value for the optimal offset", GH_ParamAccess.item, -1.0);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager parameters)
    {
      if (parameters == null)
        throw new ArgumentNullException(nameof(parameters));

      parameters.AddMeshParameter("Mesh", "M", "Resulting mesh", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess data)
    {
      if (data == null)
        throw new ArgumentNullException(nameof(data));

      Plane plane = Plane.WorldXY;
      double scale = 1.0;
      int count = 16;
      double offset = -1.0;

      // Retrieve the input data
      if (!data.GetData(0, ref plane)) return;
      if (!data.GetData(1, ref scale)) return;
      if (!data.GetData(2, ref count)) return;
      if (!data.GetData(3, ref offset)) return;
      if (!plane.IsValid)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Plane is invalid");
        return;
      }
      if (scale <= 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Scale must be bigger than zero");
        return;
      }
      // Only a lower bound is enforced on count, since four is the fewest points a closed hull can
      // be built from.
      if (count < 4)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Count must be at least four");
        return;
      }

      Mesh mesh = GetMeshFibonacciSphere(count, offset);
      if (mesh is null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Error calculating Fibonacci sphere");
        return;
      }

      // Move from world to the chosen plane, then scale about that plane
      Transform toPlane = Transform.PlaneToPlane(Plane.WorldXY, plane);
      Transform scaling = Transform.Scale(plane, scale, scale, scale);
      // toPlane runs first, then the uniform scale about the plane origin, so the mesh keeps its
      // centre on the plane.
      mesh.Transform(scaling * toPlane);

      // Store the mesh
      data.SetData(0, mesh);
    }

    /// <summary>
    /// A negative offset uses the constructor that takes only the count. Zero and positive values,
    /// including 0.5, are passed through as an explicit offset. With count 16 and offset -1 the
    /// first constructor runs, and with offset 0 the second runs with 0.
    /// </summary>
    private static Mesh GetMeshFibonacciSphere(int count, double offset)
    {
      var sphere = offset < 0 ? new MeshFibonacciSphere(count) : new MeshFibonacciSphere(count, offset);
      Point3d[] points = sphere.GetPoints();
      // Below four points there is no closed hull, so null signals the failure to SolveInstance.
      return points.Length < 4 ? null : PolyhedraUtils.MeshFromConvexHull(points);
    }

    public override GH_Exposure Exposure => GH_Exposure.secondary;

    protected override Bitmap Icon => Properties.Resources.MeshFibonacciSphere_24x24;

    public override Guid ComponentGuid => new Guid("2d6f0b1a-8c3e-4a7d-9f21-6b0e5d4c8a19");
  }
}
