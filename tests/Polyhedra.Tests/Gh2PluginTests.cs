/*
 * Drives each Grasshopper 2 component through its Solve method with named inputs, then checks its
 * outputs and errors. The Solve helper asserts that a run left no errors, so
 * ComponentsReportBadInput and ConwayRejectsAnOpenSeedMesh call component.Solve directly to read
 * the error they expect. Placed solves one component twice, first on world XY and then on s_plane
 * with an optional Scale, and checks that the second result is the first mapped point by point.
 * The tests that use it therefore cover placement as well as shape. Several tests reuse one
 * component instance across solves and read each solve's outputs before starting the next.
 */
using System;
using System.Linq;
using Gh2Polyhedra;
using Gh2Polyhedra.Components;
using Grasshopper2.Components;
using Grasshopper2.UI.Icon.Vector;
using PolyhedraCommon.Geometry;
using Rhino.Geometry;
using Xunit;

namespace Polyhedra.Tests
{
  /// <summary>
  /// The Grasshopper 2 components as the stand-in host runs them: inputs given by name, one solve,
  /// outputs and errors read back.
  /// </summary>
  public class Gh2PluginTests
  {
    /// <summary>Origin (5,0,0), normal along world X, so a placement error moves every vertex.</summary>
    private static readonly Plane s_plane = new Plane(new Point3d(5, 0, 0), Vector3d.YAxis, Vector3d.ZAxis);

    /// <summary>
    /// Returns the same instance so a caller can read Outputs straight after, and a failed solve
    /// stops the test here instead of showing up later as missing outputs.
    /// </summary>
    private static Component Solve(Component component, params (string, object)[] data)
    {
      component.Solve(data);
      Assert.Empty(component.Errors);
      return component;
    }

    /// <summary>
    /// Fails unless the output holds exactly one value and that value is a T, then returns it.
    /// </summary>
    private static T Item<T>(Component component, int output) => Assert.IsType<T>(Assert.Single(component.Outputs[output].Values));

    /// <summary>
    /// Flattens the vertices of every mesh in the output, in output order and then vertex order, so
    /// several face meshes compare as one list.
    /// </summary>
    private static Point3d[] Vertices(Component component, int output) => component.Outputs[output].Values.Cast<Mesh>().SelectMany(m => m.Vertices.ToPoint3dArray()).ToArray();

    /// <summary>
    /// Solves on world XY, then on s_plane at the given scale (1: no Scale input given), checks the
    /// second result is the first mapped onto the plane and scaled about its origin, and returns the
    /// first mesh.
    /// </summary>
    private static Mesh Placed(Component component, int output, double scale, params (string, object)[] data)
    {
      // Only Plane and Scale differ in the second solve, so the same index must name the same
      // vertex in both lists.
      var world = Vertices(Solve(component, data), output);
      // Read before the second solve, so the mesh returned is the world-XY one.
      var mesh = (Mesh)component.Outputs[output].Values[0];
      var placed = data.Append(("Plane", s_plane));
      // A scale of 1 leaves Scale out, so the component's default scale is exercised too.
      if (scale != 1)
        placed = placed.Append(("Scale", scale));
      var onPlane = Vertices(Solve(component, placed.ToArray()), output);
      Assert.Equal(world.Length, onPlane.Length);
      for (int i = 0; i < world.Length; i++)
        Assert.True(s_plane.PointAt(world[i].X * scale, world[i].Y * scale, world[i].Z * scale).DistanceTo(onPlane[i]) < 1e-6);
      return mesh;
    }

    private static void AssertCounts(Mesh mesh, int vertices, int faces)
    {
      Assert.Equal(vertices, mesh.Vertices.Count);
      Assert.Equal(faces, mesh.Faces.Count);
      // Closed means no naked edges, so the counts describe a whole solid.
      Assert.True(mesh.IsClosed);
    }

    private static void AssertOnSphere(Mesh mesh, Point3d centre, double radius)
    {
      // Checks every vertex to six decimal places.
      Assert.All(mesh.Vertices.ToPoint3dArray(), v => Assert.Equal(radius, v.DistanceTo(centre), 6));
    }

