/*
 * Builds a polar zonohedron from a plane, a generator count, a pitch angle and an edge length, and
 * returns its faces as curves and as one mesh. Process checks each input and stops with an error
 * on the first failure. Valid values go to PolarZonohedron.Create, which yields closed polylines,
 * or null when it fails. Those polylines are turned into curves and a mesh using the same document
 * tolerance, so both outputs describe the same faces. The icon is drawn separately.
 */
using GrasshopperIO;
using Grasshopper2.Components;
using Grasshopper2.Parameters;
using Grasshopper2.UI;
using Grasshopper2.UI.Icon;
using Grasshopper2.UI.Icon.Vector;
using PolyhedraCommon;
using PolyhedraCommon.Geometry;
using Rhino.Geometry;

namespace Gh2Polyhedra.Components
{
  /// <summary>
  /// Polar zonohedron component.
  /// </summary>
  [IoId("e8992d38-4a6f-4f58-b1a2-3e146f36e37b")]
  [Author("Sam Tinker")]
  public sealed class PolarZonohedronComponent : Component
  {
    public PolarZonohedronComponent()
      : base(new Nomen("Zonohedron", "Create a polar zonohedron", "Mesh", "Polyhedron"))
    { }

    /// <summary>
    /// Restores the component from a reader instead of a new Nomen.
    /// </summary>
    public PolarZonohedronComponent(IReader reader)
      : base(reader)
    { }

    protected override void AddInputs(InputAdder inputs)
    {
      inputs.AddPlane("Plane", "P", "Origin of polar zonohedron", Access.Item, Requirement.MayBeMissing)
        .Set(Plane.WorldXY);
      inputs.AddInteger("Frequency", "S", "The number of vector generators", Access.Item, Requirement.MayBeMissing)
        .Set(8);
      // The default pitch is atan(√2 / 2), about 0.6155 radians.
      double pitch = System.Math.Atan(System.Math.Sqrt(2) / 2);
      inputs.AddNumber("Pitch", "D", "The angle, in radians, between each of the vectors and the horizontal plane", Access.Item, Requirement.MayBeMissing)
        .Set(pitch);
      inputs.AddNumber("Length", "L", "The edge length of the polar zonohedron", Access.Item, Requirement.MayBeMissing)
        .Set(1);
    }

    protected override void AddOutputs(OutputAdder outputs)
    {
      // Curves go out as a twig, one per face polyline, while the mesh is a single item.
      outputs.AddCurve("Curves", "C", "Resulting boundary curves", Access.Twig);
      outputs.AddMesh("Mesh", "M", "Resulting mesh");
    }

    protected override void Process(IDataAccess access)
    {
      access.GetItem(0, out Plane plane);
      access.GetItem(1, out int frequency);
      access.GetItem(2, out double pitch);
      access.GetItem(3, out double length);

      if (!plane.IsValid)
      {
        access.AddError("Plane is invalid", "The input plane is not valid.");
        return;
      }
      // Three generators is the smallest count accepted; 2 or fewer are rejected.
      if (frequency < 3)
      {
        access.AddError("Frequency must be bigger than three", "The frequency value must be greater than three.");
        return;
      }
      // Together with the next check this limits pitch to the range from 0 inclusive to π / 2
      // exclusive, so 0 is accepted and a vertical pitch is not.
      if (pitch < 0)
      {
        access.AddError("Pitch must be bigger than zero", "The pitch value must be greater than zero.");
        return;
      }
      if (pitch >= System.Math.PI / 2)
      {
        access.AddError("Pitch is too large", $"Pitch must be less than {System.Math.PI / 2}.");
        return;
      }
      if (length <= 0)
      {
        access.AddError("Length must be bigger than zero", "The length value must be greater than zero.");
        return;
      }

      var lines = PolarZonohedron.Create(plane, frequency, pitch, length);
      if (lines is null)
      {
        access.AddError("Error calculating polar zonohedron", "The polar zonohedron could not be created.");
        return;
      }

      // The tolerance is read once and shared so that the curves and mesh built from the same
      // polylines agree.
      var tolerance = Gh2PolyhedraUtils.DocumentTolerance();
      var curves = PolyhedraCommon.PolyhedraUtils.CurvesFromClosedPolylines(lines, tolerance);
      var mesh = PolyhedraCommon.PolyhedraUtils.MeshFromClosedPolylines(lines, tolerance);
      access.SetTwig(0, curves);
      access.SetItem(1, mesh);
    }

    protected override IIcon IconInternal => CreateVectorIcon();

    private static IIcon CreateVectorIcon()
    {
      var b = new Builder(24);
      IconArt.Coin(b, IconArt.SunPale, 1.6f);

      // Polygon returns flat x, y pairs, so the indices 0, 4 and 8 used below are the x values of
      // vertices 0, 2 and 4.
      var v = IconArt.Polygon(6, 7.5, -90);
      using (b.WithEdge(IconArt.Teal, 1f))
      {
        IconArt.ClosedPolyline(b, v);
        // Spokes go to every other hexagon vertex, so the outline reads as a cube-like solid.
        b.Line(IconArt.Cx, IconArt.Cy, v[0], v[1]);
        b.Line(IconArt.Cx, IconArt.Cy, v[4], v[5]);
        b.Line(IconArt.Cx, IconArt.Cy, v[8], v[9]);
      }
      return new VectorIcon(b);
    }
  }
}
