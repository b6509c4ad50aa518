/*
 * Grasshopper component that outputs a geodesic dome or sphere mesh built by GeodesicDome.Create
 * from a base polyhedron, a subdivision frequency and a kept height fraction. SolveInstance reads
 * the five inputs and reports an error for an invalid plane, a non-positive scale, an unknown
 * shape, an out-of-range frequency or a portion outside (0, 1]. It then moves the world-space mesh
 * onto the plane and scales it about that plane. A null mesh from Create is reported as an error
 * and nothing is output.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using PolyhedraCommon.Geometry;
using Rhino.Geometry;

namespace GhPolyhedra.Components
{
  public class GeodesicDomeComponent : GH_Component
  {
    public GeodesicDomeComponent()
      : base("Geodesic Dome", "Dome", "Create a geodesic dome or sphere from a base polyhedron", "Mesh", "Polyhedron")
    {
    }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager parameters)
    {
      if (parameters == null)
        throw new ArgumentNullException(nameof(parameters));

      parameters.AddPlaneParameter("Plane", "P", "Plane of geodesic dome", GH_ParamAccess.item, Plane.WorldXY);
      parameters.AddNumberParameter("Scale", "S", "Scale of geodesic dome", GH_ParamAccess.item, 1.0);
      // The integer is later cast to GeodesicBaseShape, so these numbers must match that enum's
      // values.
      parameters.AddIntegerParameter("Shape", "B", "Base polyhedron: 0=Icosahedron, 1=Octahedron, 2=Cube, 3=Cuboctahedron, 4=Truncated Octahedron, 5=Rhombicuboctahedron", GH_ParamAccess.item, 0);
      parameters.AddIntegerParameter("Frequency", "F", "Subdivision frequency (nV)", GH_ParamAccess.item, 4);
      parameters.AddNumberParameter("Portion", "T", "Fraction of the sphere height to keep (0.5 = hemisphere, 1.0 = full sphere)", GH_ParamAccess.item, 0.5);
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
      int shape = 0;
      int frequency = 4;
      double portion = 0.5;

      // Retrieve the input data
      if (!data.GetData(0, ref plane)) return;
      if (!data.GetData(1, ref scale)) return;
      if (!data.GetData(2, ref shape)) return;
      if (!data.GetData(3, ref frequency)) return;
      if (!data.GetData(4, ref portion)) return;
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
      // Enum.IsDefined accepts only integers that are declared values of GeodesicBaseShape, which
      // keeps the cast below valid.
      if (!Enum.IsDefined(typeof(GeodesicBaseShape), shape))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Shape must be from 0 to 5");
        return;
      }
      // Both ends are inclusive, so 1 and GeodesicDome.MaximumFrequency are both accepted.
      if (frequency < 1 || frequency > GeodesicDome.MaximumFrequency)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Frequency must be from 1 to {GeodesicDome.MaximumFrequency}");
        return;
      }
      // Zero is rejected and one is allowed, so 0.5 passes as a hemisphere and 1.0 as the full
      // sphere.
      if (portion <= 0 || portion > 1)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Portion must be greater than zero and not greater than one");
        return;
      }

      Mesh mesh = GeodesicDome.Create((GeodesicBaseShape)shape, frequency, portion);
      if (mesh is null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Error calculating geodesic dome");
        return;
      }

      // Move from world to the chosen plane, then scale about that plane
      Transform toPlane = Transform.PlaneToPlane(Plane.WorldXY, plane);
      Transform scaling = Transform.Scale(plane, scale, scale, scale);
      // scaling * toPlane applies toPlane first, so the mesh is placed on the plane and then
      // scaled about the plane's origin instead of the world origin. With plane origin (3,0,0) and
      // scale 2, the world point (0,0,1) goes to (3,0,1) and then to (3,0,2).
      mesh.Transform(scaling * toPlane);

      // Store the mesh
      data.SetData(0, mesh);
    }

    public override GH_Exposure Exposure => GH_Exposure.secondary;

    protected override Bitmap Icon => Properties.Resources.GeodesicDome_24x24;

    /// <summary>
    /// Grasshopper identifies this component in saved definitions by this GUID, so it must not
    /// change.
    /// </summary>
    public override Guid ComponentGuid => new Guid("e53c932e-e9c3-4809-b674-085129b85b71");
  }
}
