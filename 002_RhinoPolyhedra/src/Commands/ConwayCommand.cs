/*
 * Runs the Conway command. A modal dialog chooses a seed polyhedron and an operator string, then
 * two picks place the result as a mesh in the document. The category, seed and operators are
 * stored only after a successful dialog that produced a result, so the next run reopens with them.
 * The center is picked first. A second point or typed number is then passed to
 * GetPolyhedronPoint.CalculateTransform, and that transform is applied to the mesh after
 * PolyhedraUtils.UnitizeMesh.
 */
using System;
using System.Diagnostics;
using Eto.Forms;
using Eto.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Forms;
using PolyhedraCommon;
using PolyhedraCommon.Geometry.Conway;
using RhinoPolyhedra.Helpers;

namespace RhinoPolyhedra.Commands;

public class ConwayCommand : Rhino.Commands.Command {
    private string m_category = "Platonic Solids";
    private string m_seed = "Icosahedron";
    private string m_operators = "";

    public override string EnglishName {
        get { return "Conway"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode) {
        ConwayViewModel viewModel = new ConwayViewModel(m_category, m_seed, m_operators);

        var cd = new CommandDialog {
            Title = "Conway Polyhedron",
            Resizable = true,
            DataContext = viewModel,
            Content = new ConwayForm(viewModel),
            ClientSize = new Size(400, 680),
            MinimumSize = new Size(360, 600),
            Result = Result.Nothing,
            SavePosition = true,
            ShowHelpButton = true,
        };

        cd.HelpButtonClick += (sender, e) => ShowHelp();

        Result dialogResult = cd.ShowModal(RhinoEtoApp.MainWindow);
        // The redraw runs before the result is checked, so it happens whether or not the dialog
        // succeeded.
        doc.Views.Redraw();

        if (Result.Success != dialogResult) {
            return dialogResult;
        }

        // A successful dialog can still leave no built polyhedron. That case returns Failure and
        // leaves the remembered choice unchanged.
        if (null == viewModel.Result) {
            return Result.Failure;
        }

        m_category = viewModel.SelectedCategoryName;
        m_seed = viewModel.SelectedSeedName;
        m_operators = viewModel.OperatorString;

        // The outlines go through UnitizePolylines, just as the mesh later goes through
        // UnitizeMesh, and are handed to the second pick.
        Polyline[] previewPolylines = ToPolylines(viewModel.Result);
        if (null == previewPolylines) {
            return Result.Failure;
        }

        GetPoint getCenterPoint = new GetPoint();
        getCenterPoint.SetCommandPrompt("Center of Conway polyhedron");
        getCenterPoint.Get();

        if (getCenterPoint.CommandResult() != Result.Success) {
            return getCenterPoint.CommandResult();
        }

        Point3d centerPoint = getCenterPoint.Point();

        GetPolyhedronPoint getPolyhedronPoint = new GetPolyhedronPoint(centerPoint);
        getPolyhedronPoint.SetCommandPrompt("Position and size of polyhedron");
        getPolyhedronPoint.AcceptNumber(true, false);
        getPolyhedronPoint.SetBasePoint(centerPoint, true);
        getPolyhedronPoint.DrawLineFromPoint(centerPoint, true);
        getPolyhedronPoint.SetPolylines(previewPolylines);

        Transform transform = Transform.Identity;
        Result transformResult = Result.Failure;
        // A picked point and a typed number both reach CalculateTransform with the active
        // viewport, and the number is made positive first, so -5 acts as 5. Any other get result
        // ends the command as Cancel.
        GetResult resultPoint = getPolyhedronPoint.Get();

        if (resultPoint == GetResult.Point) {
            RhinoView view = getPolyhedronPoint.View();
            if (view != null) {
                if (getPolyhedronPoint.CalculateTransform(view.ActiveViewport, getPolyhedronPoint.Point(), ref transform)) {
                    // The transform is accepted only when CalculateTransform returns true and the
                    // transform is valid. Otherwise the command returns Failure.
                    transformResult = transform.IsValid ? Result.Success : Result.Failure;
                }
            }
        } else if (resultPoint == GetResult.Number) {
            RhinoView view = getPolyhedronPoint.View();
            if (view != null) {
                if (getPolyhedronPoint.CalculateTransform(view.ActiveViewport, Math.Abs(getPolyhedronPoint.Number()), ref transform)) {
                    transformResult = transform.IsValid ? Result.Success : Result.Failure;
                }
            }
        } else {
            transformResult = Result.Cancel;
        }

        if (transformResult != Result.Success) {
            return transformResult;
        }

        Mesh mesh = viewModel.Result.ToRhinoMesh();
        if (mesh == null) {
            return Result.Failure;
        }

        // UnitizeMesh runs before the placement transform, the same step the preview outlines went
        // through.
        PolyhedraUtils.UnitizeMesh(mesh);
        mesh.Transform(transform);

        ObjectAttributes attributes = doc.CreateDefaultAttributes();
        doc.Objects.AddMesh(mesh, attributes);
        doc.Views.Redraw();

        return Result.Success;
    }

    /// <summary>
    /// Opens the help page with the default shell handler. Any exception from starting the process
    /// is reported through HostUtils instead of escaping the command.
    /// </summary>
    private static void ShowHelp() {
        try {
            Process.Start(new ProcessStartInfo("https://en.wikipedia.org/wiki/Conway_polyhedron_notation") { UseShellExecute = true });
        } catch (Exception ex) {
            HostUtils.ExceptionReport(ex);
        }
    }

    /// <summary>
    /// A null mesh gives null, which RunCommand treats as Failure.
    /// </summary>
    private static Polyline[] ToPolylines(ConwayMesh mesh) {
        if (null == mesh) {
            return null;
        }

        Polyline[] polylines = mesh.ToPolylines();
        PolyhedraUtils.UnitizePolylines(polylines);
        return polylines;
    }
}
