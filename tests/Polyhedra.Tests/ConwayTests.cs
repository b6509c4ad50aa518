/*
 * Tests Conway-notation evaluation: seeds come from letters, names or Rhino meshes through
 * ConwaySeedResolver, operator strings are tokenized, validated and applied by ConwayNotation, and
 * the operator list is read from ConwayRegistry. Most tests go through the shared helpers Seed,
 * AssertCounts and AssertClosedOutward, so a failed seed reports the resolver's reason and a
 * result is checked for its counts, consistent winding, outward faces and a closed Rhino mesh. The
 * only state touched outside a test is the current culture, which one test swaps and restores in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PolyhedraCommon.Geometry.Conway;
using Rhino.Geometry;
using Xunit;

namespace Polyhedra.Tests
{
  public class ConwayTests
  {
    /// <summary>
    /// Fails the test with the resolver's own reason as the message when the seed does not resolve,
    /// so callers can use the mesh without a null check.
    /// </summary>
    private static ConwayMesh Seed(string seed)
    {
      ConwayMesh mesh = ConwaySeedResolver.Resolve(seed, out string reason);
      Assert.True(mesh != null, reason);
      return mesh;
    }

    private static void AssertCounts(ConwayMesh mesh, int vertices, int edges, int faces)
    {
      // Comparing one tuple shows all three expected and actual counts together when any one is
      // wrong.
      Assert.Equal((vertices, edges, faces), (mesh.VertexCount, mesh.EdgeCount, mesh.FaceCount));
    }

    // Every directed edge once and its reverse present, positive enclosed volume, and a closed
    // Rhino mesh with one n-gon per face.
    private static void AssertClosedOutward(ConwayMesh mesh)
    {
      Polyline[] faces = mesh.ToPolylines();
      Assert.Equal(mesh.FaceCount, faces.Length);
      // On a closed surface wound one way, each undirected edge is run once in each direction; a
      // directed pair seen twice means two neighbouring faces disagree in winding.
      var edges = new HashSet<(Point3d, Point3d)>();
      double volume = 0;
      foreach (Polyline face in faces)
      {
        Assert.True(face.IsClosed);
        // The polyline is closed, so its last point repeats the first and these pairs already
        // include the closing edge.
        for (int i = 0; i + 1 < face.Count; i++)
        {
          Assert.True(edges.Add((face[i], face[i + 1])), "edge run twice the same way");
          // Adds p0·(pi×pi+1), six times the signed volume of the tetrahedron from the origin over
          // this fan triangle; summed over every face it is six times the enclosed volume,
          // positive only when the faces wind outward.
          volume += Vector3d.CrossProduct(new Vector3d(face[i]), new Vector3d(face[i + 1])) * new Vector3d(face[0]);
        }
      }

      Assert.All(edges, e => Assert.Contains((e.Item2, e.Item1), edges));
      // Every directed edge has its reverse, so twice EdgeCount directed pairs means each edge is
      // shared by exactly two faces; the cube gives 24 pairs for 12 edges.
      Assert.Equal(mesh.EdgeCount * 2, edges.Count);
      Assert.True(volume > 0, "faces point inward");
      Mesh rhino = mesh.ToRhinoMesh();
      Assert.Equal(mesh.VertexCount, rhino.Vertices.Count);
      Assert.Equal(mesh.FaceCount, rhino.Ngons.Count);
      Assert.True(rhino.IsClosed);
      // Rejects any triangle whose face normal comes out far shorter than a unit vector, as a
      // triangle of no area would.
      Assert.All(rhino.FaceNormals, n => Assert.True(((Vector3d)n).Length > 0.5, "degenerate triangle"));
    }

    /// <summary>
    /// Operators read right to left, so "ta" truncates the ambo (12,24,14 becomes 48,72,26) and
    /// "at" takes the ambo of the truncation (24,36,14 becomes 36,72,38). The last two rows match
    /// kis applied only to faces with as many sides as its second argument: the cube has no
    /// triangles and stays 8,12,6, while P5's five quads each gain an apex, giving 15,35,22.
    /// </summary>
    [Theory]
    [InlineData("C", "", 8, 12, 6)]
    [InlineData("C", "d", 6, 12, 8)]
    [InlineData("C", "a", 12, 24, 14)]
    [InlineData("C", "k", 14, 36, 24)]
    [InlineData("C", "t", 24, 36, 14)]
    [InlineData("C", "j", 14, 24, 12)]
    [InlineData("C", "e", 24, 48, 26)]
    [InlineData("C", "o", 26, 48, 24)]
    [InlineData("C", "m", 26, 72, 48)]
    [InlineData("C", "b", 48, 72, 26)]
    [InlineData("C", "g", 38, 60, 24)]
    [InlineData("C", "s", 24, 60, 38)]
    [InlineData("C", "r", 8, 12, 6)]
    [InlineData("C", "n", 14, 36, 24)]
    [InlineData("C", "z", 24, 36, 14)]
    [InlineData("C", "p", 32, 60, 30)]
    [InlineData("C", "c", 32, 48, 18)]
    [InlineData("C", "w", 56, 84, 30)]
    [InlineData("C", "h", 64, 144, 72)]
    [InlineData("C", "h(0.25,0.025)ee", 960, 2304, 1152)]
    [InlineData("C", "ktd", 38, 108, 72)]
    [InlineData("C", "ta", 48, 72, 26)]
    [InlineData("C", "at", 36, 72, 38)]
    [InlineData("C", "tg", 120, 180, 62)]
    [InlineData("C", "k(0.2,3)", 8, 12, 6)]
    [InlineData("P5", "k(0.2,4)", 15, 35, 22)]
    public void OperatorsGiveCountsAndOutwardFaces(string seed, string operators, int vertices, int edges, int faces)
    {
      ConwayMesh result = ConwayNotation.Evaluate(Seed(seed), operators);
      AssertCounts(result, vertices, edges, faces);
      AssertClosedOutward(result);
    }

    [Fact]
    public void EveryOperatorAppliesToEverySeedLetter()
    {
      foreach (string seed in new[] { "T", "C", "O", "D", "I", "P3", "A4", "Y5" })
      {
        ConwayMesh mesh = Seed(seed);
        foreach (ConwayOperatorInfo info in ConwayRegistry.Operators)
        {
          ConwayMesh result = ConwayNotation.Evaluate(mesh, info.Symbol.ToString());
          AssertClosedOutward(result);
          // Euler's V−E+F=2 holds for every other operator, but hollow makes a tunnel through each
          // face: the cube's 64−144+72 is −8.
          if (info.Symbol != 'h')
          {
            Assert.Equal(2, result.VertexCount - result.EdgeCount + result.FaceCount);
          }
        }
      }
    }

    [Fact]
    public void OperatorsApplyRightToLeftAndLeaveTheSeed()
    {
      ConwayMesh cube = Seed("C");
      ConwayMesh stepwise = ConwayNotation.Evaluate(ConwayNotation.Evaluate(ConwayNotation.Evaluate(cube, "d"), "t(0.2)"), "k");
      ConwayMesh whole = ConwayNotation.Evaluate(cube, "kt(0.2)d");
      // Comparing the flattened point sequences exactly requires evaluation to be deterministic in
      // point order and values, not just to give the same shape.
      Assert.Equal(stepwise.ToPolylines().SelectMany(p => p), whole.ToPolylines().SelectMany(p => p));
      // Evaluating leaves the seed's counts as they were.
      AssertCounts(cube, 8, 12, 6);
      Assert.Equal(cube.ToPolylines().SelectMany(p => p), ConwayNotation.Evaluate(cube, "").ToPolylines().SelectMany(p => p));

      // Reflect mirrors: the mirror image of a gyro differs from it, twice is the original.
      Assert.NotEqual(ConwayNotation.Evaluate(cube, "g").ToPolylines()[0], ConwayNotation.Evaluate(cube, "rg").ToPolylines()[0]);
      // Reflecting twice gives back the cube point for point, order included.
      Assert.Equal(cube.ToPolylines().SelectMany(p => p), ConwayNotation.Evaluate(cube, "rr").ToPolylines().SelectMany(p => p));
    }

    [Fact]
    public void ParametersChangeTheShape()
    {
      ConwayMesh cube = Seed("C");
      // Distance from the origin of every face corner, in face order, for one operator string
      // applied to the cube.
      double[] Radii(string operators) => ConwayNotation.Evaluate(cube, operators).ToPolylines().SelectMany(p => p).Select(p => p.DistanceTo(Point3d.Origin)).ToArray();
      // Equal radii show 0.1 behaves as kis's default first argument.
      Assert.Equal(Radii("k"), Radii("k(0.1)"));
      Assert.True(Radii("k(1)").Max() > Radii("k").Max());
      Assert.True(Radii("t(0.1)").Min() > Radii("t(0.4)").Min());
      Assert.True(Radii("c(0.9)").Max() > Radii("c").Max());
      Assert.True(Radii("h(0.25,0.5)").Min() < Radii("h").Min());
    }

    /// <summary>
    /// Seeds are trimmed before lookup and a full name resolves like its letter; the counts fix P5
    /// at 10,15,7, A7 at 14,28,16 and Y4 at 5,8,5.
    /// </summary>
    [Theory]
    [InlineData("T", 4, 6, 4)]
    [InlineData("C", 8, 12, 6)]
    [InlineData("O", 6, 12, 8)]
    [InlineData("D", 20, 30, 12)]
    [InlineData("I", 12, 30, 20)]
    [InlineData(" P5 ", 10, 15, 7)]
    [InlineData("A7", 14, 28, 16)]
    [InlineData("Y4", 5, 8, 5)]
    [InlineData("Icosahedron", 12, 30, 20)]
    public void SeedsResolveByLetterAndName(string seed, int vertices, int edges, int faces)
    {
      ConwayMesh mesh = Seed(seed);
      AssertCounts(mesh, vertices, edges, faces);
      AssertClosedOutward(mesh);
      // Every resolved seed fits inside the unit sphere.
      Assert.All(mesh.ToPolylines().SelectMany(p => p), p => Assert.True(p.DistanceTo(Point3d.Origin) <= 1 + 1e-9));
    }

    [Theory]
    [InlineData("", "No seed")]
    [InlineData("P2", "at least 3")]
    [InlineData("Y", "neither")]
    [InlineData("X", "neither")]
    [InlineData("No Such Polyhedron", "neither")]
    public void BadSeedsGiveAReason(string seed, string reason)
    {
      Assert.Null(ConwaySeedResolver.Resolve(seed, out string why));
      Assert.Contains(reason, why);
      // The name lookup alone rejects the same trimmed text as well.
      Assert.Null(ConwaySeedResolver.FromLibraryName(seed.Trim()));
    }

    // Cubes of separate quads, vertices not shared, some turned inward, side by side.
    private static Mesh LooseCubes(int faces, int cubes = 1)
    {
      var mesh = new Mesh();
      // Corners are numbered by bits: z is bit 2, y bit 1, and x is bit 0 xor bit 1, so corners 0
      // to 3 run round the square as (0,0,0), (1,0,0), (1,1,0), (0,1,0).
      int[][] quads = { new[] { 0, 3, 2, 1 }, new[] { 4, 5, 6, 7 }, new[] { 0, 1, 5, 4 }, new[] { 2, 6, 5, 1 }, new[] { 2, 3, 7, 6 }, new[] { 0, 4, 7, 3 } };
      for (int f = 0; f < faces * cubes; f++)
      {
        // Faces with f divisible by 3, that is the first and fourth of each cube, are reversed so
        // the input mixes orientations.
        int[] q = f % 3 == 0 ? quads[f % 6].Reverse().ToArray() : quads[f % 6];
        foreach (int v in q)
        {
          // Each cube is moved 5 units along x from the last, so separate cubes never touch; with
          // faces 5 the sixth quad is never made and the box stays open.
          mesh.Vertices.Add((v & 1 ^ v >> 1 & 1) + 5 * (f / faces), v >> 1 & 1, v >> 2);
        }

        // Every quad gets four vertices of its own, so the resolver must weld 24 vertices down to
        // 8.
        mesh.Faces.AddFace(4 * f, 4 * f + 1, 4 * f + 2, 4 * f + 3);
      }

      return mesh;
    }

    [Fact]
    public void FromMeshWeldsAndOrientsAClosedMesh()
    {
      ConwayMesh cube = ConwaySeedResolver.FromMesh(LooseCubes(6), out string reason);
      Assert.True(cube != null, reason);
      AssertCounts(cube, 8, 12, 6);
      AssertClosedOutward(ConwayNotation.Evaluate(cube, "s"));

      // n-gons come back as faces, not as their triangles.
      ConwayMesh again = ConwaySeedResolver.FromMesh(ConwayNotation.Evaluate(cube, "t").ToRhinoMesh(), out reason);
      // Read back from the Rhino mesh, the truncated cube keeps its counts of 24, 36 and 14.
      AssertCounts(again, 24, 36, 14);
    }

    [Fact]
    public void FromMeshRejectsOpenAndBrokenMeshes()
    {
      Assert.Null(ConwaySeedResolver.FromMesh(LooseCubes(5), out string reason));
      Assert.Contains("not closed", reason);
      Assert.EndsWith(".", reason);

      Assert.Null(ConwaySeedResolver.FromMesh(LooseCubes(6, 2), out reason));
      Assert.Contains("more than one part", reason);

      Assert.Null(ConwaySeedResolver.FromMesh(new Mesh(), out reason));
      Assert.NotEmpty(reason);
    }

    [Theory]
    [InlineData("", 0)]
    [InlineData("ktd", 3)]
    [InlineData("kt(0.2)d", 3)]
    [InlineData("h(0.25,0.025)ee", 3)]
    [InlineData("k(1e-3,4)", 1)]
    [InlineData("k(x)t(0.2", 2)]
    public void ComposeInvertsTokenize(string text, int count)
    {
      // Malformed arguments, as in "k(x)t(0.2", still give one token per operator letter, and
      // Compose writes them back as they were read.
      List<ConwayToken> tokens = ConwayNotation.Tokenize(text);
      Assert.Equal(count, tokens.Count);
      // Numbers are written in plain decimal form, so 1e-3 comes back as 0.001.
      Assert.Equal(text.Replace("1e-3", "0.001"), ConwayNotation.Compose(tokens));
    }

    [Fact]
    public void TokensKeepArgumentsInvariantAndFallBackToDefaults()
    {
      CultureInfo culture = CultureInfo.CurrentCulture;
      try
      {
        // German culture writes decimals with a comma, so reading "0.25" or writing "0.5" must not
        // use the current culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        List<ConwayToken> tokens = ConwayNotation.Tokenize(" t(0.25) k");
        Assert.Equal(new[] { 't', 'k' }, tokens.Select(t => t.Symbol));
        // Arg returns the default when the token has no argument at that index.
        Assert.Equal(0.25, tokens[0].Arg(0, 7));
        Assert.Equal(7, tokens[0].Arg(1, 7));
        Assert.Equal(7, tokens[1].Arg(0, 7));
        Assert.Empty(tokens[1].Args);
        Assert.Equal("h(0.5,0.025)", ConwayNotation.Compose(new List<ConwayToken> { new ConwayToken('h', new[] { 0.5, 0.025 }) }));
      }
      finally
      {
        CultureInfo.CurrentCulture = culture;
      }
    }

    [Theory]
    [InlineData("", "")]
    [InlineData("h(0.25,0.025)ee", "")]
    [InlineData("k(-0.5,5)", "")]
    [InlineData("q", "'q' is not a supported")]
    [InlineData("hdh", "only once")]
    [InlineData("d(1)", "no arguments")]
    [InlineData("t(0.2,1)", "one argument")]
    [InlineData("k(x)", "is not a list of numbers")]
    [InlineData("t(0.2", "is not a list of numbers")]
    [InlineData("t(NaN)", "is not a list of numbers")]
    [InlineData("t(0.7)", "from 0 to 0.5")]
    [InlineData("k(0.1,3.5)", "whole number")]
    public void ValidationNamesTheFault(string text, string reason)
    {
      // The string and token-list overloads must agree on success and give the same reason.
      Assert.Equal(reason == "", ConwayNotation.TryValidateOperators(text, out string why));
      Assert.Equal(reason == "", ConwayNotation.TryValidateOperators(ConwayNotation.Tokenize(text), out string same));
      Assert.Equal(why, same);
      if (reason != "")
      {
        Assert.Contains(reason, why);
        // Evaluate throws an ArgumentException whose message is exactly the validation reason.
        Assert.Equal(why, Assert.Throws<ArgumentException>(() => ConwayNotation.Evaluate(Seed("T"), text)).Message);
      }
    }

    [Fact]
    public void RegistryListsSingleUseHollowAndItsParameters()
    {
      // The registry's order is fixed; exactly one operator is single use, and at least one
      // parameter is an integer.
      Assert.Equal("daktjeombgsrnzpcwh", string.Concat(ConwayRegistry.Operators.Select(o => o.Symbol)));
      Assert.True(ConwayRegistry.TryGet('h', out ConwayOperatorInfo hollow));
      Assert.True(hollow.SingleUse);
      Assert.Equal(new[] { "Inset", "Thickness" }, hollow.Parameters.Select(p => p.Name));
      Assert.Single(ConwayRegistry.Operators, o => o.SingleUse);
      Assert.Contains(ConwayRegistry.Operators, o => o.Parameters.Any(p => p.IsInteger));
      Assert.False(ConwayRegistry.TryGet('x', out _));
    }
  }
}
