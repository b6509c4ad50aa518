/*
 * Exercises the static PolyhedraUtils helpers with small inputs whose answers can be checked by
 * hand. The inputs are convex hulls of cube corners, a tetrahedron and a seeded random cloud,
 * meshes welded from closed polylines within a tolerance, unit scaling of meshes and outlines, and
 * a natural string comparison. Each test builds its own points and calls one or two helpers. It
 * then checks counts, closedness, orientation or exact return values, so the tests share no state.
 */
using System;
using System.Linq;
using PolyhedraCommon;
using Rhino.Geometry;
using Xunit;

namespace Polyhedra.Tests
{
  public class PolyhedraUtilsTests
  {
    /// <summary>
    /// Bit 0 of i gives x, bit 1 gives y and bit 2 gives z. For example, i = 5 (binary 101) yields
    /// (1, 0, 1) before scaling by size and shifting by offset, and indices 0 to 7 cover each
    /// corner once.
    /// </summary>
    private static Point3d[] CubeCorners(double size, Vector3d offset)
    {
      return Enumerable.Range(0, 8).Select(i => new Point3d(i & 1, (i >> 1) & 1, (i >> 2) & 1) * size + offset).ToArray();
    }

    [Fact]
    public void HullOfCubeDropsInnerRepeatedAndEdgePointsAndMergesCoplanarTriangles()
    {
      var corners = CubeCorners(2, Vector3d.Zero);
      // Adds three repeated corners, two interior points, the edge midpoint (1,0,0) and the
      // top-face centre (1,1,2), none of which may become hull vertices.
      var points = corners.Concat(corners.Take(3))
        .Append(new Point3d(1, 1, 1)).Append(new Point3d(0.5, 1.5, 0.2)).Append(new Point3d(1, 0, 0)).Append(new Point3d(1, 1, 2));
      var mesh = PolyhedraUtils.MeshFromConvexHull(points, out Polyline[] faces);

      Assert.Equal(8, mesh.Vertices.Count);
      Assert.Equal(6, mesh.Faces.Count);
      Assert.All(mesh.Faces, f => Assert.False(f.IsTriangle));
      Assert.True(mesh.IsClosed);
      Assert.Equal(6, faces.Length);
      // Five points per outline means four corners plus the repeated start, so coplanar triangles
      // must have been merged into quads.
      Assert.All(faces, f => Assert.True(f.IsClosed && f.Count == 5));
      // Ordering both sides by their string form makes the check ignore the order in which the
      // hull emits vertices.
      Assert.Equal(corners.OrderBy(p => p.ToString()), mesh.Vertices.ToPoint3dArray().OrderBy(p => p.ToString()));
    }

    [Fact]
    public void HullKeepsInputCoordinatesAndFacesOutward()
    {
      var points = new[] { new Point3d(0.1234567, -2.5, 3), new Point3d(7.25, 0.3, -1), new Point3d(-3, 4.125, 0.5), new Point3d(1, 1, 9.75) };
      var faces = PolyhedraUtils.PolylinesFromConvexHull(points);

      Assert.Equal(4, faces.Length);
      // Distinct outline points sorted by X must equal the inputs exactly, so values such as
      // 0.1234567 come back unrounded.
      Assert.Equal(points.OrderBy(p => p.X), faces.SelectMany(f => f).Distinct().OrderBy(p => p.X));
      var center = new Point3d(points.Average(p => p.X), points.Average(p => p.Y), points.Average(p => p.Z));
      // The cross product of the first two edges points away from the centroid only when the
      // outline runs counterclockwise seen from outside.
      Assert.All(faces, f => Assert.True(Vector3d.CrossProduct(f[1] - f[0], f[2] - f[0]) * (f[0] - center) > 0));
    }

    [Fact]
    public void HullOfRandomPointsIsClosedAndContainsEveryPoint()
    {
      // The fixed seed keeps the 400-point cloud, spread over a 1 by 1 by 3 box, the same on every
      // run.
      var random = new Random(7);
      var points = Enumerable.Range(0, 400).Select(i => new Point3d(random.NextDouble(), random.NextDouble(), random.NextDouble() * 3)).ToArray();
      var mesh = PolyhedraUtils.MeshFromConvexHull(points, out Polyline[] faces);

      Assert.True(mesh.IsClosed);
      // Euler's formula V − E + F = 2 holds for a closed surface without holes, so stray or
      // duplicate faces would break it.
      Assert.Equal(2, mesh.Vertices.Count - mesh.TopologyEdges.Count + mesh.Faces.Count);
      foreach (var face in faces)
      {
        var normal = Vector3d.CrossProduct(face[1] - face[0], face[2] - face[0]);
        // Every input point must lie on or behind each face plane, with 1e-9 of slack for
        // rounding.
        Assert.All(points, p => Assert.True(normal * (p - face[0]) <= 1e-9));
      }
    }

    [Fact]
    public void HullOfTooFewOrCoplanarPointsIsNull()
    {
      var square = new[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(1, 1, 0), new Point3d(0, 1, 0), new Point3d(0.5, 0.5, 0) };
      var line = Enumerable.Range(0, 6).Select(i => new Point3d(i, 2 * i, 3 * i));

      // Three points, five coplanar points, six collinear points, five copies of one point and
      // null all enclose no volume, so both the result and the out faces must be null.
      Assert.Null(PolyhedraUtils.MeshFromConvexHull(square.Take(3), out Polyline[] faces));
      Assert.Null(faces);
      Assert.Null(PolyhedraUtils.MeshFromConvexHull(square, out faces));
      Assert.Null(faces);
      Assert.Null(PolyhedraUtils.MeshFromConvexHull(line));
      Assert.Null(PolyhedraUtils.PolylinesFromConvexHull(Enumerable.Repeat(new Point3d(1, 2, 3), 5)));
      Assert.Null(PolyhedraUtils.PolylinesFromConvexHull(null));
    }

