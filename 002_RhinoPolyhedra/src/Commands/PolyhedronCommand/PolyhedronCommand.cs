/*
 * Creates one polyhedron chosen from the catalogue that PolyhedronViewModel supplies, places it at
 * a picked center and adds it to the document as curves, meshes or surfaces. In interactive runs a
 * modal dialog picks the item; in scripted runs a typed name is matched first against display
 * names, then against type names. The chosen type is instantiated by reflection and built with
 * Create(), after which GetPolyhedronPoint previews the face outlines while the user picks a scale
 * point or types a factor. Output and colour choices are read from the command settings and
 * written back only after a successful pick.
 */
using PolyhedraCommon.Library;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Forms;
using RhinoPolyhedra.Helpers;
using System;
using System.Linq;

namespace RhinoPolyhedra.Commands.PolyhedronCommand
{
    public class PolyhedronCommand : Command
    {
        public override string EnglishName => "Polyhedron";

        /// <summary>
        /// The Output option list is built from this enum, and a picked list index is mapped back
        /// by its position in the declaration, so the order of these members matters.
        /// </summary>
        private enum OutputType
        {
            Curve,
            Mesh,
            Surface,
        }

        /// <summary>
        /// Kept on the command instance between runs so the next dialog reopens on the same
        /// category and row; m_selected_name changes only when the dialog returns a selected item.
        /// </summary>
        private int m_selected_category;
        private string m_selected_name;

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var model = new PolyhedronViewModel()
            {
                SelectedCategory = m_selected_category
            };

            Type type = null;
            
            if(mode == RunMode.Interactive)
            {
                var dlg = new CommandDialog
                {
                    Title = "Polyhedron",
                    Resizable = true,
                    DataContext = model,
                    Content = new PolyhedronForm(model),
                    ClientSize = new Eto.Drawing.Size(380, 580),
                    MinimumSize = new Eto.Drawing.Size(340, 560),
                    Result = Result.Nothing,
                    SavePosition = true,
                    ShowHelpButton = false
                };
                // Restores the row chosen in the previous run; on the first run the name is still
                // null.
                if (dlg.Content is PolyhedronForm form)
                    form.SetGridRowByName(m_selected_name);

                var res = dlg.ShowModal(RhinoEtoApp.MainWindow);

                doc.Views.Redraw();

                // Closing or cancelling the dialog ends the command with the dialog's own result
                // and leaves the remembered category unchanged.
                if (res != Result.Success)
                    return res;

                m_selected_category = model.SelectedCategory;
                var selected = model.SelectedItem;
                // With no selected item, type stays null and the command ends with Failure below.
                if (selected != null)
                {
                    type = selected.Type;
                    m_selected_name = selected.Name;
                }
            }
            else
            {
                var gs = new GetString();
                gs.SetCommandPrompt("Name of polyhedron to create");
                gs.GetLiteralString();
                if (gs.CommandResult() != Result.Success)
                    return gs.CommandResult();

                // Trimmed so surrounding spaces do not defeat the name match; an empty or
                // all-space entry ends the command quietly.
                var name = gs.StringResult().Trim();
                if(string.IsNullOrEmpty(name))
                    return Result.Nothing;

                // Look for a name match, then a type name match
                type = model.FindByName(name) ?? model.FindByType(name);

                if(null == type)
                {
                    RhinoApp.WriteLine(name + " not found");
                    return Result.Cancel;
                }
            }


            if (null == type)
                return Result.Failure;

            // Create instance of polyhedron
            var polyhedron = System.Activator.CreateInstance(type) as Polyhedron;
            // Create() must succeed before the faces are used for the preview and the output; a
            // type that is not a Polyhedron also yields Failure.
            if (polyhedron is null || !polyhedron.Create())
                return Result.Failure;

            // Get base point
            var gp = new GetPoint();
            gp.SetCommandPrompt($"Center of {polyhedron.Name}");
            gp.Get();
            if (gp.CommandResult() != Result.Success)
                return gp.CommandResult();

            var base_point = gp.Point();

            // Output defaults to Mesh and Colorize to off when nothing has been saved yet.
            var output_type = base.Settings.GetEnumValue<OutputType>("Output", OutputType.Mesh);
            var fill = base.Settings.GetBool("Colorize", false);

            // Get transformation
            var gt = new GetPolyhedronPoint(base_point);
            gt.SetCommandPrompt("Scale factor or reference point");
            // Omitting the AcceptNothing() method supports picking the 
            // target at the command line instead of selecting the command option.
            gt.AcceptNumber(true, false);
            gt.SetBasePoint(base_point, true);
            gt.DrawLineFromPoint(base_point, true);

            // Outline the polyhedron.
            gt.SetPolylines(polyhedron.Faces);

            // Create the colorize option state.
            var option_colorize = new OptionToggle(fill, "No", "Yes");

