/*
 * Drives the loaded plug-in three ways: scripted commands, compute endpoints invoked by route, and
 * view models constructed directly. Script results are read from a fresh document and from the
 * command history. Run is the shared entry point for scripts, and clearing the history before each
 * script means Text holds only that script's output. Size checks measure against UnitRadius, which
 * calls the mesh endpoint at scale 1, so a solid placed at scale s must have s times that
 * circumradius. View model tests call the models' members directly and check the state they
 * report.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.Runtime;
using RhinoPolyhedra;
using RhinoPolyhedra.Commands;
using RhinoPolyhedra.Commands.ZomeCommand;
using Xunit;
using PolyhedronViewModel = RhinoPolyhedra.Commands.PolyhedronCommand.PolyhedronViewModel;

namespace Polyhedra.Tests
{
  /// <summary>
  /// The Rhino plug-in as the host loads it: commands run from scripts, the endpoints called by
  /// their registered route, and the view models behind the dialogs.
  /// </summary>
  public class RhinoPluginTests
  {
    /// <summary>
    /// Largest distance allowed between an expected centre and a measured one.
    /// </summary>
    const double Tolerance = 1e-6;
    /// <summary>
    /// Prefix of every endpoint route; the method name is appended to it.
    /// </summary>
    const string Route = "Rhino/Geometry/Polyhedra/";

    static RhinoPluginTests()
    {
      // Runs once before any test, so the plug-in's commands and routes resolve in every script
      // and endpoint call.
      PlugIn.Load(typeof(RhinoPolyhedraPlugIn).Assembly);
    }

    /// <summary>
    /// Runs the script in a new document; the command line text is in RhinoApp's history.
    /// </summary>
    static RhinoDoc Run(string script, bool succeeds = true)
    {
      var doc = RhinoDoc.Create();
      // Clearing first keeps output from earlier tests out of Text.
      RhinoApp.ClearCommandHistoryWindow();
      // The script's return value must match succeeds; tests that expect a command to fail pass
      // false.
      Assert.Equal(succeeds, RhinoApp.RunScript(script, true));
      return doc;
    }

    static string Text => RhinoApp.CommandHistoryWindowText;

    /// <summary>
    /// Largest vertex distance from center; measured from the solid's centre, this is its
    /// circumradius.
    /// </summary>
    static double Radius(Mesh mesh, Point3d center) => mesh.Vertices.ToPoint3dArray().Max(p => p.DistanceTo(center));

    /// <summary>
    /// The circumradius of a catalogue solid at scale 1, as the mesh endpoint makes it.
    /// </summary>
    static double UnitRadius(string name)
    {
      // Single both unpacks the array and asserts that the endpoint returned exactly one mesh.
      var meshes = (Mesh[])HostUtils.InvokeComputeEndpoint(Route + "CreatePolyhedronMesh", name, Plane.WorldXY, 1.0);
      return Radius(meshes.Single(), Point3d.Origin);
    }

    /// <summary>
    /// Colorize=Yes splits the cube into 6 meshes and Curve gives 6 outlines, one per face, while
    /// Surface gives one Brep with 6 faces. The scale "1,2,5" is a point 2 above the centre 1,2,3,
    /// so it acts like scale 2.
    /// </summary>
    [Theory]
    [InlineData("Mesh", "No", typeof(Mesh), 1, "2")]
    [InlineData("Mesh", "No", typeof(Mesh), 1, "1,2,5")]
    [InlineData("Mesh", "Yes", typeof(Mesh), 6, "2")]
    [InlineData("Curve", "No", typeof(PolylineCurve), 6, "2")]
    [InlineData("Surface", "No", typeof(Brep), 1, "2")]
    public void PolyhedronScriptedPlacesTheNamedShape(string output, string colorize, Type type, int count, string scale)
    {
      var doc = Run($"-_Polyhedron Cube 1,2,3 Output={output} Colorize={colorize} {scale}");

      var objects = doc.Objects.ToList();
      Assert.Equal(count, objects.Count);
      Assert.All(objects, o => Assert.IsType(type, o.Geometry));
      Assert.All(objects, o => Assert.Equal("Cube", o.Attributes.Name));
      // Starting from Unset and uniting every bounding box gives the extent of all added objects,
      // whose centre must be the picked point.
      var box = BoundingBox.Unset;
      foreach (var o in objects)
        box.Union(o.Geometry.GetBoundingBox(true));
      Assert.True(box.Center.DistanceTo(new Point3d(1, 2, 3)) < Tolerance);
      // When a shape is split into several objects, they must all share exactly one group.
      if (count > 1)
        Assert.Single(objects.SelectMany(o => o.Attributes.GetGroupList()).Distinct());
      if (colorize == "Yes")
        Assert.All(objects, o => Assert.Equal(ObjectColorSource.ColorFromObject, o.Attributes.ColorSource));
      if (type == typeof(Mesh) && count == 1)
      {
        Assert.True(((Mesh)objects[0].Geometry).IsClosed);
        // Scale 2 must double the catalogue circumradius, measured about the picked centre.
        Assert.Equal(2 * UnitRadius("Cube"), Radius((Mesh)objects[0].Geometry, new Point3d(1, 2, 3)), 6);
      }
      if (type == typeof(Brep))
        Assert.Equal(6, ((Brep)objects[0].Geometry).Faces.Count);
    }

    [Fact]
    public void PolyhedronRemembersItsOutput()
    {
      // The second command omits Output yet still adds curves. The 6 cube faces plus the 4
      // tetrahedron faces make 10 PolylineCurves and nothing else.
      var doc = Run("-Polyhedron Cube 0,0,0 Output=Curve 1 -Polyhedron Tetrahedron 0,0,0 1");

      Assert.Equal(10, doc.Objects.Count(o => o.Geometry is PolylineCurve));
      Assert.Equal(10, doc.Objects.Count);
    }

    [Fact]
    public void PolyhedronScriptedWithAnUnknownNameAddsNothing()
    {
      var doc = Run("-Polyhedron Nonesuch");

      Assert.Contains("Nonesuch not found", Text);
      Assert.Empty(doc.Objects);
    }

    /// <summary>
    /// Every script asks for radius 3 about the origin, given either as a number or as a point 3
    /// away. A vertexCount of 0 skips the count check. The data expects 12 icosphere vertices, 42
    /// after one subdivision, and Count vertices for the Fibonacci and diffuse spheres.
    /// </summary>
    [Theory]
    [InlineData("Dome 0,0,0 Shape=Icosahedron Frequency=2 Portion=1 3", "Dome", 0)]
    [InlineData("MeshIcoSphere Subdivisions=1 0,0,0 3", null, 42)]
    [InlineData("MeshIcoSphere Subdivisions=0 0,0,0 0,3,0", null, 12)]
    [InlineData("MeshQuadSphere 0,0,0 Subdivisions=2 3", null, 0)]
    [InlineData("MeshTriangleSphere MaxEdgeLength=0.5 0,0,0 3", null, 0)]
    [InlineData("MeshFibonacciSphere Count=30 0,0,0 Offset=0.5 3", null, 30)]
    [InlineData("MeshFibonacciSphere Count=20 0,0,0 3,0,0", null, 20)]
    [InlineData("MeshDiffuseSphere Count=12 0,0,0 Jiggle=0.01 3", null, 12)]
    [InlineData("PolarZonohedron 0,0,0 Frequency=6 Pitch=40 3", "PolarZonohedron", 0)]
    [InlineData("RhombicSpirallohedron 0,0,0 Count=5 Width=3 3", "RhombicSpirallohedron", 0)]
    [InlineData("Waterman 0,0,0 Root=4 Colorize=No 3", "Waterman", 0)]
    public void MeshCommandsAddOneSizedMesh(string script, string? name, int vertexCount)
    {
      var doc = Run(script);

      var obj = Assert.Single(doc.Objects);
      var mesh = Assert.IsType<Mesh>(obj.Geometry);
      // Sphere commands leave the object name null, while the other rows expect the name given in
      // the data.
      Assert.Equal(name, obj.Attributes.Name);
      var center = mesh.GetBoundingBox(true).Center;
      Assert.Equal(0, center.DistanceTo(Point3d.Origin), 6);
      Assert.Equal(3, Radius(mesh, center), 6);
      if (vertexCount > 0)
        Assert.Equal(vertexCount, mesh.Vertices.Count);
    }

    [Fact]
    public void ZomeScriptedAddsADomeOfTheHeightGiven()
    {
      // The base is 1,1,0 and the second point is 3,4,5. The dome must span Z 0 to 5, so its
      // height follows that point's rise of 5 rather than its distance √38 ≈ 6.16.
      var doc = Run("-Zome 1,1,0 3,4,5 Rings=6 Radio=1 Enter");

      var mesh = Assert.IsType<Mesh>(Assert.Single(doc.Objects).Geometry);
      var box = mesh.GetBoundingBox(true);
      Assert.Equal(0, box.Min.Z, 6);
      Assert.Equal(5, box.Max.Z, 6);
      // Escape cancels before anything is added. Pressing Enter after only the base point, then
      // RestoreDefaults, still yields a dome 5 high.
      Assert.Empty(Run("-Zome 0,0,0 5 Escape").Objects);
      box = Run("-Zome 0,0,0 Enter RestoreDefaults Enter").Objects.Single().Geometry.GetBoundingBox(true);
      Assert.Equal(5, box.Max.Z, 6);
    }

    [Fact]
    public void QuickHullWrapsObjectsAddedBefore()
    {
      // A cube mesh at the origin and an octahedron mesh at 4,0,0 are added, then QuickHull wraps
      // all objects as a third mesh.
      var doc = Run("-Polyhedron Cube 0,0,0 Output=Mesh Colorize=No 1 -Polyhedron Octahedron 4,0,0 Output=Mesh Colorize=No 1 QuickHull All");

      Assert.Equal(3, doc.Objects.Count);
      var hull = Assert.IsType<Mesh>(doc.Objects.Last().Geometry);
      Assert.True(hull.IsClosed);
      var box = hull.GetBoundingBox(true);
      // The hull's x extent must run from the cube's low side to the octahedron's high tip, so
      // both inputs were wrapped.
      Assert.Equal(doc.Objects.First().Geometry.GetBoundingBox(true).Min.X, box.Min.X, 6);
      Assert.Equal(doc.Objects.ElementAt(1).Geometry.GetBoundingBox(true).Max.X, box.Max.X, 6);
    }

    /// <summary>
    /// The first row asks for one ring of 4 copies at polar angle 90, and the second for 12 copies
    /// spread evenly. In both, every copy's centre must lie 10 from 0,0,10.
    /// </summary>
    [Theory]
    [InlineData("Mode=Lattice RadiusCount=1 AzimuthCount=4 PolarFrom=90 PolarTo=90 PolarCount=1", 4)]
    [InlineData("Mode=Even Radius=10 PolarFrom=0 PolarTo=180 Count=12 Distribution=Diffuse Spin=Tangent", 12)]
    public void ArraySphericalCopiesObjectsAddedBefore(string options, int copies)
    {
      var doc = Run($"-Polyhedron Cube 0,0,0 Output=Mesh Colorize=No 1 ArraySpherical All 0,0,0 0,0,10 {options} Enter");

      Assert.Contains($"{copies} objects added to the document.", Text);
      // The original cube stays, so the document holds copies + 1 objects.
      Assert.Equal(copies + 1, doc.Objects.Count);
      Assert.All(doc.Objects.Skip(1), o => Assert.Equal(10, o.Geometry.GetBoundingBox(true).Center.DistanceTo(new Point3d(0, 0, 10)), 6));
    }

    [Fact]
    public void TestCommandsPrintAndExportTheCatalogue()
    {
      // The view model's unfiltered collection gives the catalogue size that both test commands
      // must report.
      var count = new PolyhedronViewModel().Collection.Count;
      Run("TestPrintPolyhedra");
      Assert.Contains("Cube, Platonic Solids\n", Text);
      // Each solid prints one "name, category" line, so counting lines that contain ", " counts
      // the catalogue.
      Assert.Equal(count, Text.Split('\n').Count(l => l.Contains(", ")));

      var folder = Directory.CreateTempSubdirectory().FullName;
      Run($"-TestExportPolyhedra \"{folder}\"");
      Assert.Contains($"Total polyhedra = {count}, files created = {count}, files not created = 0", Text);
      Assert.True(File.Exists(Path.Combine(folder, "Cube.3dm")));
      Directory.Delete(folder, true);
      // The folder was just deleted, so a subfolder of it cannot exist and export must report Path
      // not found.
      Run("-TestExportPolyhedra " + Path.Combine(folder, "missing"));
      Assert.Contains("Path not found.", Text);

      var doc = Run("TestPolyhedron");
      Assert.Contains("Class: AugmentedDodecahedron", Text);
      Assert.NotEmpty(doc.Objects);
    }

    /// <summary>
    /// Without the leading dash these commands open dialogs. Each must fail with a " failed: "
    /// message, while the Polyhedron command after it still adds its one cube and RunScript as a
    /// whole returns false.
    /// </summary>
    [Theory]
    [InlineData("Conway")]
    [InlineData("Polyhedron")]
    [InlineData("Zome 0,0,0 5")]
    [InlineData("TestExportPolyhedra")]
    public void DialogCommandsAreReportedAndTheScriptGoesOn(string script)
    {
      var doc = Run(script + " -Polyhedron Cube 0,0,0 Output=Mesh Colorize=No 1", false);

      Assert.Contains(" failed: ", Text);
      Assert.Single(doc.Objects);
    }

    [Fact]
    public void EndpointsAnswerByTheirRoute()
    {
      // A plane at 1,0,0 with world axes moves the solid's centre there, and scale 2 is checked
      // against twice the unit radius.
      var plane = new Plane(new Point3d(1, 0, 0), Vector3d.XAxis, Vector3d.YAxis);

      var meshes = (Mesh[])HostUtils.InvokeComputeEndpoint(Route + "CreatePolyhedronMesh", "Cube", plane, 2.0);
      Assert.True(Assert.Single(meshes).IsClosed);
      Assert.Equal(2 * UnitRadius("Cube"), Radius(meshes[0], plane.Origin), 6);
      var curves = (PolylineCurve[])HostUtils.InvokeComputeEndpoint(Route + "CreatePolyhedronCurves", "Cube", plane, 2.0);
      Assert.Equal(6, curves.Length);
      // An unknown name and a scale of 0 both return null instead of geometry.
      Assert.Null(HostUtils.InvokeComputeEndpoint(Route + "CreatePolyhedronMesh", "Nonesuch", plane, 2.0));
      Assert.Null(HostUtils.InvokeComputeEndpoint(Route + "CreatePolyhedronCurves", "Cube", plane, 0.0));

      var corners = new List<Point3d>();
      for (int i = 0; i < 8; i++)
        corners.Add(new Point3d(i & 1, (i >> 1) & 1, (i >> 2) & 1));
      // The centre point lies inside the unit cube, so the hull must keep only the 8 corners.
      corners.Add(new Point3d(0.5, 0.5, 0.5));
      var hull = (Mesh)HostUtils.InvokeComputeEndpoint(Route + "CreateQuickHullMesh", corners);
      Assert.True(hull.IsClosed);
      Assert.Equal(8, hull.Vertices.Count);
      var outlines = (PolylineCurve[])HostUtils.InvokeComputeEndpoint(Route + "CreateQuickHullCurves", corners);
      Assert.Equal(6, outlines.Length);
    }

    [Fact]
    public void PolyhedronViewModelFiltersSortsAndSelects()
    {
      var model = new PolyhedronViewModel();
      var all = model.Collection.Count;

      // SelectedCategory holds an index into Categories, which must equal each listed item's
      // Category; the Platonic category holds five solids.
      model.SelectedCategory = model.Categories.IndexOf("Platonic Solids");
      Assert.Equal(5, model.Collection.Count);
      Assert.All(model.Collection, i => Assert.Equal(model.SelectedCategory, i.Category));
      model.SelectedCategory = 0;
      // Filtering ignores case: DODECA must match only names containing dodeca and must shrink the
      // list.
      model.FilterText = "DODECA";
      Assert.NotEmpty(model.Collection);
      Assert.All(model.Collection, i => Assert.Contains("dodeca", i.Name.ToLowerInvariant()));
      Assert.True(model.Collection.Count < all);
      model.FilterText = "";

      model.SetSortMethod(PolyhedronViewModel.SortMethod.VertexCount);
      var counts = model.Collection.Select(i => i.VertexCount).ToList();
      Assert.Equal(counts.OrderBy(c => c), counts);
      // Choosing the same sort method a second time turns ascending order into descending order.
      model.SetSortMethod(PolyhedronViewModel.SortMethod.VertexCount);
      counts = model.Collection.Select(i => i.VertexCount).ToList();
      Assert.Equal(counts.OrderByDescending(c => c), counts);

      // Lookup ignores case, returns the row in the current order and also sets SelectedRow.
      var row = model.SetSelectedRowByName("cube");
      Assert.Equal("Cube", model.Collection.ElementAt(row).Name);
      Assert.Equal(row, model.SelectedRow);
    }

    [Fact]
    public void ConwayViewModelEditsTheOperators()
    {
      var model = new ConwayViewModel("Platonic Solids", "Cube", "");
      Assert.Equal("Vertices: 8    Edges: 12    Faces: 6", model.Statistics);

      // The dual operator d swaps the cube's vertex and face counts to 6 and 8, while edges stay
      // at 12.
      model.AddOperator('d');
      Assert.Equal("Vertices: 6    Edges: 12    Faces: 8", model.Statistics);
      model.AddOperator('a');
      Assert.Equal("da", model.OperatorString);
      Assert.Equal(new[] { 'd', 'a' }, model.Operators.Select(o => o.Symbol));
      // Moving the operator at index 1 up swaps it with index 0, and the selection follows it to
      // 0.
      model.MoveOperatorUp(1);
      Assert.Equal("ad", model.OperatorString);
      Assert.Equal(0, model.SelectedOperator);
      model.ReverseOperators();
      Assert.Equal("da", model.OperatorString);
      // MoveOperator returns the operator's new index, here 0.
      Assert.Equal(0, model.MoveOperator(1, 0));
      Assert.Equal("ad", model.OperatorString);
      model.RemoveOperator(0);
      Assert.Equal("d", model.OperatorString);
      model.ClearOperators();
      Assert.Empty(model.Operators);
    }

    [Fact]
    public void ConwayViewModelSetsParametersAndReportsBadExpressions()
    {
      var model = new ConwayViewModel("Platonic Solids", "Cube", "h");
      var previews = 0;
      model.PreviewChanged += _ => previews++;
      // Parameters are looked up by operator position, and operator h must expose at least two of
      // them.
      Assert.True(model.ParametersFor(0).Length >= 2);

      // Setting parameter 1 of operator 0 leaves parameter 0 at its default, recomputes the
      // statistics and raises PreviewChanged exactly once.
      model.SetParameter(0, 1, 0.025);
      Assert.Equal(0.025, model.ParameterValue(0, 1), 9);
      Assert.Equal(model.ParametersFor(0)[0].Default, model.ParameterValue(0, 0), 9);
      Assert.StartsWith("Vertices: ", model.Statistics);
      Assert.Equal(1, previews);

      // An unparsable operator string replaces the counts with other text, keeps the last Result
      // and raises no preview.
      model.OperatorString = "d(";
      Assert.DoesNotContain("Vertices: ", model.Statistics);
      Assert.NotNull(model.Result);
      Assert.Equal(1, previews);
    }

    [Fact]
    public void ZomeViewModelClampsAndKeepsSettings()
    {
      // Out-of-range settings are clamped: Count 100 to 25, AngleDegrees 5 to 15, CutProportion 2
      // to 1.0 and KiteRatio 0.5 to 0.8. Height 500 is likewise held to 100.
      var model = new ZomeViewModel(new ZomeViewModelSettings { Count = 100, AngleDegrees = 5, CutProportion = 2, KiteRatio = 0.5 });
      Assert.Equal((25, 15.0, 1.0, 0.8), (model.Count, model.AngleDegrees, model.CutProportion, model.KiteRatio));
      model.Height = 500;
      Assert.Equal(100, model.Height);

      model.SetDefaults();
      // After SetDefaults, the settings read back must equal the default settings.
      Assert.Equal(ZomeViewModelSettings.Default(), model.GetSettings());
      model.SetToDiamond();
      Assert.Equal(1.0, model.KiteRatio);

      // The first snap lands on 0.5252. Snapping again must move to a different value that is
      // still within 0.1 to 1.0.
      model.SnapToNearest();
      Assert.Equal(0.5252, model.CutProportion);
      Assert.NotNull(model.CreateZome());
      model.SnapToNearest();
      Assert.InRange(model.CutProportion, 0.1, 1.0);
      Assert.NotEqual(0.5252, model.CutProportion);
    }
  }
}
