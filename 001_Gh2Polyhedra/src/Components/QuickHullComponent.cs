/*
 * Computes the convex hull of a point list, returning it as a mesh and as boundary curves. Process
 * reads the points as a twig and returns silently when reading fails or fewer than three points
 * arrive. The points go to PolyhedraUtils.MeshFromConvexHull, which returns the mesh and hands the
 * face polylines back through an out parameter. If either result is null the run ends with an
 * error. Otherwise each polyline becomes a PolylineCurve.
 */
using System.Linq;
using GrasshopperIO;
using Grasshopper2.Components;
using Grasshopper2.Parameters;
using Grasshopper2.UI;
using Grasshopper2.UI.Icon;
using Grasshopper2.UI.Icon.Vector;
using PolyhedraCommon;

namespace Gh2Polyhedra.Components
{
  /// <summary>
  /// QuickHull component.
  /// </summary>
  [IoId("9d958310-9081-4a14-82b4-fec63f9b70fc")]
  [Author("Sam Tinker")]
  public sealed class QuickHullComponent : Component
  {
    public QuickHullComponent()
      : base(new Nomen("QuickHull", "Calculate a convex hull using the QuickHull algorithm", "Mesh", "Polyhedron"))
    { }

    /// <summary>
    /// Restores the component from saved data through the reader.
    /// </summary>
    public QuickHullComponent(IReader reader)
      : base(reader)
    { }

    protected override void AddInputs(InputAdder inputs)
    {
      // Points come in as a whole twig, since the hull needs every point at once.
      inputs.AddPoint("Points", "P", "List of points", Access.Twig, Requirement.MayBeMissing);
    }

    protected override void AddOutputs(OutputAdder outputs)
    {
      outputs.AddCurve("Curves", "C", "Resulting boundary curves", Access.Twig);
      outputs.AddMesh("Mesh", "M", "Resulting mesh");
    }


    protected override void Process(IDataAccess access)
    {
      // A failed read ends the run without any error message.
      if (!access.GetItemArray(0, out Rhino.Geometry.Point3d[] points)) return;

      // Two or fewer points produce no output and no error.
      if (points is null || points.Length < 3)
        return;

      var hull = PolyhedraCommon.PolyhedraUtils.MeshFromConvexHull(
        points, out var lines);

      // Both results must be present, so a mesh without its polylines is also reported as a
      // failure.
      if (hull is null || lines is null)
      {
        access.AddError("Error calculating convex hull", "The convex hull could not be created.");
        return;
      }

      var curves = lines.Select(pline => new Rhino.Geometry.PolylineCurve(pline)).ToArray();
      access.SetTwig(0, curves);
      access.SetItem(1, hull);
    }

    protected override IIcon IconInternal => CreateVectorIcon();

    private static IIcon CreateVectorIcon()
    {
      var b = new Builder(24);
      IconArt.Coin(b, IconArt.SunPale, 1.6f);

      using (b.WithEdge(IconArt.Teal, 1.2f))
      {
        // The first and last pairs repeat (12, 4), which closes the five-sided hull outline.
        b.Polyline(new double[] { 12, 4, 18.5, 9, 16, 18, 7.5, 18.5, 5.5, 9, 12, 4 });
      }
      using (b.WithFill(IconArt.Teal))
      {
        // The first five pairs are the outline's corners; the last three are interior points,
        // showing points inside the hull.
        var hull = new double[] { 12, 4, 18.5, 9, 16, 18, 7.5, 18.5, 5.5, 9, 11, 10.5, 14, 13.5, 9, 14 };
        for (int i = 0; i < hull.Length; i += 2)
          b.Circle(hull[i], hull[i + 1], 1.2);
      }
      return new VectorIcon(b);
    }
  }
}
