/*
 * Builds a zonohedron dome mesh as a Grasshopper component. SolveInstance reads the plane and five
 * shape values by index, checks only the plane and the height, and passes the other values to
 * ZonohedronDome.Create. It then moves the resulting world-XY mesh onto the input plane.
 */
using System;
using Grasshopper.Kernel;
using GhPolyhedra.Properties;
using PolyhedraCommon.Geometry;
using Rhino.Geometry;

namespace GhPolyhedra.Components
{
    public class ZonohedronDomeComponent : GH_Component
    {
        public ZonohedronDomeComponent()
            : base("Zonohedron Dome", "Zome", "Create a zonohedron dome", "Mesh", "Polyhedron")
        {
        }

        /// <summary>
        /// The registration order sets the indices 0 to 5 that SolveInstance reads. The local
        /// defaults in SolveInstance repeat the defaults registered here.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager parameters)
        {
            if (parameters == null) throw new ArgumentNullException(nameof(parameters));

            parameters.AddPlaneParameter("Plane", "P", "Base plane of zome", GH_ParamAccess.item, Plane.WorldXY);
            parameters.AddNumberParameter("Height", "H", "Height of zome", GH_ParamAccess.item, 10.0);
            parameters.AddIntegerParameter("Rings", "N", "Number of rings", GH_ParamAccess.item, 18);
            parameters.AddNumberParameter("Angle", "A", "Angle of the top struts to vertical, in degrees", GH_ParamAccess.item, 58.6);
            parameters.AddNumberParameter("Proportion", "C", "Cut proportion (fraction of the full polar height kept)", GH_ParamAccess.item, 0.5252);
            parameters.AddNumberParameter("Ratio", "K", "Kite ratio (1.0 = rhombi)", GH_ParamAccess.item, 1.033);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager parameters)
        {
            if (parameters == null) throw new ArgumentNullException(nameof(parameters));

            parameters.AddMeshParameter("Mesh", "M", "Resulting mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));

            Plane plane = Plane.WorldXY;
            double height = 10.0;
            int rings = 18;
            double angle = 58.6;
            double proportion = 0.5252;
            double ratio = 1.033;

            // If any input cannot be read, the solve returns and leaves the mesh output empty.
            if (!data.GetData(0, ref plane)) return;
            if (!data.GetData(1, ref height)) return;
            if (!data.GetData(2, ref rings)) return;
            if (!data.GetData(3, ref angle)) return;
            if (!data.GetData(4, ref proportion)) return;
            if (!data.GetData(5, ref ratio)) return;

            if (!plane.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Plane is invalid");
                return;
            }
            if (height <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Height must be bigger than zero");
                return;
            }

            // Rings, angle, proportion and ratio reach Create as they were entered. A null mesh is
            // the only failure this method reports for them.
            Mesh? zome = ZonohedronDome.Create(rings, height, angle, proportion, ratio);
            if (zome == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Error calculating zome");
                return;
            }

            // Height is already part of the mesh, so the transform only orients and positions it
            // and does not scale it.
            Transform unitXYToPlane = Transform.PlaneToPlane(Plane.WorldXY, plane);
            zome.Transform(unitXYToPlane);

            data.SetData(0, zome);
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;
        protected override System.Drawing.Bitmap Icon => Resources.ZonohedronDome_24x24;
        /// <summary>
        /// Saved definitions find this component by this GUID, so it must not change.
        /// </summary>
        public override Guid ComponentGuid => new("3be6ffdc-cbd3-4d57-91e2-9c879e0770ef");
    }
}