    [Fact]
    public void SixSquaresSharingCornersJoinIntoOneClosedMesh()
    {
      var c = CubeCorners(1, new Vector3d(5, 0, 0));
      // Each row lists one face's corners by CubeCorners index. The Select below closes each face
      // by repeating its first index and shifts face n by n × 1e-4 in x, so shared corners differ
      // by up to 5e-4.
      int[][] quads = { new[] { 0, 2, 3, 1 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 5, 4 }, new[] { 2, 6, 7, 3 }, new[] { 0, 4, 6, 2 }, new[] { 1, 3, 7, 5 } };
      // Corners off by less than the tolerance still meet.
      var squares = quads.Select((q, n) => new Polyline(q.Append(q[0]).Select(i => c[i] + new Vector3d(n * 1e-4, 0, 0)))).ToArray();

      var mesh = PolyhedraUtils.MeshFromClosedPolylines(squares, 0.001);
      Assert.Equal(8, mesh.Vertices.Count);
      Assert.Equal(6, mesh.Faces.Count);
      Assert.True(mesh.IsClosed);
      // At 1e-6 the shifted corners no longer weld, which leaves gaps, so the mesh is open.
      Assert.False(PolyhedraUtils.MeshFromClosedPolylines(squares, 1e-6).IsClosed);

      var meshes = PolyhedraUtils.MeshFacesFromClosedPolylines(squares, 0.001);
      Assert.Equal(6, meshes.Length);
      Assert.All(meshes, m => Assert.Equal(1, m.Faces.Count));
      Assert.Empty(PolyhedraUtils.MeshFacesFromClosedPolylines(null, 0.001));

      // Dropping the closing point leaves an open four-point outline, which must still come back
      // closed with five points.
      var open = new Polyline(squares[0].Take(4));
      var curves = PolyhedraUtils.CurvesFromClosedPolylines(new[] { squares[0], open }, 0.001);
      Assert.All(curves, curve => Assert.True(curve.IsClosed && curve.PointCount == 5));
      Assert.Empty(PolyhedraUtils.CurvesFromClosedPolylines(null, 0.001));
    }

    [Fact]
    public void PentagonBecomesOneNgon()
    {
      // Angles step by 0.4π, which is 72°. At i = 5 the angle reaches 2π, repeating the first
      // point and closing the pentagon.
      var pentagon = new Polyline(Enumerable.Range(0, 6).Select(i => new Point3d(Math.Cos(i * 0.4 * Math.PI), Math.Sin(i * 0.4 * Math.PI), 0)));
      var mesh = PolyhedraUtils.MeshFromClosedPolylines(new[] { pentagon }, 0.001);

      Assert.Equal(5, mesh.Vertices.Count);
      // A pentagon is stored as 5 − 2 = 3 triangles grouped into one n-gon.
      Assert.Equal(3, mesh.Faces.Count);
      Assert.Equal(1, mesh.Ngons.Count);
    }

    [Fact]
    public void UnitizedMeshAndOutlinesMatchAtRadiusOneAboutTheOrigin()
    {
      // The cube spans x 10..14, y -3..1 and z 2..6, and the apex (10,-3,12) above one corner
      // makes the hull off-centre.
      var corners = CubeCorners(4, new Vector3d(10, -3, 2)).Append(new Point3d(10, -3, 12)).ToArray();
      var mesh = PolyhedraUtils.MeshFromConvexHull(corners, out Polyline[] faces);

      Assert.True(PolyhedraUtils.UnitizeMesh(mesh));
      Assert.True(PolyhedraUtils.UnitizePolylines(faces));
      var vertices = mesh.Vertices.ToPoint3dArray();
      // After unitizing, the farthest vertex must sit at distance 1 and the bounding-box centre at
      // the origin.
      Assert.Equal(1.0, vertices.Max(p => p.DistanceTo(Point3d.Origin)), 9);
      Assert.True(new BoundingBox(vertices).Center.DistanceTo(Point3d.Origin) < 1e-9);
      // Outlines unitized separately must land on mesh vertices, so both helpers must apply the
      // same move and scale.
      Assert.All(faces.SelectMany(f => f), p => Assert.Contains(vertices, v => v.DistanceTo(p) < 1e-9));
      Assert.False(PolyhedraUtils.UnitizeMesh(new Mesh()));
    }

    [Theory]
    [InlineData("J9", "J10")]
    [InlineData("j2", "J10")]
    [InlineData("Cube", "cuboctahedron")]
    [InlineData("A4", "a04b")]
    [InlineData("P3", "P3 x")]
    [InlineData(null, "")]
    [InlineData("Icosahedron", "ZZZZZZZZ")]
    public void StrCmpLogicalWOrdersDigitRunsByValueAndIgnoresCase(string? before, string after)
    {
      // Results must be exactly -1 and 1, not just any negative or positive value. Digit runs
      // compare by value, so J9 precedes J10 even though '9' > '1', and letter case is ignored.
      Assert.Equal(-1, PolyhedraUtils.StrCmpLogicalW(before, after));
      Assert.Equal(1, PolyhedraUtils.StrCmpLogicalW(after, before));
      // Upper-casing must not change the result. In the null row both sides are null and must
      // compare equal.
      Assert.Equal(0, PolyhedraUtils.StrCmpLogicalW(before?.ToUpperInvariant(), before));
    }
  }
}
