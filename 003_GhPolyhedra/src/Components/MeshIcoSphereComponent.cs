/*
 * Grasshopper component that outputs an icosphere mesh from MeshSphere.CreateIcoSphere at a given
 * number of subdivisions. SolveInstance checks the plane, the scale and the density before
 * building the mesh. It then places the mesh on the plane and scales it about that plane.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using PolyhedraCommon.Geometry;
using Rhino.Geometry;

namespace GhPolyhedra.Components
{
  public class MeshIcoSphereComponent : GH_Component
  {
    public MeshIcoSphereComponent()
      : base("IcoSphere", "IcoSphere", "Create a mesh icosphere", "Mesh", "Polyhedron")
    {
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager parameters)
    {
      if (parameters == null)
        throw new ArgumentNullException(nameof(parameters));

      parameters.AddPlaneParameter("Plane", "P", "Plane of mesh icosphere", GH_ParamAccess.item, Plane.WorldXY);
      parameters.AddNumberParameter("Scale", "S", "Scale of  mesh icosphere", GH_ParamAccess.item, 1.0);
      // Zero is the default and is accepted, and each step up adds one more subdivision of the
      // mesh.
      parameters.AddIntegerParameter("Density", "D", "Number of times to subdivide mesh icosphere", GH_ParamAccess.item, 0);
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
      int density = 0;

      // Gather input
      if (!data.GetData(0, ref plane)) return;
      if (!data.GetData(1, ref scale)) return;
      if (!data.GetData(2, ref density)) return;
      if (plane.IsValid == false)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Plane is invalid");
        return;
      }
      if (scale <= 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Scale must be bigger than zero");
        return;
      }
      // Accepted density runs from 0 to MeshIcoSphere.MaximumSubdivisions inclusive, because the
      // upper check uses >, which lets the maximum itself pass.
      if (density < 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Density must be bigger than zero");
        return;
      }
      if (density > MeshIcoSphere.MaximumSubdivisions)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Density must be less than than {MeshIcoSphere.MaximumSubdivisions}");
        return;
      }

      Mesh mesh = MeshSphere.CreateIcoSphere(density);

      Transform toPlane = Transform.PlaneToPlane(Plane.WorldXY, plane);
      // The combined transform runs toPlane first and then the scale about the plane origin. With
      // scale 2 and plane origin (5,0,0), the world point (1,0,0) goes to (6,0,0) and then to
      // (7,0,0).
      Transform scaling = Transform.Scale(plane, scale, scale, scale) * toPlane;
      mesh.Transform(scaling);

      // Store output
      data.SetData(0, mesh);
    }

    public override GH_Exposure Exposure => GH_Exposure.secondary;

    protected override Bitmap Icon => Properties.Resources.MeshIcoSphere_24x24;

    /// <summary>
    /// Grasshopper identifies this component in saved definitions by this GUID, so it must not
    /// change.
    /// </summary>
    public override Guid ComponentGuid => new Guid("5f909ea2-6501-4e1b-94aa-b29941ac25b2");
  }
}
