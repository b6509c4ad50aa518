using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace PolyhedraCommon.Geometry
{
  /// <summary>
  /// The smallest and largest of the per-pass largest point moves over some relaxation passes.
  /// </summary>
  public readonly struct MinMaxPair
  {
    public MinMaxPair(double minChange, double maxChange)
    {
      MinChange = minChange;
      MaxChange = maxChange;
    }

    public double MinChange { get; }
    public double MaxChange { get; }
  }

  /// <summary>
  /// Point charges on the unit sphere pushed apart by their mutual repulsion (inverse-square,
  /// moving along the sphere), which spreads them evenly.
  /// </summary>
  /// <remarks>
  /// The int of Relax and MinMax is a number of relaxation passes in both calling forms: Relax(200)
  /// runs 200 passes, and the commands' Relax(count) followed by MinMax(count) runs as many passes
  /// as there are points and then reads the largest move among those same passes.
  /// </remarks>
  public class MeshDiffuseSphere
  {
    /// <summary>
    /// Stop threshold used when no limit is given, in units of the mean point spacing.
    /// </summary>
    private const double DefaultLimit = 1e-4;

    private readonly Point3d[] m_points;
    private readonly List<double> m_passes = new List<double>();
    private double m_step;
    private double m_energy = double.PositiveInfinity;

    /// <summary>
    /// Count charges scattered by a random generator seeded with the count, so one count always
    /// gives the same points. With limit set, LimitThreshold is jiggle (the largest move below which
    /// relaxation may stop); without it jiggle is ignored and the threshold is a default share of
    /// the point spacing.
    /// </summary>
    public MeshDiffuseSphere(int count, double jiggle, bool limit)
    {
      var random = new Random(count);
      m_points = new Point3d[Math.Max(0, count)];
      for (int i = 0; i < m_points.Length; i++)
      {
        double z = 2.0 * random.NextDouble() - 1.0, azimuth = 2.0 * Math.PI * random.NextDouble();
        double r = Math.Sqrt(1.0 - z * z);
        m_points[i] = new Point3d(r * Math.Cos(azimuth), r * Math.Sin(azimuth), z);
      }
      double spacing = Math.Sqrt(4.0 * Math.PI / Math.Max(1, count));
      m_step = 0.1 * spacing * spacing * spacing;
      LimitThreshold = limit ? Math.Max(jiggle, 0.0) : DefaultLimit * spacing;
    }

    /// <summary>
    /// Largest move of a pass at or below which the points count as settled.
    /// </summary>
    public double LimitThreshold { get; }

    /// <summary>
    /// Runs the passes: each moves every point along the sphere by the repulsion on it times a step
    /// that grows while the energy falls and halves when it rises, so the moves die out. Returns the
    /// largest move of the last pass.
    /// </summary>
    public double Relax(int passes)
    {
      int n = m_points.Length;
      double spacing = Math.Sqrt(4.0 * Math.PI / Math.Max(1, n)), largest = 0.0;
      // Plain coordinate arrays keep the n² inner loop fast.
      var p = m_points.SelectMany(q => new[] { q.X, q.Y, q.Z }).ToArray();
      var f = new double[p.Length];
      for (int pass = 0; pass < passes && n > 1; pass++)
      {
        double energy = 0.0;
        Array.Clear(f);
        for (int i = 0; i < p.Length; i += 3)
        {
          for (int j = i + 3; j < p.Length; j += 3)
          {
            double dx = p[i] - p[j], dy = p[i + 1] - p[j + 1], dz = p[i + 2] - p[j + 2];
            double d = Math.Max(Math.Sqrt(dx * dx + dy * dy + dz * dz), 1e-12), w = 1.0 / (d * d * d);
            energy += 1.0 / d;
            f[i] += dx * w; f[i + 1] += dy * w; f[i + 2] += dz * w;
            f[j] -= dx * w; f[j + 1] -= dy * w; f[j + 2] -= dz * w;
          }
        }
        m_step *= energy > m_energy ? 0.5 : 1.1;
        m_energy = energy;
        largest = 0.0;
        for (int i = 0; i < p.Length; i += 3)
        {
          // The force along the sphere times the step, no move longer than a quarter spacing.
          var point = new Vector3d(p[i], p[i + 1], p[i + 2]);
          var force = new Vector3d(f[i], f[i + 1], f[i + 2]);
          var move = (force - point * (force * point)) * m_step;
          if (move.Length > 0.25 * spacing)
          {
            move *= 0.25 * spacing / move.Length;
          }
          var moved = point + move;
          moved.Unitize();
          largest = Math.Max(largest, (moved - point).Length);
          p[i] = moved.X; p[i + 1] = moved.Y; p[i + 2] = moved.Z;
        }
        m_passes.Add(largest);
      }
      for (int i = 0; i < n; i++)
      {
        m_points[i] = new Point3d(p[3 * i], p[3 * i + 1], p[3 * i + 2]);
      }
      return largest;
    }

    /// <summary>
    /// The smallest and largest of the per-pass largest moves over the last passes (all passes when
    /// fewer were run; zeros before any).
    /// </summary>
    public MinMaxPair MinMax(int passes)
    {
      var last = m_passes.Skip(Math.Max(0, m_passes.Count - Math.Max(1, passes))).DefaultIfEmpty(0.0).ToArray();
      return new MinMaxPair(last.Min(), last.Max());
    }

    /// <summary>
    /// A copy of the current points.
    /// </summary>
    public Point3d[] GetPoints()
    {
      return (Point3d[])m_points.Clone();
    }
  }
}
