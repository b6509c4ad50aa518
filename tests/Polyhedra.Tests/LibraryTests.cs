/*
 * Checks the shared polyhedron table and the solids it lists. Every entry must build a closed
 * solid that matches its PolyhedronAttribute counts, satisfies Euler's formula and has
 * circumradius 1. Further tests pin the category list and sizes, name and class-name lookup, and
 * the mesh, Brep, surface and curve conversions after a cube's faces are moved in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PolyhedraCommon.Library;
using PolyhedraCommon.Library.JohnsonSolids;
using Rhino.Geometry;
using Xunit;

namespace Polyhedra.Tests
{
  public class LibraryTests
  {
    /// <summary>
    /// Every test reads the same static ThePolyhedronTable instance.
    /// </summary>
    private static PolyhedronTable Table => PolyhedronTable.ThePolyhedronTable;

    /// <summary>
    /// One theory case per table entry, passed as its class name so FindByType can find it again.
    /// </summary>
    public static IEnumerable<object[]> EntryNames => Table.Entries.Select(e => new object[] { e.Type.Name });

    [Theory]
    [MemberData(nameof(EntryNames))]
    public void EveryEntryBuildsTheClosedSolidItsAttributeDescribes(string typeName)
    {
      var type = Table.FindByType(typeName);
      var attribute = type.GetCustomAttribute<PolyhedronAttribute>(false);
      // Each entry type needs a public parameterless constructor.
      var polyhedron = (Polyhedron)Activator.CreateInstance(type);

      Assert.True(polyhedron.Create());
      Assert.Equal(attribute.VertexCount, polyhedron.VertexCount);
      Assert.Equal(attribute.FaceCount, polyhedron.FaceCount);
      var mesh = polyhedron.ToMesh(1e-3);
      Assert.Equal(attribute.VertexCount, mesh.Vertices.Count);
      // Each ngon counts as one, however it is triangulated.
      Assert.Equal(attribute.FaceCount, mesh.GetNgonAndFacesCount());
      // Euler's formula V − E + F = 2 with E = Σ(Count − 1) / 2, since each edge borders two
      // faces. For the cube, 6 × 4 / 2 = 12 edges, and 8 − 12 + 6 = 2.
      Assert.Equal(2, attribute.VertexCount - polyhedron.Faces.Sum(f => f.Count - 1) / 2 + attribute.FaceCount);
      Assert.True(mesh.IsClosed);
      // The farthest vertex lies at distance 1, to nine decimals.
      Assert.Equal(1.0, mesh.Vertices.ToPoint3dArray().Max(v => v.DistanceTo(Point3d.Origin)), 9);
      // An entry's Category is an index into Categories.
      Assert.Equal(Table.Categories[Table.Entries.Single(e => e.Type == type).Category], polyhedron.Category);
    }

    [Fact]
    public void CategoriesListTheirNamesWithAllFirst()
    {
      // All comes first, ahead of the real categories.
      Assert.Equal("All", Table.Categories[0]);
      var counts = new Dictionary<string, int>
      {
        ["Platonic Solids"] = 5, ["Archimedean Solids"] = 13, ["Catalan Solids"] = 13, ["Johnson Solids"] = 92, ["Prisms Antiprisms"] = 10,
      };
      // The other categories are compared after sorting, so their order is free.
      Assert.Equal(counts.Keys.OrderBy(c => c), Table.Categories.Skip(1).OrderBy(c => c));
      foreach (var pair in counts)
      {
        Assert.Equal(pair.Value, Table.ItemsByCategory(pair.Key).Length);
      }
      Assert.Contains("Icosahedron", Table.ItemsByCategory("Platonic Solids"));
      Assert.Contains("Augmented Dodecahedron", Table.ItemsByCategory("Johnson Solids"));
      var all = Table.ItemsByCategory("All");
      // All lists every entry once: 5 + 13 + 13 + 92 + 10 = 133.
      Assert.Equal(counts.Values.Sum(), all.Length);
      // No two names may differ only by case.
      Assert.Equal(all.Length, all.Distinct(StringComparer.OrdinalIgnoreCase).Count());
      Assert.Empty(Table.ItemsByCategory("Kepler Solids"));
      // Unknown and null categories give empty arrays, not errors.
      Assert.Empty(Table.ItemsByCategory(null));
    }

    [Theory]
    [InlineData("Augmented Dodecahedron", typeof(AugmentedDodecahedron), null)]
    [InlineData("truncated ICOSAHEDRON", typeof(TruncatedIcosahedron), null)]
    [InlineData("PentagonalHexecontahedron", null, typeof(PentagonalHexecontahedron))]
    [InlineData("Unknown", null, null)]
    public void FindByNameMatchesDisplayNamesAndFindByTypeClassNames(string text, Type? byName, Type? byType)
    {
      // FindByName takes display names in any case, FindByType takes class names only, and both
      // give null for unknown text.
      Assert.Equal(byName, Table.FindByName(text));
      Assert.Equal(byType, Table.FindByType(text));
    }

    [Fact]
    public void ConversionsBuildFromTheMovedAndScaledFaces()
    {
      var polyhedron = new Cube();
      Assert.True(polyhedron.Create());
      var plane = new Plane(new Point3d(10, 20, 30), Vector3d.ZAxis);
      // The rightmost transform applies first: WorldXY goes onto the plane, then everything is
      // scaled by 3 about that plane.
      var xform = Transform.Scale(plane, 3, 3, 3) * Transform.PlaneToPlane(Plane.WorldXY, plane);
      foreach (var face in polyhedron.Faces)
      {
        // Faces are transformed in place, so the conversions below start from the moved cube.
        face.Transform(xform);
      }
      var corners = polyhedron.Faces.SelectMany(f => f).ToArray();
      // The unit cube's corners sit at distance 1 from the origin, so after scaling by 3 they sit
      // 3 from (10,20,30).
      Assert.All(corners, p => Assert.Equal(3.0, p.DistanceTo(plane.Origin), 5));

      var mesh = polyhedron.ToMesh(0.001);
      Assert.Equal(8, mesh.Vertices.Count);
      // Each mesh vertex must exactly equal one of the moved corners.
      Assert.All(mesh.Vertices.ToPoint3dArray(), v => Assert.Contains(v, corners));
      var brep = polyhedron.ToBrep(0.001);
      Assert.True(brep.IsValid && brep.IsSolid);
      Assert.Equal(6, brep.Faces.Count);
      var surfaces = polyhedron.ToSurfaces(0.001).ToArray();
      Assert.Equal(6, surfaces.Length);
      Assert.All(surfaces, s => Assert.Single(s.Faces));
      // The surfaces together must share the centre of the corners' box.
      Assert.Equal(new BoundingBox(corners).Center, new BoundingBox(surfaces.SelectMany(s => new[] { s.GetBoundingBox(true).Min, s.GetBoundingBox(true).Max })).Center);
      Assert.Equal(6, polyhedron.ToMeshFaces(0.001).Count());
      Assert.All(polyhedron.ToCurves(0.001), c => Assert.True(c.IsClosed));
    }
  }
}