            var transform = Transform.Identity;
            var rc = Result.Failure;
            // Loops only while the user changes options: each option pick rebuilds the option list
            // from the current state and asks again, while any other result breaks out with rc
            // set.
            while(true)
            {
                gt.ClearCommandOptions();

                var option_output = polyhedron.IsSolid ? 
                    gt.AddOptionEnumList("Output", output_type) :
                    gt.AddOptionEnumList("Output", output_type, OutputType.Curve, OutputType.Mesh, OutputType.Surface);

                // Colorize is only offered for Mesh or Surface output; -1 marks it as absent so no
                // picked option index compares equal to it.
                var option_fill = (output_type == OutputType.Mesh || output_type == OutputType.Surface)
                    ? gt.AddOptionToggle("Colorize", ref option_colorize)
                    : -1;

                var res = gt.Get();
                if (res == GetResult.Option)
                {
                    var option = gt.Option();
                    if (option != null)
                    {
                        if(option_output == option.Index)
                        {
                            var values = Enum.GetValues(typeof(OutputType)).Cast<OutputType>().ToList();
                            // Maps the picked list entry back to the enum, e.g. index 2 gives
                            // Surface, relying on the list order matching the enum declaration.
                            output_type = values[option.CurrentListOptionIndex];
                        }
                        else if(option_fill == option.Index)
                        {
                            fill = option_colorize.CurrentValue;
                        }
                    }
                    continue;
                }

                if (res == GetResult.Point)
                {
                    var view = gt.View();
                    if (view != null)
                    {
                        // rc stays Failure if there is no view or no transform could be computed
                        // from the point.
                        if (gt.CalculateTransform(view.ActiveViewport, gt.Point(), ref transform))
                        {
                            rc = transform.IsValid ? Result.Success : Result.Failure;
                        }
                    }
                }
                else if (res == GetResult.Number)
                {
                    var view = gt.View();
                    if (view != null)
                    {
                        // The typed number is taken as an absolute value, so -2 scales the same as
                        // 2.
                        if (gt.CalculateTransform(view.ActiveViewport, Math.Abs(gt.Number()), ref transform))
                        {
                            rc = transform.IsValid ? Result.Success : Result.Failure;
                        }
                    }
                }
                else
                {
                    rc = Result.Cancel;
                }

                break;
            }

            if (rc != Result.Success)
                return rc;

            // Save settings
            base.Settings.SetEnumValue<OutputType>("Output", output_type);
            base.Settings.SetBool("Colorize", fill);

            // Transform the polylines
            foreach (var polyline in polyhedron.Faces)
                polyline.Transform(transform);

            // Cosmetic attributes
            var attributes = doc.CreateDefaultAttributes();
            attributes.Name = polyhedron.Name;
            // Colouring applies to faces only, so curves keep the layer colour.
            var colorizer = fill && output_type != OutputType.Curve ? new ColorMap() : null;
            if (colorizer != null)
                attributes.ColorSource = ObjectColorSource.ColorFromObject;

            if (output_type == OutputType.Curve)
            {
                // All curves share one new group so the outline selects as a unit.
                attributes.AddToGroup(doc.Groups.Add());
                foreach (var pl in polyhedron.ToCurves(doc.ModelAbsoluteTolerance))
                {
                    doc.Objects.AddCurve(pl, attributes);
                }
            }
            else if (output_type == OutputType.Mesh)
            {
                // A solid without colouring becomes a single mesh; colouring or an open polyhedron
                // needs one grouped mesh per face so each can carry its own object colour.
                if (polyhedron.IsSolid && colorizer == null)
                {
                    var mesh = polyhedron.ToMesh(doc.ModelAbsoluteTolerance);
                    if (mesh != null)
                        doc.Objects.AddMesh(mesh, attributes);
                }
                else
                {
                    attributes.AddToGroup(doc.Groups.Add());
                    foreach (var mesh in polyhedron.ToMeshFaces(doc.ModelAbsoluteTolerance))
                    {
                        if (colorizer != null)
                        {
                            attributes.ColorSource = ObjectColorSource.ColorFromObject;
                            attributes.ObjectColor = colorizer.GetColor(mesh);
                        }
                        doc.Objects.AddMesh(mesh, attributes);
                    }
                }
            }
            else if (output_type == OutputType.Surface)
            {
                // -1 hides the isocurves drawn across the surfaces.
                attributes.WireDensity = -1;
                if (polyhedron.IsSolid)
                {
                    var brep = polyhedron.ToBrep(doc.ModelAbsoluteTolerance);
                    if (brep != null)
                    {
                        if (colorizer != null)
                        {
                            // A solid brep stays one object, so colours are set per face rather
                            // than through the object attributes.
                            foreach (var face in brep.Faces)
                                colorizer.SetBrepFaceColor(face);
                        }
                        doc.Objects.AddBrep(brep, attributes);
                    }
                }
                else
                {
                    attributes.AddToGroup(doc.Groups.Add());
                    foreach (var brep in polyhedron.ToSurfaces(doc.ModelAbsoluteTolerance))
                    {
                        if (colorizer != null)
                        {
                            attributes.ColorSource = ObjectColorSource.ColorFromObject;
                            attributes.ObjectColor = colorizer.GetColor(brep);
                        }
                        doc.Objects.AddBrep(brep, attributes);
                    }
                }
            }

            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
