/*
 * Builds a geodesic dome or sphere mesh from one of several base polyhedra, subdivided to a chosen
 * frequency and cut to a fraction of its height, then moves it onto a plane at a scale. Process
 * reads the inputs by registration index and rejects each out-of-range value with an error before
 * building. The output stays unset whenever a check or GeodesicDome.Create fails.
 */
using Grasshopper2.Components;
using Grasshopper2.Parameters;
using Grasshopper2.UI;
using Grasshopper2.UI.Icon;
using Grasshopper2.UI.Icon.Vector;
using GrasshopperIO;
using PolyhedraCommon.Geometry;
using Rhino.Geometry;
using Grasshopper2Access = Grasshopper2.Parameters.Access;

namespace Gh2Polyhedra.Components
{
  /// <summary>
  /// Creates a geodesic dome mesh from a base polyhedron.
  /// </summary>
  [IoId("c298acda-8c40-41b5-93d4-c3b069762f94")]
  [Author("Dale Lanvanex")]
  public sealed class GeodesicDomeComponent : Component
  {
    /// <inheritdoc/>
    public GeodesicDomeComponent()
      : base(new Nomen("Dome", "Create a geodesic dome or sphere from a base polyhedron", "Mesh", "Polyhedron", 0, Rank.WIPPrimary))
    { }

    /// <inheritdoc/>
    public GeodesicDomeComponent(IReader reader)
      : base(reader)
    { }

    /// <inheritdoc/>
    protected override void AddInputs(InputAdder inputs)
    {
      inputs.AddPlane("Plane", "P", "Plane of geodesic dome", Grasshopper2Access.Item, Requirement.NotRecommended)
        .Set(Plane.WorldXY);
      inputs.AddNumber("Scale", "S", "Scale of geodesic dome", Grasshopper2Access.Item, Requirement.NotRecommended)
        .Set(1.0);
      // Shape arrives as a plain integer and is cast to GeodesicBaseShape in Process, so its
      // values must match that enum's members.
      inputs.AddInteger("Shape", "B", "Base polyhedron: 0=Icosahedron, 1=Octahedron, 2=Cube, 3=Cuboctahedron, 4=Truncated Octahedron, 5=Rhombicuboctahedron", Grasshopper2Access.Item, Requirement.NotRecommended)
        .Set(0);
      inputs.AddInteger("Frequency", "F", "Subdivision frequency (nV)", Grasshopper2Access.Item, Requirement.NotRecommended)
        .Set(4);
      inputs.AddNumber("Portion", "T", "Fraction of the sphere height to keep (0.5 = hemisphere, 1.0 = full sphere)", Grasshopper2Access.Item, Requirement.NotRecommended)
        .Set(0.5);
    }

    /// <inheritdoc/>
    protected override void AddOutputs(OutputAdder outputs)
    {
      outputs.AddMesh("Mesh", "M", "Resulting mesh", Grasshopper2Access.Item);
    }

    /// <inheritdoc/>
    protected override void Process(IDataAccess access)
    {
      access.GetItem(0, out Plane plane);
      access.GetItem(1, out double scale);
      access.GetItem(2, out int shape);
      access.GetItem(3, out int frequency);
      access.GetItem(4, out double portion);

      if (!plane.IsValid)
      {
        access.AddError("Plane is invalid", "The input plane is not valid.");
        return;
      }
      if (scale <= 0.0)
      {
        access.AddError("Scale must be bigger than zero", "The scale value must be greater than zero.");
        return;
      }
      // Enum.IsDefined accepts only integers that name a defined GeodesicBaseShape member, which
      // keeps the later cast from producing an undefined value.
      if (!System.Enum.IsDefined(typeof(GeodesicBaseShape), shape))
      {
        access.AddError("Shape is out of range", "Shape must be from 0 to 5.");
        return;
      }
      // The upper limit comes from GeodesicDome.MaximumFrequency. Both bounds are inclusive, so 1
      // and the maximum are both accepted.
      if (frequency < 1 || frequency > GeodesicDome.MaximumFrequency)
      {
        access.AddError("Frequency is out of range", $"Frequency must be from 1 to {GeodesicDome.MaximumFrequency}.");
        return;
      }
      // Portion must lie in (0, 1]: zero would keep nothing and is rejected, while exactly 1 is
      // allowed.
      if (portion <= 0.0 || portion > 1.0)
      {
        access.AddError("Portion is out of range", "Portion must be greater than zero and not greater than one.");
        return;
      }

      // A null result from Create is reported as an error rather than passed on.
      Mesh result = GeodesicDome.Create((GeodesicBaseShape)shape, frequency, portion);
      if (result is null)
      {
        access.AddError("Error calculating geodesic dome", "The geodesic dome could not be created.");
        return;
      }

      Transform toPlane = Transform.PlaneToPlane(Plane.WorldXY, plane);
      // Scale is about the target plane origin, so it must multiply after the plane-to-plane map,
      // which the product order below ensures.
      Transform scaling = Transform.Scale(plane, scale, scale, scale);
      result.Transform(scaling * toPlane);

      access.SetItem(0, result);
    }

    /// <inheritdoc/>
    protected override IIcon IconInternal => CreateVectorIcon();

    private static IIcon CreateVectorIcon()
    {
      Builder builder = new Builder(24);
      IconArt.Coin(builder, IconArt.SunPale);

      using (builder.WithEdge(IconArt.Teal, 1f))
      {
        // Dome silhouette: upper arc from (4,16) to (20,16) plus ground line
        double[] coords = new double[26];
        // Thirteen arc points fill all 26 slots, with the angle running from pi to two pi in steps
        // of pi over 12. For example, i = 0 gives (4,16), i = 6 gives the apex (12,8) since the
        // sine is -1, and i = 12 gives (20,16).
        for (int i = 0; i <= 12; i++)
        {
          double a = System.Math.PI + i * System.Math.PI / 12.0;
          coords[2 * i] = IconArt.Cx + 8 * System.Math.Cos(a);
          coords[2 * i + 1] = 16 + 8 * System.Math.Sin(a);
        }
        builder.Polyline(coords);
        builder.Line(4, 16, 20, 16);
        // Three ribs rise from the ground line; the middle one ends at the arc's apex.
        builder.Line(12, 16, 12, 8);
        builder.Line(7, 16, 10, 9.2);
        builder.Line(17, 16, 14, 9.2);
      }

      return new VectorIcon(builder);
    }
  }
}
