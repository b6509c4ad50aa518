/*
 * Defines the catalogue categories as abstract Polyhedron subclasses that fix only the Category
 * string. Declares the Platonic, Archimedean, Catalan, prism and antiprism entries with their
 * catalogue attributes. Most entries take their corners from the embedded data by display name.
 * Catalan entries instead build their Archimedean partner and turn each of its face planes into a
 * corner by reciprocation. Create then rescales those points to unit radius and takes their convex
 * hull.
 */
using System.Collections.Generic;
using System.Linq;
using PolyhedraCommon.Extensions;
using Rhino.Geometry;

namespace PolyhedraCommon.Library
{
  public abstract class PlatonicSolid : Polyhedron
  {
    /// <summary>
    /// This string is the grouping PolyhedronTable shows. Because the table sorts it ordinally, it
    /// also sets the order of categories after "All".
    /// </summary>
    public override string Category => "Platonic Solids";
  }

  public abstract class ArchimedeanSolid : Polyhedron
  {
    public override string Category => "Archimedean Solids";
  }

  public abstract class PrismAntiprism : Polyhedron
  {
    public override string Category => "Prisms Antiprisms";
  }

  public abstract class JohnsonSolid : Polyhedron
  {
    public override string Category => "Johnson Solids";
  }

  /// <summary>
  /// The dual of the Archimedean solid T by polar reciprocation about the origin: each face plane
  /// n·x = d of T becomes the corner n / d.
  /// </summary>
  public abstract class CatalanSolid<T> : Polyhedron where T : Polyhedron, new()
  {
    public override string Category => "Catalan Solids";

    /// <summary>
    /// Each call builds a fresh T, so the dual costs a full hull of T plus a hull of the result. If
    /// T cannot be built, this returns null, which makes Create return false.
    /// </summary>
    protected override IEnumerable<Point3d> GetCorners()
    {
      var solid = new T();
      if (!solid.Create())
      {
        return null;
      }
      return solid.Faces.Select(face =>
      {
        var normal = face.FaceNormal();
        // Take the cuboctahedron at unit radius. The square face on x = 0.7071 gives the corner
        // (1.414, 0, 0). The triangle with normal (1,1,1)/√3 at distance 0.8165 gives (0.707,
        // 0.707, 0.707), which is 1.2247 from the origin. Create then divides every corner by
        // 1.414, the farthest distance. The normal's length and sign cancel in the division, so
        // the face's winding does not matter.
        return Point3d.Origin + normal / (normal * (face[0] - Point3d.Origin));
      }).ToArray();
    }
  }

  [Polyhedron("Tetrahedron", "T", 4, 4)] public class Tetrahedron : PlatonicSolid { }
  /// <summary>
  /// The cube's 8 corners give 12 hull triangles, merged in pairs into the 6 squares counted here.
  /// </summary>
  [Polyhedron("Cube", "C", 8, 6)] public class Cube : PlatonicSolid { }
  [Polyhedron("Octahedron", "O", 6, 8)] public class Octahedron : PlatonicSolid { }
  [Polyhedron("Dodecahedron", "D", 20, 12)] public class Dodecahedron : PlatonicSolid { }
  [Polyhedron("Icosahedron", "I", 12, 20)] public class Icosahedron : PlatonicSolid { }

  [Polyhedron("Truncated Tetrahedron", "tT", 12, 8)] public class TruncatedTetrahedron : ArchimedeanSolid { }
  [Polyhedron("Cuboctahedron", "aC", 12, 14)] public class Cuboctahedron : ArchimedeanSolid { }
  [Polyhedron("Truncated Cube", "tC", 24, 14)] public class TruncatedCube : ArchimedeanSolid { }
  [Polyhedron("Truncated Octahedron", "tO", 24, 14)] public class TruncatedOctahedron : ArchimedeanSolid { }
  [Polyhedron("Rhombicuboctahedron", "eC", 24, 26)] public class Rhombicuboctahedron : ArchimedeanSolid { }
  [Polyhedron("Truncated Cuboctahedron", "bC", 48, 26)] public class TruncatedCuboctahedron : ArchimedeanSolid { }
  [Polyhedron("Snub Cube", "sC", 24, 38)] public class SnubCube : ArchimedeanSolid { }
  [Polyhedron("Icosidodecahedron", "aD", 30, 32)] public class Icosidodecahedron : ArchimedeanSolid { }
  [Polyhedron("Truncated Dodecahedron", "tD", 60, 32)] public class TruncatedDodecahedron : ArchimedeanSolid { }
  [Polyhedron("Truncated Icosahedron", "tI", 60, 32)] public class TruncatedIcosahedron : ArchimedeanSolid { }
  [Polyhedron("Rhombicosidodecahedron", "eD", 60, 62)] public class Rhombicosidodecahedron : ArchimedeanSolid { }
  [Polyhedron("Truncated Icosidodecahedron", "bD", 120, 62)] public class TruncatedIcosidodecahedron : ArchimedeanSolid { }
  [Polyhedron("Snub Dodecahedron", "sD", 60, 92)] public class SnubDodecahedron : ArchimedeanSolid { }

