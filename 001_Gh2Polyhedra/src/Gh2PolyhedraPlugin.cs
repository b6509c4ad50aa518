using Eto.Drawing;
using Grasshopper2.Framework;
using Grasshopper2.UI.Icon;
using Grasshopper2.UI.Icon.Vector;

namespace Gh2Polyhedra
{
  /// <summary>
  /// Gh2Polyhedra plug-in main class definition file.
  /// </summary>
  public sealed class Gh2PolyhedraPlugin : Plugin
  {
    /// <inheritdoc />
    public Gh2PolyhedraPlugin()
    {
      // The getter-only Icon is assigned once here, so the vector drawing is built a single time
      // per plug-in instance rather than on every read.
      Icon = CreateIcon();
    }

    /// <summary>
    /// Builds the plug-in icon from ten filled and outlined triangles.
    /// </summary>
    private static IIcon CreateIcon()
    {
      // All coordinates below sit on this 24-unit grid; changing the size would require rescaling
      // every triangle.
      var builder = new Builder(24);

      // Each array is three x,y pairs; faces are drawn in order, so later triangles paint over
      // earlier ones where they overlap.
      Face(builder, new double[] { 3.64, 4.66, 2.73, 13.88, 3.02, 15.58 }, new Eto.Drawing.Color(0.472f, 0.277f, 0.728f, 1f));
      Face(builder, new double[] { 21.27, 10.12, 20.98, 8.42, 14.92, 1.29 }, new Eto.Drawing.Color(0.28f, 0.736f, 0.336f, 1f));
      Face(builder, new double[] { 9.08, 22.71, 20.36, 19.34, 13.92, 18.96 }, new Eto.Drawing.Color(0.77f, 0.423f, 0.293f, 1f));
      Face(builder, new double[] { 3.02, 15.58, 9.08, 22.71, 13.92, 18.96 }, new Eto.Drawing.Color(0.83f, 0.315f, 0.531f, 1f));
      Face(builder, new double[] { 10.55, 7.8, 14.92, 1.29, 3.64, 4.66 }, new Eto.Drawing.Color(0.316f, 0.684f, 0.832f, 1f));
      Face(builder, new double[] { 13.92, 18.96, 20.36, 19.34, 21.27, 10.12 }, new Eto.Drawing.Color(0.834f, 0.813f, 0.317f, 1f));
      // The last four faces share the vertex (10.55, 7.8), so moving it means editing every array
      // that repeats it.
      Face(builder, new double[] { 10.55, 7.8, 3.64, 4.66, 3.02, 15.58 }, new Eto.Drawing.Color(0.393f, 0.33f, 0.868f, 1f));
      Face(builder, new double[] { 10.55, 7.8, 21.27, 10.12, 14.92, 1.29 }, new Eto.Drawing.Color(0.332f, 0.873f, 0.579f, 1f));
      Face(builder, new double[] { 10.55, 7.8, 3.02, 15.58, 13.92, 18.96 }, new Eto.Drawing.Color(0.931f, 0.354f, 0.866f, 1f));
      Face(builder, new double[] { 10.55, 7.8, 13.92, 18.96, 21.27, 10.12 }, new Eto.Drawing.Color(0.694f, 0.934f, 0.355f, 1f));

      return new VectorIcon(builder);
    }

    /// <summary>
    /// Draws one triangular face of the icon: a fill of the given
    /// triangle's vertices, outlined with a thin neutral edge.
    /// </summary>
    private static void Face(Builder builder, double[] triangle, Eto.Drawing.Color fill)
    {
      // Fill and edge scopes are nested so both apply to the same closed polyline and are released
      // together when drawing ends.
      using (builder.WithFill(fill))
      using (builder.WithEdge(s_edge, 0.4f))
      {
        IconArt.ClosedPolyline(builder, triangle);
      }
    }

    /// <inheritdoc />
    public override IIcon Icon { get; }

    /// <inheritdoc />
    public override string Author => "Dale Lanvanex";

    /// <inheritdoc />
    public sealed override string Copyright => $"Copyright © 2013-{System.DateTime.UtcNow.Year}, Dale Lanvanex";

    /// <inheritdoc />
    public override string Contact => "https://github.com/melroto";

    /// <inheritdoc />
    public override string Website => "https://github.com/melroto";

    /// <inheritdoc />
    public sealed override string LicenceDescription => DefaultLicence;

    /// <inheritdoc />
    public sealed override string LicenceAgreement => "MIT";

    /// <summary>Thin neutral edge stroked around every face of the icon.</summary>
    private static readonly Eto.Drawing.Color s_edge = new Eto.Drawing.Color(0.15f, 0.16f, 0.18f, 1f);
  }
}
