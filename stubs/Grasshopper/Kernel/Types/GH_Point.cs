// Stand-in for Grasshopper, written for this project: Grasshopper can't be had here.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  /// <summary>
  /// A point as a point input hands it over.
  /// </summary>
  public class GH_Point
  {
    public GH_Point(Point3d value)
    {
      Value = value;
    }

    public Point3d Value { get; }
  }
}