  /// <summary>
  /// GetCorners makes one corner per face of T, so each Catalan entry's corner count equals its T's
  /// face count. For example, the truncated tetrahedron's 8 faces give 8 corners.
  /// </summary>
  [Polyhedron("Triakis Tetrahedron", "kT", 8, 12)] public class TriakisTetrahedron : CatalanSolid<TruncatedTetrahedron> { }
  [Polyhedron("Rhombic Dodecahedron", "jC", 14, 12)] public class RhombicDodecahedron : CatalanSolid<Cuboctahedron> { }
  [Polyhedron("Triakis Octahedron", "kO", 14, 24)] public class TriakisOctahedron : CatalanSolid<TruncatedCube> { }
  [Polyhedron("Tetrakis Hexahedron", "kC", 14, 24)] public class TetrakisHexahedron : CatalanSolid<TruncatedOctahedron> { }
  [Polyhedron("Deltoidal Icositetrahedron", "oC", 26, 24)] public class DeltoidalIcositetrahedron : CatalanSolid<Rhombicuboctahedron> { }
  [Polyhedron("Disdyakis Dodecahedron", "mC", 26, 48)] public class DisdyakisDodecahedron : CatalanSolid<TruncatedCuboctahedron> { }
  [Polyhedron("Pentagonal Icositetrahedron", "gC", 38, 24)] public class PentagonalIcositetrahedron : CatalanSolid<SnubCube> { }
  [Polyhedron("Rhombic Triacontahedron", "jD", 32, 30)] public class RhombicTriacontahedron : CatalanSolid<Icosidodecahedron> { }
  [Polyhedron("Triakis Icosahedron", "kI", 32, 60)] public class TriakisIcosahedron : CatalanSolid<TruncatedDodecahedron> { }
  [Polyhedron("Pentakis Dodecahedron", "kD", 32, 60)] public class PentakisDodecahedron : CatalanSolid<TruncatedIcosahedron> { }
  [Polyhedron("Deltoidal Hexecontahedron", "oD", 62, 60)] public class DeltoidalHexecontahedron : CatalanSolid<Rhombicosidodecahedron> { }
  [Polyhedron("Disdyakis Triacontahedron", "mD", 62, 120)] public class DisdyakisTriacontahedron : CatalanSolid<TruncatedIcosidodecahedron> { }
  [Polyhedron("Pentagonal Hexecontahedron", "gD", 92, 60)] public class PentagonalHexecontahedron : CatalanSolid<SnubDodecahedron> { }

  [Polyhedron("Triangular Prism", "P3", 6, 5)] public class TriangularPrism : PrismAntiprism { }
  [Polyhedron("Pentagonal Prism", "P5", 10, 7)] public class PentagonalPrism : PrismAntiprism { }
  [Polyhedron("Hexagonal Prism", "P6", 12, 8)] public class HexagonalPrism : PrismAntiprism { }
  [Polyhedron("Octagonal Prism", "P8", 16, 10)] public class OctagonalPrism : PrismAntiprism { }
  [Polyhedron("Decagonal Prism", "P10", 20, 12)] public class DecagonalPrism : PrismAntiprism { }
  /// <summary>
  /// For A4, the 8 corners give 8 triangles and 2 squares, 10 faces in all. MergeCoplanar joins
  /// each square from two hull triangles.
  /// </summary>
  [Polyhedron("Square Antiprism", "A4", 8, 10)] public class SquareAntiprism : PrismAntiprism { }
  [Polyhedron("Pentagonal Antiprism", "A5", 10, 12)] public class PentagonalAntiprism : PrismAntiprism { }
  [Polyhedron("Hexagonal Antiprism", "A6", 12, 14)] public class HexagonalAntiprism : PrismAntiprism { }
  [Polyhedron("Octagonal Antiprism", "A8", 16, 18)] public class OctagonalAntiprism : PrismAntiprism { }
  [Polyhedron("Decagonal Antiprism", "A10", 20, 22)] public class DecagonalAntiprism : PrismAntiprism { }
}
