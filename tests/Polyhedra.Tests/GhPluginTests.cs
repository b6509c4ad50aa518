/*
 * Checks the Grasshopper components by building each one fresh in Solve<T> with new T() and
 * solving it once with named inputs, so no state carries between cases. SolvedMesh<T> expects no
 * runtime messages and a single Mesh output. Error<T> expects exactly one message at error level
 * and every output empty, then returns the message text for exact comparison. Placement is checked
 * against Placed, whose origin (1,2,3) and world-X normal make a wrong transform show in every
 * coordinate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GhPolyhedra;
using GhPolyhedra.Components;
using Grasshopper.Kernel;
using PolyhedraCommon.Geometry;
using Rhino.Geometry;
using Xunit;

namespace Polyhedra.Tests
{
  /// <summary>
  /// The Grasshopper components as the stand-in host solves them: inputs set, one solve, outputs and messages read.
  /// </summary>
  public class GhPluginTests
  {
    /// <summary>
    /// Allowed distance between expected and actual points, and the slack on the edge-length limit.
    /// </summary>
    private const double Tolerance = 1e-4;

    // A plane away from the world origin whose normal is the world X axis, so placement shows in every coordinate.
    private static readonly Plane Placed = new Plane(new Point3d(1, 2, 3), Vector3d.YAxis, Vector3d.ZAxis);

    /// <summary>
    /// Leaves the message check to the caller, so the same helper serves both passing and failing
    /// runs.
    /// </summary>
    private static T Solve<T>(params (string, object)[] inputs) where T : GH_Component, new()
    {
      var component = new T();
      component.Solve(inputs);
      return component;
    }

    private static Mesh SolvedMesh<T>(params (string, object)[] inputs) where T : GH_Component, new()
    {
      var component = Solve<T>(inputs);
      Assert.Empty(component.RuntimeMessages);
      // There must be exactly one item, and it must be a Mesh.
      return Assert.IsType<Mesh>(Assert.Single(component.Output("Mesh").Data));
    }

    private static string Error<T>(params (string, object)[] inputs) where T : GH_Component, new()
    {
      var component = Solve<T>(inputs);
      // There must be exactly one message, it must be an error, and no output may keep any data.
      var message = Assert.Single(component.RuntimeMessages);
      Assert.Equal(GH_RuntimeMessageLevel.Error, message.Level);
      Assert.All(component.Outputs, output => Assert.Empty(output.Data));
      return message.Text;
    }

    /// <summary>
    /// The true argument asks for the accurate world-aligned box.
    /// </summary>
    private static BoundingBox Box(Mesh mesh) => mesh.GetBoundingBox(true);

    private static void AssertPoint(Point3d expected, Point3d actual)
    {
      Assert.True(expected.DistanceTo(actual) < Tolerance, $"expected {expected}, got {actual}");
    }

    private static void AssertOnSphere(Mesh mesh, Point3d center, double radius)
    {
      // Compares each vertex's distance to four decimal places.
      Assert.All(mesh.Vertices, v => Assert.Equal(radius, ((Point3d)v).DistanceTo(center), 4));
    }

    [Fact]
    public void Icons_LoadForTheAssemblyAndEveryComponent()
    {
      // Takes every exported type assignable to GH_Component, created through its parameterless
      // constructor, and adds the assembly icon.
      var icons = typeof(GhPolyhedraInfo).Assembly.GetExportedTypes()
        .Where(t => typeof(GH_Component).IsAssignableFrom(t))
        .Select(t => ((GH_Component)Activator.CreateInstance(t)).IconImage)
        .Append(new GhPolyhedraInfo().Icon)
        .ToList();
      // Sixteen icons means fifteen component icons plus the assembly icon.
      Assert.Equal(16, icons.Count);
      // Each image must be 24 × 24 pixels.
      Assert.All(icons, icon => Assert.Equal(new System.Drawing.Size(24, 24), icon.Size));
    }

    [Fact]
    public void Categories_ListsTheTableCategories()
    {
      var categories = Solve<PolyhedraCategoriesComponent>().Output("Categories").Data;
      Assert.Contains("Platonic Solids", categories);
      Assert.Contains("Johnson Solids", categories);
      // No category may be listed twice.
      Assert.Equal(categories.Count, categories.Distinct().Count());
    }

    [Fact]
    public void Names_ListsACategoryAndRejectsAnUnknownOne()
    {
      var names = Solve<PolyhedraNamesComponent>(("Category", "Platonic Solids")).Output("Names").Data;
      Assert.Equal(5, names.Count);
      // Compared ignoring case, so the check does not depend on how Cube is capitalised.
      Assert.Contains(names, name => string.Equals((string)name, "Cube", StringComparison.OrdinalIgnoreCase));

      // The error text is the category given, followed by " not found".
      Assert.Equal("Nowhere not found", Error<PolyhedraNamesComponent>(("Category", "Nowhere")));
      // With no Category input, the component stays silent and outputs an empty list.
      var empty = Solve<PolyhedraNamesComponent>();
      Assert.Empty(empty.RuntimeMessages);
      Assert.Empty(empty.Output("Names").Data);
    }

    [Fact]
    public void Polyhedron_PlacesAndScalesFacesAndRejectsBadInput()
    {
      // The unplaced cube is the size reference for the placed one.
      var unit = Solve<PolyhedronComponent>(("Name", "Cube"));
      var placed = Solve<PolyhedronComponent>(("N", "Cube"), ("Plane", Placed), ("Scale", 2.0));
      Assert.Empty(placed.RuntimeMessages);
      Assert.Equal(6, placed.Output("Curves").Data.Count);
      var faces = placed.Output("Meshes").Data.Cast<Mesh>().ToList();
      Assert.Equal(6, faces.Count);
      Assert.Equal(true, Assert.Single(placed.Output("Solid").Data));

      // The union of every face's box gives the box of the whole cube.
      var unitBox = unit.Output("Meshes").Data.Cast<Mesh>().Select(Box).Aggregate(BoundingBox.Union);
      var box = faces.Select(Box).Aggregate(BoundingBox.Union);
      // Placement must move the box centre onto (1,2,3).
      AssertPoint(Placed.Origin, box.Center);
      // Scale 2 must double the unit cube's box diagonal.
      Assert.Equal(2 * unitBox.Diagonal.Length, box.Diagonal.Length, 4);
      Assert.All(placed.Output("Curves").Data.Cast<PolylineCurve>(), curve => Assert.True(curve.IsClosed));

      Assert.Equal("Nothing not found", Error<PolyhedronComponent>(("Name", "Nothing")));
      // A negative Scale and the unset plane each fail with their own message.
      Assert.Equal("Scale must be bigger than zero", Error<PolyhedronComponent>(("Name", "Cube"), ("Scale", -1.0)));
      Assert.Equal("Plane is invalid", Error<PolyhedronComponent>(("Name", "Cube"), ("Plane", Plane.Unset)));
    }

    [Fact]
    public void QuickHull_HullsPointsAndFailsOnFlatOnes()
    {
      var corners = new List<Point3d>();
      // Bits 0, 1 and 2 of i give x, y and z, so i = 5 (binary 101) yields (1,0,1) and each of the
      // eight cube corners appears once.
      for (int i = 0; i < 8; i++)
        corners.Add(new Point3d(i & 1, (i >> 1) & 1, (i >> 2) & 1));
      // The cube centre, which lies inside the hull.
      corners.Add(new Point3d(0.5, 0.5, 0.5));
      var hull = Solve<QuickHullComponent>(("Points", corners.ToArray()));
      Assert.Empty(hull.RuntimeMessages);
      var mesh = Assert.IsType<Mesh>(Assert.Single(hull.Output("Mesh").Data));
      Assert.True(mesh.IsClosed);
      // The interior centre must not become a hull vertex.
      Assert.DoesNotContain(mesh.Vertices, v => ((Point3d)v).DistanceTo(corners[8]) < Tolerance);
      AssertPoint(new Point3d(1, 1, 1), Box(mesh).Max);
      var curves = hull.Output("Curves").Data.Cast<PolylineCurve>().ToList();
      // The range allows each square side to come out as one curve or as two triangles.
      Assert.InRange(curves.Count, 6, 12);
      Assert.All(curves, curve => Assert.True(curve.IsClosed));

      var flat = new[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(0, 1, 0), new Point3d(1, 1, 0) };
      // Four coplanar points span no volume, so the hull fails.
      Assert.Equal("Error calculating convex hull", Error<QuickHullComponent>(("Points", flat)));
      // Two points give no runtime message at all; only the message list is checked here.
      Assert.Empty(Solve<QuickHullComponent>(("Points", flat.Take(2).ToArray())).RuntimeMessages);
    }

    [Fact]
    public void IcoSphere_SubdividesOntoThePlacedSphereAndLimitsDensity()
    {
      // Density 1 splits each of the 20 triangles into four, giving 80 faces and 12 + 30 = 42
      // vertices.
      var mesh = SolvedMesh<MeshIcoSphereComponent>(("Plane", Placed), ("Scale", 2.0), ("Density", 1));
      Assert.Equal(42, mesh.Vertices.Count);
      Assert.Equal(80, mesh.Faces.Count);
      Assert.True(mesh.IsClosed);
      AssertOnSphere(mesh, Placed.Origin, 2.0);

      // Default density gives the plain icosahedron's 12 vertices.
      Assert.Equal(12, SolvedMesh<MeshIcoSphereComponent>().Vertices.Count);
      Assert.Equal("Density must be bigger than zero", Error<MeshIcoSphereComponent>(("Density", -1)));
      // The limit's value is part of the expected text, and one above the limit must fail.
      Assert.Equal($"Density must be less than than {MeshIcoSphere.MaximumSubdivisions}",
        Error<MeshIcoSphereComponent>(("Density", MeshIcoSphere.MaximumSubdivisions + 1)));
    }

    [Fact]
    public void QuadSphere_SubdividesQuadsOntoThePlacedSphere()
    {
      var mesh = SolvedMesh<MeshQuadSphereComponent>(("Plane", Placed), ("Scale", 3.0), ("Density", 2));
      // Two density steps split each of the six cube faces into 4 × 4 quads, giving 96 in all.
      Assert.Equal(6 * 16, mesh.Faces.Count);
      Assert.All(Enumerable.Range(0, mesh.Faces.Count), i => Assert.True(mesh.Faces[i].IsQuad));
      Assert.True(mesh.IsClosed);
      AssertOnSphere(mesh, Placed.Origin, 3.0);

      Assert.Equal("Scale must be bigger than zero", Error<MeshQuadSphereComponent>(("Scale", -1.0)));
      Assert.Equal($"Density must be less than than {MeshQuadSphere.MaximumSubdivisions}",
        Error<MeshQuadSphereComponent>(("Density", MeshQuadSphere.MaximumSubdivisions + 1)));
    }

    [Fact]
    public void TriangleSphere_KeepsEdgesShortOnTheRadius()
    {
      var mesh = SolvedMesh<MeshTriangleSphereComponent>(("Plane", Placed), ("R", 2.0), ("MaxEdgeLength", 0.5));
      Assert.True(mesh.IsClosed);
      AssertOnSphere(mesh, Placed.Origin, 2.0);
      // Every face must be a triangle whose three sides each stay within 0.5 + Tolerance.
      for (int i = 0; i < mesh.Faces.Count; i++)
      {
        var face = mesh.Faces[i];
        Assert.True(face.IsTriangle);
        var corners = new[] { face.A, face.B, face.C }.Select(v => (Point3d)mesh.Vertices[v]).ToArray();
        // (j + 1) % 3 wraps index 2 back to 0, so the third side is checked too.
        for (int j = 0; j < 3; j++)
          Assert.True(corners[j].DistanceTo(corners[(j + 1) % 3]) <= 0.5 + Tolerance);
      }

      Assert.Equal("MaxEdgeLength must be bigger than zero", Error<MeshTriangleSphereComponent>(("MaxEdgeLength", 0.0)));
      // A negative Radius gets its own message.
      Assert.Equal("Radius must be bigger than zero", Error<MeshTriangleSphereComponent>(("Radius", -2.0)));
    }

    [Fact]
    public void FibonacciSphere_HullsCountPointsOnTheSphere()
    {
      var mesh = SolvedMesh<MeshFibonacciSphereComponent>(("Plane", Placed), ("Scale", 2.0), ("Count", 20));
      Assert.Equal(20, mesh.Vertices.Count);
      // A closed triangulation on n points has 2n − 4 faces by Euler's formula, which is 36 for 20
      // points.
      Assert.Equal(2 * 20 - 4, mesh.Faces.Count);
      Assert.True(mesh.IsClosed);
      AssertOnSphere(mesh, Placed.Origin, 2.0);
      // An Offset of 0.5 must keep the point count at 20.
      Assert.Equal(20, SolvedMesh<MeshFibonacciSphereComponent>(("Count", 20), ("Offset", 0.5)).Vertices.Count);

      Assert.Equal("Count must be at least four", Error<MeshFibonacciSphereComponent>(("Count", 3)));
    }

    [Fact]
    public void DiffuseSphere_RelaxesCountPointsOnTheSphere()
    {
      var mesh = SolvedMesh<MeshDiffuseSphereComponent>(("Plane", Placed), ("Scale", 2.0), ("Count", 12));
      Assert.Equal(12, mesh.Vertices.Count);
      Assert.True(mesh.IsClosed);
      AssertOnSphere(mesh, Placed.Origin, 2.0);

      // Zero Jiggle and a Count of two each fail on their own.
      Assert.Equal("Jiggle must be bigger than zero", Error<MeshDiffuseSphereComponent>(("Jiggle", 0.0)));
      Assert.Equal("Count must be at least four", Error<MeshDiffuseSphereComponent>(("Count", 2)));
    }

    [Fact]
    public void GeodesicDome_CutsTheSphereAtThePortion()
    {
      // Frequency 1 with the full Portion of 1 gives the icosahedron: 12 vertices and 20 faces.
      var sphere = SolvedMesh<GeodesicDomeComponent>(("Plane", Placed), ("Scale", 2.0), ("Frequency", 1), ("Portion", 1.0));
      Assert.Equal(12, sphere.Vertices.Count);
      Assert.Equal(20, sphere.Faces.Count);
      Assert.True(sphere.IsClosed);
      AssertOnSphere(sphere, Placed.Origin, 2.0);

      // With no Scale given the radius is 1, so the open dome spans X from 1 to 2.
      var dome = SolvedMesh<GeodesicDomeComponent>(("Plane", Placed), ("Frequency", 4));
      Assert.False(dome.IsClosed);
      // The plane's normal is world X: a hemisphere keeps the side of it the normal points to.
      Assert.Equal(Placed.Origin.X, Box(dome).Min.X, 4);
      Assert.Equal(Placed.Origin.X + 1, Box(dome).Max.X, 4);

      Assert.Equal("Shape must be from 0 to 5", Error<GeodesicDomeComponent>(("Shape", 6)));
      Assert.Equal("Portion must be greater than zero and not greater than one", Error<GeodesicDomeComponent>(("Portion", 1.5)));
      // Frequency 0 is below the range, and the top of that range, GeodesicDome.MaximumFrequency,
      // appears in the text.
      Assert.Equal($"Frequency must be from 1 to {GeodesicDome.MaximumFrequency}", Error<GeodesicDomeComponent>(("Frequency", 0)));
    }

    [Fact]
    public void ZonohedronDome_StandsOnThePlaneAtItsHeight()
    {
      var zome = SolvedMesh<ZonohedronDomeComponent>(("Plane", Placed), ("Height", 5.0), ("Rings", 6));
      var box = Box(zome);
      // Height runs along the plane normal, world X, so the zome starts at X = 1, is 5 deep in X
      // and is centred on Y = 2 and Z = 3.
      Assert.Equal(Placed.Origin.X, box.Min.X, 4);
      Assert.Equal(5.0, box.Diagonal.X, 4);
      Assert.Equal(Placed.Origin.Y, box.Center.Y, 4);
      Assert.Equal(Placed.Origin.Z, box.Center.Z, 4);

      Assert.Equal("Height must be bigger than zero", Error<ZonohedronDomeComponent>(("Height", 0.0)));
      // Zero rings is reported as a calculation failure, not as a range message.
      Assert.Equal("Error calculating zome", Error<ZonohedronDomeComponent>(("Rings", 0)));
    }

    [Fact]
    public void Waterman_GivesAClosedHullWithACurvePerFace()
    {
      // The unplaced Root 2 hull is the size reference.
      var unit = Solve<WatermanComponent>(("Root", 2));
      var placed = Solve<WatermanComponent>(("Plane", Placed), ("Scale", 2.0), ("Root", 2));
      Assert.Empty(placed.RuntimeMessages);
      var mesh = Assert.IsType<Mesh>(Assert.Single(placed.Output("Mesh").Data));
      Assert.True(mesh.IsClosed);
      Assert.NotEmpty(placed.Output("Curves").Data);
      // One curve for each ngon or lone face, counted the way GetNgonAndFacesCount counts them.
      Assert.Equal(mesh.GetNgonAndFacesCount(), placed.Output("Curves").Data.Count);
      var unitBox = Box((Mesh)unit.Output("Mesh").Data[0]);
      AssertPoint(Placed.Origin, Box(mesh).Center);
      // Scale 2 must double the diagonal.
      Assert.Equal(2 * unitBox.Diagonal.Length, Box(mesh).Diagonal.Length, 4);

      // Origin 7 and Root 0 fall outside their ranges and fail.
      Assert.Equal("Origin must be from 0 to 6", Error<WatermanComponent>(("Origin", 7)));
      Assert.Equal("Root must be greater than or equal to one", Error<WatermanComponent>(("Root", 0)));
    }

    [Fact]
    public void RhombicSpirallohedron_GivesRhombiAroundThePlane()
    {
      // The same Arms and Width on world XY serve as the reference for face count and size.
      var unit = SolvedMesh<RhombicSpirallohedronComponent>(("Arms", 4), ("Width", 2));
      var mesh = SolvedMesh<RhombicSpirallohedronComponent>(("Plane", Placed), ("Scale", 2.0), ("Arms", 4), ("Width", 2));
      Assert.True(mesh.Faces.Count > 0);
      Assert.Equal(unit.Faces.Count, mesh.Faces.Count);
      // Scale 2 must double the diagonal.
      Assert.Equal(2 * Box(unit).Diagonal.Length, Box(mesh).Diagonal.Length, 4);
      // The plane maps world Z onto its normal, world X, so the unit box's Z extent reappears
      // doubled along X.
      Assert.Equal(2 * Box(unit).Diagonal.Z, Box(mesh).Diagonal.X, 4);

      Assert.Equal("Arms must be at least two", Error<RhombicSpirallohedronComponent>(("Arms", 1)));
      Assert.Equal("Width must be at least one", Error<RhombicSpirallohedronComponent>(("Width", 0)));
    }

    [Fact]
    public void PolarZonohedron_HasFrequencySquaredRhombiAboutThePlaneOrigin()
    {
      var zonohedron = Solve<PolarZonohedronComponent>(("Plane", Placed), ("Frequency", 6));
      Assert.Empty(zonohedron.RuntimeMessages);
      // Frequency 6 gives 6 × 5 = 30 face outlines.
      Assert.Equal(6 * 5, zonohedron.Output("Curves").Data.Count);
      var mesh = Assert.IsType<Mesh>(Assert.Single(zonohedron.Output("Mesh").Data));
      Assert.True(mesh.IsClosed);
      // The box centre must land on the plane origin (1,2,3).
      AssertPoint(Placed.Origin, Box(mesh).Center);

      // A Pitch of exactly π/2 fails, and the expected text includes that value.
      Assert.Equal($"Pitch must be less than than {Math.PI / 2.0}", Error<PolarZonohedronComponent>(("Pitch", Math.PI / 2.0)));
      Assert.Equal("Frequency must be bigger than three", Error<PolarZonohedronComponent>(("Frequency", 2)));
    }

    [Fact]
    public void Conway_AppliesOperatorsAndRejectsBadSeeds()
    {
      // Seed C with the dual operator d, moved to Placed and scaled by 2.
      var octahedron = Solve<ConwayComponent>(("Seed", "C"), ("Operators", "d"), ("Plane", Placed), ("SC", 2.0));
      Assert.Empty(octahedron.RuntimeMessages);
      // Eight face curves and six vertices: an octahedron.
      Assert.Equal(8, octahedron.Output("Curves").Data.Count);
      var mesh = Assert.IsType<Mesh>(Assert.Single(octahedron.Output("Mesh").Data));
      Assert.Equal(6, mesh.Vertices.Count);
      Assert.True(mesh.IsClosed);
      AssertPoint(Placed.Origin, Box(mesh).Center);

      // With the default seed, the t operator yields 14 face curves and 24 vertices.
      var truncated = Solve<ConwayComponent>(("Operators", "t"));
      Assert.Equal(14, truncated.Output("Curves").Data.Count);
      Assert.Equal(24, ((Mesh)truncated.Output("Mesh").Data[0]).Vertices.Count);

      // A mesh seed overrides the name; an open one is refused with the hint to join faces.
      var open = new Mesh();
      open.Vertices.Add(0, 0, 0);
      open.Vertices.Add(1, 0, 0);
      open.Vertices.Add(1, 1, 0);
      open.Vertices.Add(0, 1, 0);
      open.Faces.AddFace(0, 1, 2, 3);
      // The expected text starts with a space, so it follows an earlier sentence in the message.
      Assert.EndsWith(" If these are separate faces, join them into a single mesh first.", Error<ConwayComponent>(("Mesh", open)));
      // Seed T is named but the octahedron mesh is given, and the six vertices show that the mesh
      // was used.
      Assert.Equal(6, ((Mesh)Solve<ConwayComponent>(("Seed", "T"), ("Mesh", octahedron.Output("Mesh").Data[0])).Output("Mesh").Data[0]).Vertices.Count);

      // The unsupported letter is quoted in the message.
      Assert.Equal("'x' is not a supported Conway operator", Error<ConwayComponent>(("Operators", "x")));
      Assert.Equal("Scale must be bigger than zero", Error<ConwayComponent>(("Scale", 0.0)));
      // For an unknown seed, any non-empty error text passes.
      Assert.NotEmpty(Error<ConwayComponent>(("Seed", "Nothing")));
    }
  }
}
