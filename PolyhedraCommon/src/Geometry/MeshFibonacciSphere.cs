using System;
using Rhino.Geometry;

namespace PolyhedraCommon.Geometry
{
  /// <summary>
  /// Points of a Fibonacci lattice on the unit sphere: equal steps in height, each point turned a
  /// golden-ratio share of a full turn from the one before.
  /// </summary>
  public class MeshFibonacciSphere
  {
    public static readonly double GoldenRatio = (1.0 + Math.Sqrt(5.0)) / 2.0;

    private readonly int m_count;
    private readonly double m_offset;

    /// <summary>
    /// The lattice of count points with the polar offset that spaces them best for that count.
    /// </summary>
    public MeshFibonacciSphere(int count) : this(count, OptimalOffset(count))
    {
    }

    /// <summary>
    /// The lattice of count points with the given polar offset: the first and last points sit offset
    /// steps from the poles (0.5 the canonical lattice, 0 points on the poles).
    /// </summary>
    public MeshFibonacciSphere(int count, double offset)
    {
      m_count = Math.Max(0, count);
      m_offset = offset;
    }

    /// <summary>
    /// The count points, from the north pole down; none for a negative or non-finite offset.
    /// </summary>
    public Point3d[] GetPoints()
    {
      if (!(m_offset >= 0.0) || double.IsInfinity(m_offset))
      {
        return Array.Empty<Point3d>();
      }
      var points = new Point3d[m_count];
      for (int i = 0; i < m_count; i++)
      {
        double z = m_count == 1 ? 0.0 : 1.0 - 2.0 * (i + m_offset) / (m_count - 1 + 2.0 * m_offset);
        double r = Math.Sqrt(Math.Max(0.0, 1.0 - z * z));
        double azimuth = 2.0 * Math.PI * i / GoldenRatio;
        points[i] = new Point3d(r * Math.Cos(azimuth), r * Math.Sin(azimuth), z);
      }
      return points;
    }

    /// <summary>
    /// Offsets found to give the largest smallest distance between neighbours, by count range.
    /// </summary>
    private static double OptimalOffset(int count)
    {
      return count switch
      {
        < 24 => 0.33,
        < 177 => 1.33,
        < 890 => 3.33,
        < 11000 => 10.0,
        < 39000 => 27.0,
        < 600000 => 75.0,
        _ => 214.0
      };
    }
  }
}