    [Fact]
    public void PluginOffersFifteenComponentsThatSolveWithTheirDefaults()
    {
      // Creates one instance of every exported Component subclass through its parameterless
      // constructor.
      var components = typeof(Gh2PolyhedraPlugin).Assembly.GetExportedTypes()
        .Where(type => type.IsSubclassOf(typeof(Component)))
        .Select(type => (Component)Activator.CreateInstance(type))
        .ToArray();
      // Names are counted after Distinct, so fifteen means fifteen different names.
      Assert.Equal(15, components.Select(c => c.Nomen.Name).Distinct().Count());
      Assert.All(components, c => Assert.NotEmpty(Assert.IsType<VectorIcon>(c.Icon).Shapes));
      Assert.Equal(10, Assert.IsType<VectorIcon>(new Gh2PolyhedraPlugin().Icon).Shapes.Count);
      // Each component must solve with no inputs at all and report no error.
      foreach (var component in components)
        Solve(component);
    }

    [Fact]
    public void CategoriesListNamesThatMakeSolids()
    {
      var categories = Solve(new PolyhedraCategoriesComponent()).Outputs[0].Values.Cast<string>().ToArray();
      Assert.Contains("Platonic Solids", categories);
      var names = new PolyhedraNamesComponent();
      // One Names instance is reused for every category, and each solve must still give a
      // non-empty list.
      foreach (var category in categories)
        Assert.NotEmpty(Solve(names, ("Category", category)).Outputs[0].Values);
      var platonic = Solve(names, ("Category", "Platonic Solids")).Outputs[0].Values;
      Assert.Equal(5, platonic.Count);
      var polyhedron = new PolyhedronComponent();
      // Output 2 of the Polyhedron component is a single bool, and it must be true for all five
      // Platonic names.
      foreach (string name in platonic)
        Assert.True(Item<bool>(Solve(polyhedron, ("Name", name)), 2));
    }

    [Fact]
    public void QuickHullKeepsTheHullPointsOnly()
    {
      // The six unit points on the axes span an octahedron, and (0.1, 0.2, 0.3) lies inside it and
      // must be dropped.
      var points = new[] { new Point3d(1, 0, 0), new Point3d(-1, 0, 0), new Point3d(0, 1, 0), new Point3d(0, -1, 0), new Point3d(0, 0, 1), new Point3d(0, 0, -1), new Point3d(0.1, 0.2, 0.3) };
      var hull = Solve(new QuickHullComponent(), ("Points", points));
      AssertCounts(Item<Mesh>(hull, 1), 6, 8);
      Assert.Equal(8, hull.Outputs[0].Values.Count);
      // Each triangle has three edges between neighbouring axis points, each √2 long, so every
      // outline is 3√2 ≈ 4.243 long.
      Assert.All(hull.Outputs[0].Values.Cast<PolylineCurve>(), c => Assert.Equal(3 * Math.Sqrt(2), c.GetLength(), 6));
    }

    [Fact]
    public void TriSphereHasTheRadiusAndShortEdges()
    {
      // Placed with scale 1, so no Scale input is given and Radius 2 is the only size.
      var mesh = Placed(new MeshTriangleSphereComponent(), 0, 1, ("Radius", 2.0), ("MaxEdgeLength", 0.5));
      Assert.True(mesh.IsClosed);
      AssertOnSphere(mesh, Point3d.Origin, 2);
      var edges = mesh.TopologyEdges;
      // Each topology edge may exceed 0.5 by no more than 1e-9.
      Assert.All(Enumerable.Range(0, edges.Count), i => Assert.True(edges.EdgeLine(i).Length <= 0.5 + 1e-9));
    }

    [Fact]
    public void PolarZonohedronIsCentredOnItsPlane()
    {
      // On s_plane, height is measured along world X.
      var zonohedron = Solve(new PolarZonohedronComponent(), ("Plane", s_plane), ("Frequency", 8), ("Pitch", 0.5), ("Length", 2.0));
      // Frequency 8 gives 56 outlines, which is 8 × 7.
      Assert.Equal(56, zonohedron.Outputs[0].Values.Count);
      // Each outline is four edges of Length 2, so 8 long.
      Assert.All(zonohedron.Outputs[0].Values.Cast<PolylineCurve>(), c => Assert.Equal(8, c.GetLength(), 6));
      var mesh = Item<Mesh>(zonohedron, 1);
      Assert.True(mesh.IsClosed);
      var heights = mesh.Vertices.ToPoint3dArray().Select(s_plane.DistanceTo).ToArray();
      // Signed distances from s_plane reach ±8·sin(0.5) ≈ ±3.835, so the solid sits symmetrically
      // about the plane.
      Assert.Equal(-8 * Math.Sin(0.5), heights.Min(), 6);
      Assert.Equal(8 * Math.Sin(0.5), heights.Max(), 6);
    }

