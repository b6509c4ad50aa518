/*
 * Registers each Johnson solid as an empty Polyhedron subclass whose only content is its
 * PolyhedronAttribute: display name, J-number notation, vertex count and face count.
 * PolyhedronTable finds these classes by reflection and files them under the "Johnson Solids"
 * category, which they inherit from JohnsonSolid. When one is built, Polyhedron.GetCorners looks
 * up its corners in the embedded data by display name. Create scales them to unit radius and takes
 * their convex hull. The built solid then reports its vertex and face counts from the hull faces,
 * not from the attribute.
 */
namespace PolyhedraCommon.Library.JohnsonSolids
{
  /// <summary>
  /// The display name is the key into the embedded corner data, matched ignoring case. If it is
  /// renamed without a matching "= group: name" line, GetCorners returns null and Create returns
  /// false. The attribute is declared with Inherited = false, and the table checks for it without
  /// inheritance, so each class needs its own. The counts are 5 and 5: four triangles and the
  /// square base. MergeCoplanar joins the base's two hull triangles into one quad, so the built
  /// FaceCount is 5, not 6.
  /// </summary>
  [Polyhedron("Square Pyramid", "J1", 5, 5)] public class SquarePyramid : JohnsonSolid { }
  [Polyhedron("Pentagonal Pyramid", "J2", 6, 6)] public class PentagonalPyramid : JohnsonSolid { }
  /// <summary>
  /// FindByType matches the class name (for instance "TriangularCupola"), while FindByName matches
  /// the attribute's display name. Both ignore case and return the first match, so of two classes
  /// sharing a name, the later one is never found.
  /// </summary>
  [Polyhedron("Triangular Cupola", "J3", 9, 8)] public class TriangularCupola : JohnsonSolid { }
  [Polyhedron("Square Cupola", "J4", 12, 10)] public class SquareCupola : JohnsonSolid { }
  [Polyhedron("Pentagonal Cupola", "J5", 15, 12)] public class PentagonalCupola : JohnsonSolid { }
  /// <summary>
  /// The counts 20 and 17 satisfy Euler's formula V − E + F = 2 with 35 edges, which is a quick
  /// check when editing any entry here.
  /// </summary>
  [Polyhedron("Pentagonal Rotunda", "J6", 20, 17)] public class PentagonalRotunda : JohnsonSolid { }
  [Polyhedron("Elongated Triangular Pyramid", "J7", 7, 7)] public class ElongatedTriangularPyramid : JohnsonSolid { }
  [Polyhedron("Elongated Square Pyramid", "J8", 9, 9)] public class ElongatedSquarePyramid : JohnsonSolid { }
  [Polyhedron("Elongated Pentagonal Pyramid", "J9", 11, 11)] public class ElongatedPentagonalPyramid : JohnsonSolid { }
  /// <summary>
  /// The counts are 9 and 13: twelve triangles and one square, giving 20 edges (9 − 20 + 13 = 2).
  /// Each hull face adds one to FaceCount, whatever its number of sides.
  /// </summary>
  [Polyhedron("Gyroelongated Square Pyramid", "J10", 9, 13)] public class GyroelongatedSquarePyramid : JohnsonSolid { }
  [Polyhedron("Gyroelongated Pentagonal Pyramid", "J11", 11, 16)] public class GyroelongatedPentagonalPyramid : JohnsonSolid { }
  /// <summary>
  /// The triangles of a bipyramid meet across the equator at an angle, so none are merged, and the
  /// six faces here are six hull triangles.
  /// </summary>
  [Polyhedron("Triangular Bipyramid", "J12", 5, 6)] public class TriangularBipyramid : JohnsonSolid { }
  [Polyhedron("Pentagonal Bipyramid", "J13", 7, 10)] public class PentagonalBipyramid : JohnsonSolid { }
  [Polyhedron("Elongated Triangular Bipyramid", "J14", 8, 9)] public class ElongatedTriangularBipyramid : JohnsonSolid { }
  [Polyhedron("Elongated Square Bipyramid", "J15", 10, 12)] public class ElongatedSquareBipyramid : JohnsonSolid { }
  [Polyhedron("Elongated Pentagonal Bipyramid", "J16", 12, 15)] public class ElongatedPentagonalBipyramid : JohnsonSolid { }
  [Polyhedron("Gyroelongated Square Bipyramid", "J17", 10, 16)] public class GyroelongatedSquareBipyramid : JohnsonSolid { }
  [Polyhedron("Elongated Triangular Cupola", "J18", 15, 14)] public class ElongatedTriangularCupola : JohnsonSolid { }
  [Polyhedron("Elongated Square Cupola", "J19", 20, 18)] public class ElongatedSquareCupola : JohnsonSolid { }
  [Polyhedron("Elongated Pentagonal Cupola", "J20", 25, 22)] public class ElongatedPentagonalCupola : JohnsonSolid { }
  [Polyhedron("Elongated Pentagonal Rotunda", "J21", 30, 27)] public class ElongatedPentagonalRotunda : JohnsonSolid { }
  [Polyhedron("Gyroelongated Triangular Cupola", "J22", 15, 20)] public class GyroelongatedTriangularCupola : JohnsonSolid { }
  [Polyhedron("Gyroelongated Square Cupola", "J23", 20, 26)] public class GyroelongatedSquareCupola : JohnsonSolid { }
  [Polyhedron("Gyroelongated Pentagonal Cupola", "J24", 25, 32)] public class GyroelongatedPentagonalCupola : JohnsonSolid { }
  [Polyhedron("Gyroelongated Pentagonal Rotunda", "J25", 30, 37)] public class GyroelongatedPentagonalRotunda : JohnsonSolid { }
  /// <summary>
  /// The four squares come out as single faces only if both hull triangles of each lie within the
  /// merge tolerance of one plane. That tolerance is 1e-5 times the diagonal of the points'
  /// bounding box.
  /// </summary>
  [Polyhedron("Gyrobifastigium", "J26", 8, 8)] public class Gyrobifastigium : JohnsonSolid { }
  [Polyhedron("Triangular Orthobicupola", "J27", 12, 14)] public class TriangularOrthobicupola : JohnsonSolid { }
  [Polyhedron("Square Orthobicupola", "J28", 16, 18)] public class SquareOrthobicupola : JohnsonSolid { }
  /// <summary>
  /// Square Orthobicupola and Square Gyrobicupola share the counts 16 and 18. The table tells them
  /// apart only by type and name, and their shapes differ only through the corner data each name
  /// selects.
  /// </summary>
  [Polyhedron("Square Gyrobicupola", "J29", 16, 18)] public class SquareGyrobicupola : JohnsonSolid { }
  [Polyhedron("Pentagonal Orthobicupola", "J30", 20, 22)] public class PentagonalOrthobicupola : JohnsonSolid { }
  [Polyhedron("Pentagonal Gyrobicupola", "J31", 20, 22)] public class PentagonalGyrobicupola : JohnsonSolid { }
  [Polyhedron("Pentagonal Orthocupolarotunda", "J32", 25, 27)] public class PentagonalOrthocupolarotunda : JohnsonSolid { }
  [Polyhedron("Pentagonal Gyrocupolarotunda", "J33", 25, 27)] public class PentagonalGyrocupolarotunda : JohnsonSolid { }
  [Polyhedron("Pentagonal Orthobirotunda", "J34", 30, 32)] public class PentagonalOrthobirotunda : JohnsonSolid { }
  [Polyhedron("Elongated Triangular Orthobicupola", "J35", 18, 20)] public class ElongatedTriangularOrthobicupola : JohnsonSolid { }
  [Polyhedron("Elongated Triangular Gyrobicupola", "J36", 18, 20)] public class ElongatedTriangularGyrobicupola : JohnsonSolid { }
  [Polyhedron("Elongated Square Gyrobicupola", "J37", 24, 26)] public class ElongatedSquareGyrobicupola : JohnsonSolid { }
  [Polyhedron("Elongated Pentagonal Orthobicupola", "J38", 30, 32)] public class ElongatedPentagonalOrthobicupola : JohnsonSolid { }
  [Polyhedron("Elongated Pentagonal Gyrobicupola", "J39", 30, 32)] public class ElongatedPentagonalGyrobicupola : JohnsonSolid { }
  [Polyhedron("Elongated Pentagonal Orthocupolarotunda", "J40", 35, 37)] public class ElongatedPentagonalOrthocupolarotunda : JohnsonSolid { }
  [Polyhedron("Elongated Pentagonal Gyrocupolarotunda", "J41", 35, 37)] public class ElongatedPentagonalGyrocupolarotunda : JohnsonSolid { }
  [Polyhedron("Elongated Pentagonal Orthobirotunda", "J42", 40, 42)] public class ElongatedPentagonalOrthobirotunda : JohnsonSolid { }
  [Polyhedron("Elongated Pentagonal Gyrobirotunda", "J43", 40, 42)] public class ElongatedPentagonalGyrobirotunda : JohnsonSolid { }
  [Polyhedron("Gyroelongated Triangular Bicupola", "J44", 18, 26)] public class GyroelongatedTriangularBicupola : JohnsonSolid { }
  [Polyhedron("Gyroelongated Square Bicupola", "J45", 24, 34)] public class GyroelongatedSquareBicupola : JohnsonSolid { }
  [Polyhedron("Gyroelongated Pentagonal Bicupola", "J46", 30, 42)] public class GyroelongatedPentagonalBicupola : JohnsonSolid { }
  [Polyhedron("Gyroelongated Pentagonal Cupolarotunda", "J47", 35, 47)] public class GyroelongatedPentagonalCupolarotunda : JohnsonSolid { }
  [Polyhedron("Gyroelongated Pentagonal Birotunda", "J48", 40, 52)] public class GyroelongatedPentagonalBirotunda : JohnsonSolid { }
  /// <summary>
  /// Each augmentation replaces one square by four pyramid triangles. So the counts run 7/8, 8/11
  /// and 9/14, with one vertex and three faces more per pyramid.
  /// </summary>
  [Polyhedron("Augmented Triangular Prism", "J49", 7, 8)] public class AugmentedTriangularPrism : JohnsonSolid { }
  [Polyhedron("Biaugmented Triangular Prism", "J50", 8, 11)] public class BiaugmentedTriangularPrism : JohnsonSolid { }
  [Polyhedron("Triaugmented Triangular Prism", "J51", 9, 14)] public class TriaugmentedTriangularPrism : JohnsonSolid { }
  [Polyhedron("Augmented Pentagonal Prism", "J52", 11, 10)] public class AugmentedPentagonalPrism : JohnsonSolid { }
  [Polyhedron("Biaugmented Pentagonal Prism", "J53", 12, 13)] public class BiaugmentedPentagonalPrism : JohnsonSolid { }
  [Polyhedron("Augmented Hexagonal Prism", "J54", 13, 11)] public class AugmentedHexagonalPrism : JohnsonSolid { }
  /// <summary>
  /// The para and meta variants share their counts (14 and 14 here), so only the corner positions
  /// in the data set them apart.
  /// </summary>
  [Polyhedron("Parabiaugmented Hexagonal Prism", "J55", 14, 14)] public class ParabiaugmentedHexagonalPrism : JohnsonSolid { }
  [Polyhedron("Metabiaugmented Hexagonal Prism", "J56", 14, 14)] public class MetabiaugmentedHexagonalPrism : JohnsonSolid { }
  [Polyhedron("Triaugmented Hexagonal Prism", "J57", 15, 17)] public class TriaugmentedHexagonalPrism : JohnsonSolid { }
  [Polyhedron("Augmented Dodecahedron", "J58", 21, 16)] public class AugmentedDodecahedron : JohnsonSolid { }
  [Polyhedron("Parabiaugmented Dodecahedron", "J59", 22, 20)] public class ParabiaugmentedDodecahedron : JohnsonSolid { }
  [Polyhedron("Metabiaugmented Dodecahedron", "J60", 22, 20)] public class MetabiaugmentedDodecahedron : JohnsonSolid { }
  [Polyhedron("Triaugmented Dodecahedron", "J61", 23, 24)] public class TriaugmentedDodecahedron : JohnsonSolid { }
  /// <summary>
  /// No face list is stored for any entry, only corner points. The solid is the hull of those
  /// points, here 10 corners.
  /// </summary>
  [Polyhedron("Metabidiminished Icosahedron", "J62", 10, 12)] public class MetabidiminishedIcosahedron : JohnsonSolid { }
  [Polyhedron("Tridiminished Icosahedron", "J63", 9, 8)] public class TridiminishedIcosahedron : JohnsonSolid { }
  [Polyhedron("Augmented Tridiminished Icosahedron", "J64", 10, 10)] public class AugmentedTridiminishedIcosahedron : JohnsonSolid { }
  [Polyhedron("Augmented Truncated Tetrahedron", "J65", 15, 14)] public class AugmentedTruncatedTetrahedron : JohnsonSolid { }
  [Polyhedron("Augmented Truncated Cube", "J66", 28, 22)] public class AugmentedTruncatedCube : JohnsonSolid { }
  [Polyhedron("Biaugmented Truncated Cube", "J67", 32, 30)] public class BiaugmentedTruncatedCube : JohnsonSolid { }
  /// <summary>
  /// These entries, with 65 to 75 corners, go through the same incremental QuickHull. When the data
  /// holds exactly the solid's corners, each lies on the hull and counts once in VertexCount.
  /// </summary>
  [Polyhedron("Augmented Truncated Dodecahedron", "J68", 65, 42)] public class AugmentedTruncatedDodecahedron : JohnsonSolid { }
  [Polyhedron("Parabiaugmented Truncated Dodecahedron", "J69", 70, 52)] public class ParabiaugmentedTruncatedDodecahedron : JohnsonSolid { }
  [Polyhedron("Metabiaugmented Truncated Dodecahedron", "J70", 70, 52)] public class MetabiaugmentedTruncatedDodecahedron : JohnsonSolid { }
  [Polyhedron("Triaugmented Truncated Dodecahedron", "J71", 75, 62)] public class TriaugmentedTruncatedDodecahedron : JohnsonSolid { }
  /// <summary>
  /// The gyrate rhombicosidodecahedra keep the 60 corners and 62 faces of the Archimedean solid
  /// they come from. The entries differ only in corner data.
  /// </summary>
  [Polyhedron("Gyrate Rhombicosidodecahedron", "J72", 60, 62)] public class GyrateRhombicosidodecahedron : JohnsonSolid { }
  [Polyhedron("Parabigyrate Rhombicosidodecahedron", "J73", 60, 62)] public class ParabigyrateRhombicosidodecahedron : JohnsonSolid { }
  [Polyhedron("Metabigyrate Rhombicosidodecahedron", "J74", 60, 62)] public class MetabigyrateRhombicosidodecahedron : JohnsonSolid { }
  [Polyhedron("Trigyrate Rhombicosidodecahedron", "J75", 60, 62)] public class TrigyrateRhombicosidodecahedron : JohnsonSolid { }
  [Polyhedron("Diminished Rhombicosidodecahedron", "J76", 55, 52)] public class DiminishedRhombicosidodecahedron : JohnsonSolid { }
  [Polyhedron("Paragyrate Diminished Rhombicosidodecahedron", "J77", 55, 52)] public class ParagyrateDiminishedRhombicosidodecahedron : JohnsonSolid { }
  [Polyhedron("Metagyrate Diminished Rhombicosidodecahedron", "J78", 55, 52)] public class MetagyrateDiminishedRhombicosidodecahedron : JohnsonSolid { }
  [Polyhedron("Bigyrate Diminished Rhombicosidodecahedron", "J79", 55, 52)] public class BigyrateDiminishedRhombicosidodecahedron : JohnsonSolid { }
  [Polyhedron("Parabidiminished Rhombicosidodecahedron", "J80", 50, 42)] public class ParabidiminishedRhombicosidodecahedron : JohnsonSolid { }
  [Polyhedron("Metabidiminished Rhombicosidodecahedron", "J81", 50, 42)] public class MetabidiminishedRhombicosidodecahedron : JohnsonSolid { }
  [Polyhedron("Gyrate Bidiminished Rhombicosidodecahedron", "J82", 50, 42)] public class GyrateBidiminishedRhombicosidodecahedron : JohnsonSolid { }
  [Polyhedron("Tridiminished Rhombicosidodecahedron", "J83", 45, 32)] public class TridiminishedRhombicosidodecahedron : JohnsonSolid { }
  /// <summary>
  /// All twelve faces are triangles, so MeshFromClosedPolylines adds each one as a plain triangle
  /// with no n-gon.
  /// </summary>
  [Polyhedron("Snub Disphenoid", "J84", 8, 12)] public class SnubDisphenoid : JohnsonSolid { }
  [Polyhedron("Snub Square Antiprism", "J85", 16, 26)] public class SnubSquareAntiprism : JohnsonSolid { }
  [Polyhedron("Sphenocorona", "J86", 10, 14)] public class Sphenocorona : JohnsonSolid { }
  [Polyhedron("Augmented Sphenocorona", "J87", 11, 17)] public class AugmentedSphenocorona : JohnsonSolid { }
  [Polyhedron("Sphenomegacorona", "J88", 12, 18)] public class Sphenomegacorona : JohnsonSolid { }
  [Polyhedron("Hebesphenomegacorona", "J89", 14, 21)] public class Hebesphenomegacorona : JohnsonSolid { }
  [Polyhedron("Disphenocingulum", "J90", 16, 24)] public class Disphenocingulum : JohnsonSolid { }
  [Polyhedron("Bilunabirotunda", "J91", 14, 14)] public class Bilunabirotunda : JohnsonSolid { }
  /// <summary>
  /// This is the last of the entries J1 to J92. Within the Johnson Solids category the table orders
  /// them by metadata token. Sorting the notations as text would need a logical comparison such as
  /// PolyhedraUtils.StrCmpLogicalW, so that J9 comes before J10.
  /// </summary>
  [Polyhedron("Triangular Hebesphenorotunda", "J92", 18, 20)] public class TriangularHebesphenorotunda : JohnsonSolid { }
}
