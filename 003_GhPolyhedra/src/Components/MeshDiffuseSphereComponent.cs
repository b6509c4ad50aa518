/*
 * Grasshopper component that outputs a sphere-like mesh built from point charges spread out by
 * repeated relaxation. SolveInstance validates the plane, the scale, a count of at least four and
 * a jiggle above zero. GetMeshDiffuseSphere then relaxes a MeshDiffuseSphere and turns the convex
 * hull of its points into a mesh, returning null on failure. The mesh is then placed on the plane
 * and scaled about it.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using PolyhedraCommon;
using PolyhedraCommon.Geometry;
using Rhino.Geometry;

namespace GhPolyhedra.Components
{
  public class MeshDiffuseSphereComponent : GH_Component
  {
    public MeshDiffuseSphereComponent()
      : base("Diffuse Sphere", "DiffuseSphere", "Create a mesh sphere from charge-repelled points", "Mesh", "Polyhedron")
    {
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager parameters)
    {
      if (parameters == null)
        throw new ArgumentNullException(nameof(parameters));

      parameters.AddPlaneParameter("Plane", "P", "Plane of mesh diffuse sphere", GH_ParamAccess.item, Plane.WorldXY);
      parameters.AddNumberParameter("Scale", "S", "Scale of mesh diffuse sphere", GH_ParamAccess.item, 1.0);
      parameters.AddIntegerParameter("Count", "N", "Number of point charges on the sphere", GH_ParamAccess.item, 16);
      // This value goes to MeshDiffuseSphere's constructor, while the relaxation loop stops
      // against the sphere's LimitThreshold rather than this input directly.
      parameters.AddNumberParameter("Jiggle", "J", "Lower limit of largest movement below which relaxation stops", GH_ParamAccess.item, 0.003);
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
      double jiggle = 0.003;

      // Retrieve the input data
      if (!data.GetData(0, ref plane)) return;
      if (!data.GetData(1, ref scale)) return;
      if (!data.GetData(2, ref count)) return;
      if (!data.GetData(3, ref jiggle)) return;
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
      // Four is the fewest points whose convex hull can enclose a volume. GetMeshDiffuseSphere
      // checks the same bound on the points it gets back.
      if (count < 4)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Count must be at least four");
        return;
      }
      if (jiggle <= 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Jiggle must be bigger than zero");
        return;
      }

      Mesh mesh = GetMeshDiffuseSphere(count, jiggle);
      if (mesh is null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Error calculating diffuse sphere");
        return;
      }

      // Move from world to the chosen plane, then scale about that plane
      Transform toPlane = Transform.PlaneToPlane(Plane.WorldXY, plane);
      Transform scaling = Transform.Scale(plane, scale, scale, scale);
      // toPlane is applied first, then the uniform scale about the plane's origin, so the sphere
      // stays centred where the plane puts it.
      mesh.Transform(scaling * toPlane);

      // Store the mesh
      data.SetData(0, mesh);
    }

    /// <summary>
    /// Each pass calls Relax and then reads MaxChange from MinMax. Relaxation ends when MaxChange
    /// is at or below LimitThreshold, or after 200,000 passes, and the current points are used
    /// either way. For example, if MaxChange first drops under the threshold on pass 50, exactly 50
    /// Relax calls are made.
    /// </summary>
    private static Mesh GetMeshDiffuseSphere(int count, double jiggle)
    {
      // Relax until the largest movement falls below the limit threshold
      const int maximumRelaxations = 200_000;
      var sphere = new MeshDiffuseSphere(count, jiggle, true);
      for (int i = 0; i < maximumRelaxations; i++)
      {
        sphere.Relax(count);
        if (sphere.MinMax(count).MaxChange <= sphere.LimitThreshold)
          break;
      }

      Point3d[] points = sphere.GetPoints();
      // Fewer than four points cannot form a closed hull, so null is returned and SolveInstance
      // reports the error.
      return points.Length < 4 ? null : PolyhedraUtils.MeshFromConvexHull(points);
    }

    public override GH_Exposure Exposure => GH_Exposure.secondary;

    protected override Bitmap Icon => Properties.Resources.MeshDiffuseSphere_24x24;

    public override Guid ComponentGuid => new Guid("51f6b653-5ada-4dea-b4fd-72286668daac");
  }
}