    [Fact]
    public void PolyhedronGivesOneCurveAndMeshPerFace()
    {
      var cube = new PolyhedronComponent();
      // Output 1 holds one mesh per face, and Placed flattens all six when comparing.
      Placed(cube, 1, 2, ("Name", "Cube"));
      Assert.Equal(6, cube.Outputs[0].Values.Count);
      Assert.Equal(6, cube.Outputs[1].Values.Count);
      Assert.True(Item<bool>(cube, 2));
    }

    [Fact]
    public void ZomeRisesToItsHeight()
    {
      // On world XY the zome runs from z = 0 up to the Height of 4.
      var mesh = Placed(new ZonohedronDomeComponent(), 0, 1, ("Height", 4.0));
      var z = mesh.Vertices.ToPoint3dArray().Select(v => v.Z).ToArray();
      Assert.Equal(0, z.Min(), 6);
      Assert.Equal(4, z.Max(), 6);
    }

    /// <summary>Unit spheres: quads and triangles split in four per density step, hulls of their points.</summary>
    [Theory]
    [InlineData(typeof(MeshQuadSphereComponent), "Density", 1, 26, 24)]
    [InlineData(typeof(MeshIcoSphereComponent), "Density", 1, 42, 80)]
    [InlineData(typeof(MeshFibonacciSphereComponent), "Count", 16, 16, 28)]
    [InlineData(typeof(GeodesicDomeComponent), "Portion", 1.0, 162, 320)]
    public void SpheresAreUnitSizedBeforePlacement(Type type, string input, object value, int vertices, int faces)
    {
      // Placed checks scale 2, but the returned mesh is the world-XY one, so the sphere check uses
      // radius 1. The counts fit Euler's formula: 26 − 48 + 24 = 2 for the quad sphere, and F = 2V
      // − 4 for the triangle hulls, so 16 points give 28 faces.
      var mesh = Placed((Component)Activator.CreateInstance(type), 0, 2, (input, value));
      AssertCounts(mesh, vertices, faces);
      AssertOnSphere(mesh, Point3d.Origin, 1);
    }

    [Fact]
    public void DomeKeepsThePortionAboveItsPlane()
    {
      var dome = Solve(new GeodesicDomeComponent(), ("Plane", s_plane), ("Scale", 2.0));
      var mesh = Item<Mesh>(dome, 0);
      // The default Portion leaves the dome open, yet every vertex still lies at radius 2 from
      // (5,0,0).
      Assert.False(mesh.IsClosed);
      AssertOnSphere(mesh, s_plane.Origin, 2);
      // Signed distance along the X normal may be negative by no more than 1e-9, so no vertex
      // falls below the plane.
      Assert.All(mesh.Vertices.ToPoint3dArray(), v => Assert.True(s_plane.DistanceTo(v) >= -1e-9));
    }

    [Fact]
    public void DiffuseSphereSpreadsItsPointsOnTheSphere()
    {
      var mesh = Item<Mesh>(Solve(new MeshDiffuseSphereComponent(), ("Plane", s_plane), ("Scale", 2.0), ("Count", 16)), 0);
      // Sixteen points give 2 × 16 − 4 = 28 triangles on the closed hull.
      AssertCounts(mesh, 16, 28);
      AssertOnSphere(mesh, s_plane.Origin, 2);
    }

    [Fact]
    public void SpirallohedronIsUnitSized()
    {
      var mesh = Placed(new RhombicSpirallohedronComponent(), 0, 2, ("Arms", 5), ("Width", 2));
      Assert.True(mesh.IsClosed);
      // The world-XY result is centred on the origin, with its farthest vertex at distance 1.
      Assert.True(mesh.GetBoundingBox(true).Center.DistanceTo(Point3d.Origin) < 1e-9);
      Assert.Equal(1, mesh.Vertices.ToPoint3dArray().Max(v => v.DistanceTo(Point3d.Origin)), 6);
    }

