/*
 * Checks the sphere, dome and zonohedron builders against closed-form counts and measurements:
 * vertex and face counts per subdivision level, distances from the centre, edge-length limits,
 * flat rhombi and kites, and hull containment for Waterman polyhedra. Small helpers read a Rhino
 * mesh's vertices and face corners and assert points on a sphere or a planar rhombus. Several
 * builders are expected to return null for input they cannot build, and those cases are tested
 * beside the good ones. Each test builds its own geometry; nothing is shared between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PolyhedraCommon.Geometry;
using Rhino.Geometry;
using Xunit;

namespace Polyhedra.Tests
{
  public class GeometryTests
  {
    /// <summary>
    /// Absolute slack for comparisons of lengths against a limit.
    /// </summary>
    private const double Tolerance = 1e-9;

    private static IEnumerable<Point3d> Vertices(Mesh mesh)
    {
      return Enumerable.Range(0, mesh.Vertices.Count).Select(mesh.Vertices.Point3dAt);
    }

    private static IEnumerable<Point3d[]> FaceCorners(Mesh mesh)
    {
      // Triangles give three corners and quads four, so callers wrap with the array's own length.
      return mesh.Faces.Select(f => (f.IsTriangle ? new[] { f.A, f.B, f.C } : new[] { f.A, f.B, f.C, f.D }).Select(mesh.Vertices.Point3dAt).ToArray());
    }

    private static void AssertOnSphere(IEnumerable<Point3d> points, Point3d center, double radius)
    {
      // Compared to six decimal places.
      Assert.All(points, p => Assert.Equal(radius, p.DistanceTo(center), 6));
    }

    /// <summary>
    /// Asserts a closed rhombus whose corners lie on one plane, and returns its side.
    /// </summary>
    private static double AssertPlanarRhombus(IList<Point3d> c)
    {
      Assert.Equal(4, c.Count);
      // Sides in order round the quad, the last closing from corner 3 back to corner 0.
      var sides = Enumerable.Range(0, 4).Select(i => c[i].DistanceTo(c[(i + 1) % 4])).ToArray();
      Assert.All(sides, s => Assert.Equal(sides[0], s, 6));
      var normal = Vector3d.CrossProduct(c[1] - c[0], c[3] - c[0]);
      normal.Unitize();
      // Four equal sides also fit a skew quadrilateral, so the fourth corner must lie on the plane
      // of the other three.
      Assert.Equal(0.0, (c[2] - c[0]) * normal, 6);
      return sides[0];
    }

    [Fact]
    public void SphereLevelsHaveTheirVertexCountsOnTheUnitSphere()
    {
      for (int i = 0; i <= MeshIcoSphere.MaximumSubdivisions; i++)
      {
        var ico = new MeshIcoSphere(i).ToMesh();
        // Each level splits every triangle into four, so faces are 20·4^i and, by Euler's formula
        // for triangle meshes, vertices 10·4^i+2: level 1 gives 80 faces and 42 vertices.
        Assert.Equal(10 * (1 << 2 * i) + 2, ico.Vertices.Count);
        Assert.Equal(20 << 2 * i, ico.Faces.Count);
        Assert.True(ico.IsClosed);
        AssertOnSphere(Vertices(ico), Point3d.Origin, 1.0);
      }
      for (int i = 0; i <= MeshQuadSphere.MaximumSubdivisions; i++)
      {
        var quad = MeshSphere.CreateQuadSphere(i);
        // For quads V = F+2, so level 1 has 24 quads and 26 vertices.
        Assert.Equal(6 * (1 << 2 * i) + 2, quad.Vertices.Count);
        Assert.Equal(6 << 2 * i, quad.Faces.QuadCount);
        Assert.True(quad.IsClosed);
        AssertOnSphere(Vertices(quad), Point3d.Origin, 1.0);
      }
      // A level above the maximum and a negative level both give null rather than a mesh.
      Assert.Null(MeshSphere.CreateIcoSphere(MeshIcoSphere.MaximumSubdivisions + 1));
      Assert.Null(MeshSphere.CreateQuadSphere(-1));
    }

    [Theory]
    [InlineData(1.0, 1.0)]
    [InlineData(1.0, 0.5)]
    [InlineData(4.0, 1.0)]
    public void TriangleSphereKeepsEveryEdgeWithinTheMaximum(double radius, double maxEdge)
    {
      // The centre is off the origin, so a builder that ignored it would fail the sphere check.
      var center = new Point3d(1, 2, 3);
      var mesh = MeshSphere.CreateTriangleSphere(center, radius, maxEdge);
      AssertOnSphere(Vertices(mesh), center, radius);
      var edges = FaceCorners(mesh).SelectMany(c => c.Select((p, i) => p.DistanceTo(c[(i + 1) % c.Length]))).ToArray();
      Assert.True(edges.Max() <= maxEdge + Tolerance);
      Assert.True(mesh.IsClosed);
    }

    [Fact]
    public void TriangleSphereGrowsFinerWithItsRadiusAndRejectsSizesItCannotBuild()
    {
      int Faces(double radius) => MeshSphere.CreateTriangleSphere(Point3d.Origin, radius, 1.0).Faces.Count;
      // With the edge limit fixed, a larger radius needs more faces.
      Assert.True(Faces(1.0) < Faces(2.0) && Faces(2.0) < Faces(4.0));
      Assert.Null(MeshSphere.CreateTriangleSphere(Point3d.Origin, 0.0, 1.0));
      Assert.Null(MeshSphere.CreateTriangleSphere(Point3d.Origin, 1.0, 0.0));
      // A mesh this fine is refused with null rather than built.
      Assert.Null(MeshSphere.CreateTriangleSphere(Point3d.Origin, 1000.0, 0.001));
    }

    [Theory]
    [InlineData(16, -1.0)]
    [InlineData(4, 0.5)]
    [InlineData(500, -1.0)]
    [InlineData(30, 0.0)]
    public void FibonacciPointsLieOnTheUnitSphere(int count, double offset)
    {
      // An offset of −1 marks rows that use the constructor choosing its own offset.
      var points = (offset < 0 ? new MeshFibonacciSphere(count) : new MeshFibonacciSphere(count, offset)).GetPoints();
      Assert.Equal(count, points.Length);
      AssertOnSphere(points, Point3d.Origin, 1.0);
      Assert.Equal(count, points.Distinct().Count());
      // The lattice is symmetric about the equator.
      Assert.Equal(0.0, points.Sum(p => p.Z), 6);
      // The offset picked for the count spaces the points wider than the canonical one.
      if (offset < 0)
      {
        Assert.True(MinimumDistance(points) > MinimumDistance(new MeshFibonacciSphere(count, 0.5).GetPoints()));
      }
    }

    [Fact]
    public void DiffuseRelaxationEndsWithThePointsSpreadOnTheSphere()
    {
      const int count = 16;
      var sphere = new MeshDiffuseSphere(count, 0.003, true);
      double before = MinimumDistance(sphere.GetPoints());
      int loops = 0;
      // The components' and command's loop: relax, then stop once the largest move is small.
      while (loops++ < 200000)
      {
        sphere.Relax(count);
        if (sphere.MinMax(count).MaxChange <= sphere.LimitThreshold)
        {
          break;
        }
      }
      // The loop allows 200000 passes, but taking 1000 or more fails the test, so slow convergence
      // is caught instead of hanging.
      Assert.True(loops < 1000);
      var points = sphere.GetPoints();
      AssertOnSphere(points, Point3d.Origin, 1.0);
      Assert.True(MinimumDistance(points) > before);
      // Sixteen charges spread evenly are more than 0.8 apart.
      Assert.True(MinimumDistance(points) > 0.8);

      // The array command's form: a fixed number of passes, no limit.
      var solver = new MeshDiffuseSphere(count, 0.0, false);
      solver.Relax(200);
      Assert.Equal(count, solver.GetPoints().Length);
      // MaxChange depends on the count passed to MinMax: under 1e-4 for 1 but over 1e-2 for 200.
      Assert.True(solver.MinMax(1).MaxChange < 1e-4 && solver.MinMax(200).MaxChange > 1e-2);
    }

    private static double MinimumDistance(Point3d[] points)
    {
      // Checks every pair once, so 500 points cost 124750 distances.
      return points.SelectMany((p, i) => points.Skip(i + 1).Select(q => p.DistanceTo(q))).Min();
    }

    [Theory]
    [InlineData(GeodesicBaseShape.Icosahedron, 4, 0.5)]
    [InlineData(GeodesicBaseShape.Icosahedron, 3, 0.37)]
    [InlineData(GeodesicBaseShape.Octahedron, 2, 1.0)]
    [InlineData(GeodesicBaseShape.Cube, 3, 0.5)]
    [InlineData(GeodesicBaseShape.Cuboctahedron, 1, 0.75)]
    [InlineData(GeodesicBaseShape.TruncatedOctahedron, 2, 0.5)]
    [InlineData(GeodesicBaseShape.Rhombicuboctahedron, GeodesicDome.MaximumFrequency, 0.05)]
    public void GeodesicDomeKeepsItsPortionOfTheSphereHeight(GeodesicBaseShape shape, int frequency, double portion)
    {
      // Portion is the share of the sphere's height of 2 kept from the top, so the base sits at z
      // = 1 − 2·portion: 0.37 puts it at 0.26.
      var dome = GeodesicDome.Create(shape, frequency, portion);
      var points = Vertices(dome).ToArray();
      Assert.Equal(1.0, points.Max(p => p.Z), 9);
      Assert.Equal(1.0 - 2.0 * portion, points.Min(p => p.Z), 9);
      Assert.All(points, p => Assert.True(((Vector3d)p).Length <= 1.0 + Tolerance));
      // Every vertex above the cut is on the sphere; the cut ones lie on its plane.
      AssertOnSphere(points.Where(p => p.Z > 1.0 - 2.0 * portion + 1e-6), Point3d.Origin, 1.0);
      // Only the full sphere, portion 1, closes.
      Assert.Equal(portion == 1.0, dome.IsClosed);
    }

    [Fact]
    public void GeodesicDomeRejectsFrequencyAndPortionOutOfRange()
    {
      Assert.Null(GeodesicDome.Create(GeodesicBaseShape.Icosahedron, 0, 0.5));
      Assert.Null(GeodesicDome.Create(GeodesicBaseShape.Icosahedron, GeodesicDome.MaximumFrequency + 1, 0.5));
      Assert.Null(GeodesicDome.Create(GeodesicBaseShape.Cube, 2, 0.0));
      Assert.Null(GeodesicDome.Create(GeodesicBaseShape.Cube, 2, 1.5));
      // Enum values beyond the defined shapes give null as well.
      Assert.Null(GeodesicDome.Create((GeodesicBaseShape)6, 2, 0.5));
    }

    [Theory]
    [InlineData(3, 0.6155, 1.0)]
    [InlineData(8, 0.3, 2.5)]
    [InlineData(13, 1.2, 0.5)]
    public void PolarZonohedronHasNTimesNMinusOnePlanarRhombi(int n, double pitch, double length)
    {
      // A tilted, shifted plane checks that placement follows the plane and not the world axes.
      var plane = new Plane(new Point3d(5, -2, 1), new Vector3d(1, 1, 0), new Vector3d(0, 0, 1));
      var faces = PolarZonohedron.Create(plane, n, pitch, length);
      // A polar zonohedron of n zones has n(n−1) rhombi; n 3 gives 6.
      Assert.Equal(n * (n - 1), faces.Length);
      foreach (var face in faces)
      {
        Assert.True(face.IsClosed);
        // Each face is a closed polyline repeating its first point, so its first four points are
        // the corners.
        Assert.Equal(length, AssertPlanarRhombus(face.Take(4).ToList()), 9);
      }
      // Centred on the plane origin, its axis along the plane normal.
      var corners = faces.SelectMany(f => f.Take(4)).ToArray();
      // Shared corners are counted once per face, yet by symmetry their average still lands on the
      // plane origin.
      Assert.Equal(0.0, (new Point3d(corners.Average(p => p.X), corners.Average(p => p.Y), corners.Average(p => p.Z)) - plane.Origin).Length, 6);
      // The height is n·length·sin(pitch), split evenly about the plane; n 3, pitch 0.6155 and
      // length 1 reach about 0.866 to each side.
      Assert.Equal(n * length * Math.Sin(pitch) / 2.0, corners.Max(p => plane.DistanceTo(p)), 6);
      // The Rhino command's three-argument form has unit edges.
      Assert.Equal(1.0, PolarZonohedron.Create(Plane.WorldXY, n, pitch)[0].Length / 4, 9);
    }

    [Theory]
    [InlineData(2, 0.5, 1.0)]
    [InlineData(8, 0.0, 1.0)]
    [InlineData(8, Math.PI / 2, 1.0)]
    [InlineData(8, 0.5, 0.0)]
    public void PolarZonohedronRejectsFlatOrEmptyInput(int n, double pitch, double length)
    {
      // Two zones, a flat or vertical pitch and a zero length each give null.
      Assert.Null(PolarZonohedron.Create(Plane.WorldXY, n, pitch, length));
    }

    /// <summary>
    /// A NaN pitch still builds a mesh.
    /// </summary>
    [Theory]
    [InlineData(3, 2, double.NaN)]
    [InlineData(5, 3, 0.4)]
    [InlineData(4, 1, double.NaN)]
    public void SpirallohedronIsAClosedMeshOfRhombi(int arms, int width, double pitch)
    {
      var mesh = RhombicSpirallohedron.CreateKArmed(arms, width, pitch);
      // Zones total arms times width, so 3 arms of width 2 give 6 zones and 30 rhombi.
      int n = arms * width;
      Assert.True(mesh.IsClosed);
      Assert.Equal(n * (n - 1), mesh.Faces.QuadCount);
      Assert.All(FaceCorners(mesh), c => Assert.Equal(1.0, AssertPlanarRhombus(c), 9));
      // One arm, zero width and a vertical pitch each give null.
      Assert.Null(RhombicSpirallohedron.CreateKArmed(1, 3));
      Assert.Null(RhombicSpirallohedron.CreateKArmed(3, 0));
      Assert.Null(RhombicSpirallohedron.CreateKArmed(3, 2, Math.PI / 2));
    }

    [Theory]
    [InlineData(18, 10.0, 58.6, 0.5252, 1.033)]
    [InlineData(3, 1.0, 15.0, 1.0, 1.0)]
    [InlineData(25, 100.0, 80.0, 0.1, 0.8)]
    public void ZonohedronDomeStandsOnXYWithItsHeightAndFlatKites(int rings, double height, double angle, double proportion, double ratio)
    {
      var dome = ZonohedronDome.Create(rings, height, angle, proportion, ratio, out double snap);
      var points = Vertices(dome).ToArray();
      Assert.Equal(0.0, points.Min(p => p.Z), 9);
      // The dome stands on z = 0 and reaches exactly the height asked for.
      Assert.Equal(height, points.Max(p => p.Z), 9);
      Assert.Equal(0.0, new Vector3d(points.Average(p => p.X), points.Average(p => p.Y), 0).Length, 6);
      // Faces touching the base are skipped, since those are cut by it.
      foreach (var c in FaceCorners(dome).Where(c => c.Length == 4 && c.All(p => p.Z > 1e-9)))
      {
        // A kite: two pairs of equal neighbouring sides, all on one plane.
        Assert.Equal(c[0].DistanceTo(c[1]), c[0].DistanceTo(c[3]), 6);
        Assert.Equal(c[2].DistanceTo(c[1]), c[2].DistanceTo(c[3]), 6);
        var normal = Vector3d.CrossProduct(c[1] - c[0], c[3] - c[0]);
        normal.Unitize();
        Assert.Equal(0.0, (c[2] - c[0]) * normal, 6);
      }
      // Cutting at the suggested proportion puts the base through a vertex ring (or the lower apex).
      var snapped = ZonohedronDome.Create(rings, height, angle, snap, ratio);
      // Ground vertices number one per ring, except that an uncut shape with ratio 1 stands on a
      // single apex.
      Assert.Equal(snap == 1.0 && ratio == 1.0 ? 1 : rings, Vertices(snapped).Count(p => Math.Abs(p.Z) < 1e-9));
      // Only a full proportion with ratio 1 leaves the dome closed.
      Assert.Equal(proportion == 1.0 && ratio == 1.0, dome.IsClosed);
    }

    [Theory]
    [InlineData(2, 10.0, 58.6, 0.5, 1.0)]
    [InlineData(18, 0.0, 58.6, 0.5, 1.0)]
    [InlineData(18, 10.0, double.NaN, 0.5, 1.0)]
    [InlineData(18, 10.0, 90.0, 0.5, 1.0)]
    [InlineData(18, 10.0, 58.6, 0.0, 1.0)]
    [InlineData(18, 10.0, 58.6, 0.5, -1.0)]
    public void ZonohedronDomeReturnsNullForValuesItCannotBuild(int rings, double height, double angle, double proportion, double ratio)
    {
      Assert.Null(ZonohedronDome.Create(rings, height, angle, proportion, ratio));
    }

    [Fact]
    public void WatermanRootOneAboutAnAtomIsTheCuboctahedron()
    {
      var faces = WatermanPolyhedron.Create(1, WatermanOrigin.AtomCenter);
      // Closed polylines repeat their first point, so 4 points mean a triangle and 5 a square: 8
      // triangles and 6 squares.
      Assert.Equal(8, faces.Count(f => f.Count == 4));
      Assert.Equal(6, faces.Count(f => f.Count == 5));
      // Distinct merges the corners shared by faces, leaving 12.
      var corners = faces.SelectMany(f => f).Distinct().ToArray();
      Assert.Equal(12, corners.Length);
      AssertOnSphere(corners, Point3d.Origin, 1.0);

      var raw = WatermanPolyhedron.Create(1, WatermanOrigin.AtomCenter, false);
      // Without scaling, corners sit at the root-1 radius, √2.
      AssertOnSphere(raw.SelectMany(f => f), Point3d.Origin, Math.Sqrt(2.0));
      Assert.Null(WatermanPolyhedron.Create(0, WatermanOrigin.AtomCenter));
      Assert.Null(WatermanPolyhedron.Create(1, (WatermanOrigin)7));
    }

    [Theory]
    [InlineData(WatermanOrigin.AtomCenter, 7, 0.0, 0.0, 0.0)]
    [InlineData(WatermanOrigin.TriangleVoid, 5, 2 / 3.0, 1 / 3.0, 1 / 3.0)]
    [InlineData(WatermanOrigin.TetrahedralVoid, 8, 0.5, 0.5, 0.5)]
    [InlineData(WatermanOrigin.OctahedralVoid, 12, 1.0, 0.0, 0.0)]
    public void WatermanHullEnclosesEveryCentreWithinTheRadius(WatermanOrigin origin, int root, double x, double y, double z)
    {
      var faces = WatermanPolyhedron.Create(root, origin, false);
      var center = new Vector3d(x, y, z);
      var corners = faces.SelectMany(f => f).Distinct().ToArray();
      // Corners are packing centres (integer, even sum) within the radius.
      Assert.All(corners.Select(p => p + center), p =>
      {
        // Face-centred cubic centres are the integer points whose coordinates sum to an even
        // number.
        Assert.Equal(0, (int)Math.Round(p.X + p.Y + p.Z) % 2);
        Assert.Equal(0.0, Math.Abs(p.X - Math.Round(p.X)) + Math.Abs(p.Y - Math.Round(p.Y)) + Math.Abs(p.Z - Math.Round(p.Z)), 9);
      });
      // Root 8, for example, keeps every corner within √16 = 4 of the origin.
      Assert.All(corners, p => Assert.True(((Vector3d)p).Length <= Math.Sqrt(2.0 * root) + Tolerance));
      // Every centre within the radius is on the inner side of every face.
      int r = (int)Math.Ceiling(Math.Sqrt(2.0 * root)) + 1;
      var inside = (from i in Enumerable.Range(-r, 2 * r + 1)
                    from j in Enumerable.Range(-r, 2 * r + 1)
                    from k in Enumerable.Range(-r, 2 * r + 1)
                    let p = new Point3d(i, j, k) - center
                    where (i + j + k) % 2 == 0 && ((Vector3d)p).SquareLength <= 2.0 * root + Tolerance
                    select p).ToArray();
      foreach (var face in faces)
      {
        Assert.True(face.IsClosed);
        // The first three corners give the face normal, which must point outward for inside points
        // to sit below it.
        var normal = Vector3d.CrossProduct(face[1] - face[0], face[2] - face[0]);
        normal.Unitize();
        Assert.All(inside, p => Assert.True((p - face[0]) * normal <= 1e-9));
      }
    }
  }
}
