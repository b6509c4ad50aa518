/*
 * Copies the selected objects onto frames laid out over a sphere, showing a live preview until the
 * user accepts. The user picks the objects, a base point and the sphere centre. Then a loop
 * repeats three steps: it asks the solver for frames, turns each frame into a plane-to-plane
 * transform from the base point, and hands those transforms to the preview conduit. Each option
 * the user picks is written back into the solver and the loop runs again. Pressing Enter leaves
 * the loop, and the last frames are then used to add transformed copies to the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace RhinoPolyhedra.Commands
{
    [CommandStyle(Style.Hidden)]
    public class ArraySphericalCommand : Command
    {
        /// <summary>
        /// The solver is a field, so its settings last as long as this command object and carry
        /// over from one run to the next.
        /// </summary>
        readonly ArraySphericalSolver m_solver = new ArraySphericalSolver();
        /// <summary>
        /// Set after the first run that reaches the centre pick, so later runs keep the radii the
        /// user last chose instead of resetting them to the base-to-centre distance.
        /// </summary>
        bool m_defaults_set;

        public override string EnglishName => "ArraySpherical";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            GetObject go = new GetObject();
            go.SetCommandPrompt("Select objects to array");
            go.GroupSelect = true;
            go.SubObjectSelect = false;
            go.EnableIgnoreGrips(true);
            // At least one object is required and there is no upper limit; any result other than
            // picked objects cancels the command.
            if (go.GetMultiple(1, 0) != GetResult.Object)
                return Result.Cancel;

            var objs = new List<RhinoObject>();
            for (int i = 0; i < go.ObjectCount; i++)
            {
                // A pick that no longer resolves to a document object is skipped, so the list can
                // end up empty even after a successful selection.
                var obj = go.Object(i).Object();
                if (obj is null)
                    continue;
                objs.Add(obj);
            }

            if (0 == objs.Count)
                return Result.Nothing;

            var gp_base = new GetPoint();
            gp_base.SetCommandPrompt("Base point for objects to array");
            if (gp_base.Get() != GetResult.Point)
                return Result.Cancel;

            // Starts unset and grows to hold every selected object's geometry; the preview conduit
            // receives it as the extent of the source objects.
            var bbox = Rhino.Geometry.BoundingBox.Unset;
            foreach (var obj in objs)
            {
                bbox.Union(obj.Geometry.GetBoundingBox(true));
            }

            Point3d basePoint = gp_base.Point();
            // Uses the view the base point was picked in, falling back to the active view; that
            // view's construction plane orients the copies when spin is on.
            var view = gp_base.View() ?? doc.Views.ActiveView;
            if (view is null)
                return Result.Failure;
            var cplane = view.ActiveViewport.ConstructionPlane();

            var gp_center = new GetPoint();
            gp_center.SetCommandPrompt("Center of sphere");
            // Anchors the centre pick at the base point and draws a rubber-band line from it, so
            // the user sees the radius while picking.
            gp_center.SetBasePoint(basePoint, true);
            gp_center.DrawLineFromPoint(basePoint, true);
            if (gp_center.Get() != GetResult.Point)
                return Result.Cancel;

            m_solver.Center = gp_center.Point();

            if (!m_defaults_set)
            {
                var distance = basePoint.DistanceTo(m_solver.Center);
                // A centre on top of the base point gives a zero distance, so the solver keeps its
                // existing radii rather than taking a zero radius.
                if (distance > RhinoMath.ZeroTolerance)
                {
                    m_solver.RadiusFrom = distance;
                    m_solver.RadiusTo = distance;
                }
                m_defaults_set = true;
            }

            // Process the array options and draw a preview of the result
            var conduit = new ArraySphericalConduit
            {
                Objects = objs.ToArray(),
                SourceBoundingBox = bbox
            };
            // Each loop pass overwrites this array, so the copies made on accept come from the
            // same frames the user last saw in the preview.
            var frames = Array.Empty<Plane>();
            var rc = Result.Cancel;
            conduit.Enabled = true;

            // The finally block turns the preview off and redraws even when the loop ends by
            // cancel or by an exception.
            try
            {
                while (true)
                {
                    frames = m_solver.GetFrames();
                    conduit.Transforms = GetTransforms(basePoint, cplane, frames);
                    conduit.UpdateBoundingBox();
                    doc.Views.Redraw();

                    // A new GetOption is built on every pass because the options shown depend on
                    // the current mode.
                    var go_opt = new GetOption();
                    go_opt.SetCommandPrompt($"Number of copies is {frames.Length}. Press Enter to accept");
                    go_opt.AcceptNothing(true);

                    int mode_list = go_opt.AddOptionEnumList("Mode", m_solver.Mode);

                    // Radii have a lower limit of zero. Azimuth may go from -360 to 360 degrees
                    // and polar angle from 0 to 180. Each per-axis count is 1 to 1000, and the
                    // total count is 1 to 100000.
                    OptionDouble radius_from = new OptionDouble(m_solver.RadiusFrom, true, 0.0);
                    OptionDouble radius_to = new OptionDouble(m_solver.RadiusTo, true, 0.0);
                    OptionDouble azimuth_from = new OptionDouble(m_solver.AzimuthFrom, -360.0, 360.0);
                    OptionDouble azimuth_to = new OptionDouble(m_solver.AzimuthTo, -360.0, 360.0);
                    OptionDouble polar_from = new OptionDouble(m_solver.PolarFrom, 0.0, 180.0);
                    OptionDouble polar_to = new OptionDouble(m_solver.PolarTo, 0.0, 180.0);
                    OptionInteger option_radius_count = new OptionInteger(m_solver.RadiusCount, 1, 1000);
                    OptionInteger option_azimuth_count = new OptionInteger(m_solver.AzimuthCount, 1, 1000);
                    OptionInteger option_polar_count = new OptionInteger(m_solver.PolarCount, 1, 1000);
                    OptionInteger option_count = new OptionInteger(m_solver.Count, 1, 100000);

                    // Lattice mode shows a from/to range and a count for radius, azimuth and polar
                    // angle. Shell mode shows one radius and one total count plus a distribution
                    // choice.
                    bool is_lattice = m_solver.Mode == ArraySphericalMode.Lattice;
                    if (is_lattice)
                    {
                        go_opt.AddOptionDouble("RadiusFrom", ref radius_from, "Inner radius");
                        go_opt.AddOptionDouble("RadiusTo", ref radius_to, "Outer radius");
                        go_opt.AddOptionInteger("RadiusCount", ref option_radius_count, "Number of copies through the radius range");
                    }
                    else
                    {
                        // In shell mode the single Radius option is tied to radius_to; radius_from
                        // is later copied from it.
                        go_opt.AddOptionDouble("Radius", ref radius_to, "Radius of the shell");
                    }

                    go_opt.AddOptionDouble("AzimuthFrom", ref azimuth_from, "Start of the azimuth sweep, in degrees");
                    go_opt.AddOptionDouble("AzimuthTo", ref azimuth_to, "End of the azimuth sweep, in degrees");
                    if (is_lattice)
                    {
                        go_opt.AddOptionInteger("AzimuthCount", ref option_azimuth_count, "Number of copies through the azimuth sweep");
                    }

                    go_opt.AddOptionDouble("PolarFrom", ref polar_from, "Start of the polar sweep, in degrees from the north pole");
                    go_opt.AddOptionDouble("PolarTo", ref polar_to, "End of the polar sweep, in degrees from the north pole");
                    if (is_lattice)
                    {
                        go_opt.AddOptionInteger("PolarCount", ref option_polar_count, "Number of copies through the polar sweep");
                    }
                    else
                    {
                        go_opt.AddOptionInteger("Count", ref option_count, "Total number of copies");
                    }

                    // Stays -1 when the Distribution list is not added, so no picked option can
                    // match it.
                    int distribution_list = -1;
                    if (!is_lattice)
                    {
                        distribution_list = go_opt.AddOptionEnumList("Distribution", m_solver.Distribution);
                    }

                    int spin_list = go_opt.AddOptionEnumList("Spin", m_solver.Spin);

                    GetResult res = go_opt.Get();
                    // Enter accepts the current frames. Any result that is neither Enter nor an
                    // option, such as Escape, cancels.
                    if (res == GetResult.Nothing)
                    {
                        rc = Result.Success;
                        break;
                    }
                    if (res != GetResult.Option)
                    {
                        rc = Result.Cancel;
                        break;
                    }

                    var opt = go_opt.Option();
                    if (opt != null)
                    {
                        if (opt.Index == mode_list)
                        {
                            m_solver.Mode = (ArraySphericalMode)opt.CurrentListOptionIndex;
                        }
                        else if (opt.Index == distribution_list)
                        {
                            m_solver.Distribution = (ArraySphericalDistribution)opt.CurrentListOptionIndex;
                        }
                        else if (opt.Index == spin_list)
                        {
                            m_solver.Spin = (ArraySphericalSpin)opt.CurrentListOptionIndex;
                        }

                        // Every value is copied back after any option pick. The ref-bound options
                        // already hold the user's edits, and the options that were not shown still
                        // hold the solver's own values, so those are left unchanged.
                        m_solver.RadiusFrom = radius_from.CurrentValue;
                        m_solver.RadiusTo = radius_to.CurrentValue;
                        m_solver.AzimuthFrom = azimuth_from.CurrentValue;
                        m_solver.AzimuthTo = azimuth_to.CurrentValue;
                        m_solver.PolarFrom = polar_from.CurrentValue;
                        m_solver.PolarTo = polar_to.CurrentValue;
                        m_solver.RadiusCount = option_radius_count.CurrentValue;
                        m_solver.AzimuthCount = option_azimuth_count.CurrentValue;
                        m_solver.PolarCount = option_polar_count.CurrentValue;
                        m_solver.Count = option_count.CurrentValue;

                        // A shell has zero thickness, so the inner radius is kept equal to the
                        // outer one.
                        if (!is_lattice)
                        {
                            m_solver.RadiusFrom = m_solver.RadiusTo;
                        }
                    }
                }
            }
            finally
            {
                conduit.Enabled = false;
                doc.Views.Redraw();
            }

            if (rc != Result.Success)
                return rc;

            // Accepting with no frames adds nothing and reports Nothing instead of Success.
            if (frames.Length == 0)
                return Result.Nothing;

            var transforms = GetTransforms(basePoint, cplane, frames);
            foreach (var transform in transforms)
            {
                foreach (var obj in objs)
                {
                    // The false argument keeps the original object, so each call adds a
                    // transformed copy. For example, 12 frames and 3 objects give 36 new objects.
                    doc.Objects.Transform(obj, transform, false);
                }
            }
            doc.Views.Redraw();
            RhinoApp.WriteLine("{0} objects added to the document.", transforms.Length * objs.Count);
            return Result.Success;
        }

        /// <summary>
        /// Maps a plane at the base point onto each frame. With spin set to None the source plane
        /// uses world X and Y axes; otherwise it uses the construction plane's axes, which changes
        /// how each copy is turned on its frame.
        /// </summary>
        Transform[] GetTransforms(Point3d basePoint, Plane cplane, Plane[] frames)
        {
            var origin_plane = m_solver.Spin == ArraySphericalSpin.None
                ? new Plane(basePoint, Vector3d.XAxis, Vector3d.YAxis)
                : new Plane(basePoint, cplane.XAxis, cplane.YAxis);

            var transforms = new Transform[frames.Length];
            for (int i = 0; i < frames.Length; i++)
            {
                transforms[i] = Transform.PlaneToPlane(origin_plane, frames[i]);
            }

            return transforms;
        }
    }
}