    [Fact]
    public void WatermanRootOneIsACuboctahedron()
    {
      var waterman = new WatermanComponent();
      // Output 1 is the mesh and output 0 holds one curve per face.
      var mesh = Placed(waterman, 1, 2, ("Root", 1));
      Assert.True(mesh.IsClosed);
      // Fourteen curves: the cuboctahedron's eight triangles and six squares.
      Assert.Equal(14, waterman.Outputs[0].Values.Count);
      // Points are counted after Distinct, so vertices repeated in the mesh count once.
      Assert.Equal(12, mesh.Vertices.ToPoint3dArray().Distinct().Count());
    }

    [Fact]
    public void ConwayDualOfTheCubeIsAnOctahedron()
    {
      var conway = new ConwayComponent();
      // The dual of the seed C must have 6 vertices and 8 faces.
      var mesh = Placed(conway, 1, 2, ("Seed", "C"), ("Operators", "d"));
      AssertCounts(mesh, 6, 8);
      Assert.Equal(8, conway.Outputs[0].Values.Count);
      // The default solve's mesh is fed back through the Mesh input, and its dual must give the
      // same 6 and 8.
      var seed = Item<Mesh>(Solve(conway), 1);
      AssertCounts(Item<Mesh>(Solve(conway, ("Mesh", seed), ("Operators", "d")), 1), 6, 8);
    }

    /// <summary>
    /// Each row is a component type, one input name, a bad value for it and the exact error title
    /// expected. A flat square of four points spans no volume, so the hull fails.
    /// </summary>
    public static TheoryData<Type, string, object, string> BadInputs => new TheoryData<Type, string, object, string>
    {
      { typeof(PolyhedraNamesComponent), "Category", "Nope", "Category not found" },
      { typeof(QuickHullComponent), "Points", new[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(0, 1, 0), new Point3d(1, 1, 0) }, "Error calculating convex hull" },
      { typeof(MeshTriangleSphereComponent), "MaxEdgeLength", 0.0, "MaxEdgeLength must be bigger than zero" },
      { typeof(MeshQuadSphereComponent), "Density", MeshQuadSphere.MaximumSubdivisions + 1, "Density is too large" },
      { typeof(MeshIcoSphereComponent), "Density", -1, "Density must be bigger than zero" },
      { typeof(PolarZonohedronComponent), "Pitch", Math.PI / 2, "Pitch is too large" },
      { typeof(PolyhedronComponent), "Name", "Nope", "Polyhedron not found" },
      { typeof(MeshFibonacciSphereComponent), "Count", 3, "Count must be at least four" },
      { typeof(ZonohedronDomeComponent), "Plane", Plane.Unset, "Plane is invalid" },
      { typeof(GeodesicDomeComponent), "Shape", 6, "Shape is out of range" },
      { typeof(MeshDiffuseSphereComponent), "Jiggle", 0.0, "Jiggle must be bigger than zero" },
      { typeof(RhombicSpirallohedronComponent), "Arms", 1, "Arms must be at least two" },
      { typeof(WatermanComponent), "Origin", 7, "Origin is out of range" },
      { typeof(ConwayComponent), "Operators", "kq", "Unsupported operator" },
    };

    [Theory]
    [MemberData(nameof(BadInputs))]
    public void ComponentsReportBadInput(Type type, string input, object value, string title)
    {
      // Calls component.Solve directly, because the Solve helper would fail on the very error
      // being tested.
      var component = (Component)Activator.CreateInstance(type);
      component.Solve((input, value));
      Assert.Equal(title, Assert.Single(component.Errors).Title);
      // A failed solve must leave every output empty, not partly filled.
      Assert.All(component.Outputs, output => Assert.Empty(output.Values));
    }

    [Fact]
    public void ConwayRejectsAnOpenSeedMesh()
    {
      // A single triangle has naked edges, so it is an open seed.
      var face = new Mesh();
      face.Vertices.Add(0, 0, 0);
      face.Vertices.Add(1, 0, 0);
      face.Vertices.Add(1, 1, 0);
      face.Faces.AddFace(0, 1, 2);
      var conway = new ConwayComponent();
      conway.Solve(("Mesh", face));
      var error = Assert.Single(conway.Errors);
      Assert.Equal("Invalid seed", error.Title);
      // Only the end of the message text is checked.
      Assert.EndsWith("join them into a single mesh first.", error.Text);
    }
  }
}
