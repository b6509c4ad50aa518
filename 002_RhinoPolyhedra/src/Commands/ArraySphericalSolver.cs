/*
 * Computes placement planes for a spherical array around Center, with all angles in degrees and
 * polar 0 along +Z. Lattice mode steps radius, polar and azimuth evenly between their From and To
 * values. The other modes generate points on a unit sphere with a Fibonacci, relaxed diffuse or
 * icosphere pattern, keep those inside the polar and azimuth window, and place them at RadiusTo.
 * FrameAt turns each spherical coordinate into a plane whose axes follow Spin.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;
using PolyhedraCommon.Geometry;

namespace RhinoPolyhedra.Commands;

public class ArraySphericalSolver {
    /// <summary>
    /// In degrees. It is used to detect a full azimuth turn, poles, and the edges of the window.
    /// </summary>
    private const double AngleTolerance = 1.0e-6;

    public Point3d Center { get; set; } = Point3d.Origin;
    public double AzimuthFrom { get; set; }
    public double RadiusFrom { get; set; } = 10.0;
    public double RadiusTo { get; set; } = 10.0;
    public double AzimuthTo { get; set; } = 360.0;
    public double PolarFrom { get; set; }
    public double PolarTo { get; set; } = 180.0;

    public ArraySphericalMode Mode { get; set; }

    public int RadiusCount { get; set; } = 1;
    public int AzimuthCount { get; set; } = 12;
    public int PolarCount { get; set; } = 6;

    public ArraySphericalDistribution Distribution { get; set; }
    public int Count { get; set; } = 100;

    public ArraySphericalSpin Spin { get; set; }

    public Plane[] GetFrames() {
        var frames = new List<Plane>();

        if (Mode == ArraySphericalMode.Lattice) {
            AppendLatticeFrames(frames);
        } else {
            AppendEvenFrames(frames);
        }

        return frames.ToArray();
    }

    private void AppendLatticeFrames(List<Plane> frames) {
        if (RadiusCount < 1 || AzimuthCount < 1 || PolarCount < 1) {
            return;
        }

        // On a full turn the last azimuth would coincide with the first, so the closed divide
        // omits the end value. For example, 0 to 360 with 12 steps gives 0, 30, … 330.
        bool closedAzimuth = Math.Abs(Math.Abs(AzimuthTo - AzimuthFrom) - 360.0) < AngleTolerance;
        double[] radii = Divide(RadiusFrom, RadiusTo, RadiusCount, false);
        double[] azimuths = Divide(AzimuthFrom, AzimuthTo, AzimuthCount, closedAzimuth);
        double[] polars = Divide(PolarFrom, PolarTo, PolarCount, false);

        foreach (double radius in radii) {
            foreach (double polarDegrees in polars) {
                // At a pole every azimuth gives the same point, so only the first azimuth of that
                // ring is added.
                bool pole = IsPole(polarDegrees);
                foreach (double azimuthDegrees in azimuths) {
                    frames.Add(FrameAt(radius, azimuthDegrees, polarDegrees));

                    if (pole) {
                        break;
                    }
                }
            }
        }
    }

    private void AppendEvenFrames(List<Plane> frames) {
        if (Count < 1) {
            return;
        }

        Point3d[] points;

        switch (Distribution) {
        case ArraySphericalDistribution.Geodesic:
            points = GeodesicPoints(Count);
            break;
        case ArraySphericalDistribution.Diffuse:
            // Diffuse and Fibonacci counts are enlarged so that about Count points survive
            // clipping to the window. Geodesic only snaps Count to an icosphere vertex count, so
            // clipping can leave fewer points.
            points = DiffusePoints(SolveGeneratedCount(Count, DiffusePoints));
            break;
        default:
            points = FibonacciPoints(SolveGeneratedCount(Count, FibonacciPoints));
            break;
        }

        foreach (Point3d point in points) {
            if (!Contains(point)) {
                continue;
            }

            // The points are unit vectors, so acos(z) gives the polar angle and atan2(y, x) gives
            // an azimuth in -180..180.
            double polarDegrees = RhinoMath.ToDegrees(Math.Acos(Clamp(point.Z, -1.0, 1.0)));
            double azimuthDegrees = RhinoMath.ToDegrees(Math.Atan2(point.Y, point.X));
            frames.Add(FrameAt(RadiusTo, azimuthDegrees, polarDegrees));
        }
    }

    /// <summary>
    /// Tries generator counts from max(wanted, initial - 64) to initial + 256, where initial is
    /// wanted divided by the window's area fraction. It keeps the first count whose clipped total
    /// is nearest wanted and stops early on an exact match. Each try regenerates the whole point
    /// set, which can mean up to 321 runs. For example, wanted 100 on a hemisphere (fraction 0.5)
    /// gives initial 200 and tries 136..456.
    /// </summary>
    private int SolveGeneratedCount(int wanted, Func<int, Point3d[]> generator) {
        double fraction = RegionFraction();
        // An empty window or a full sphere needs no enlargement.
        if (fraction <= 0.0 || fraction >= 0.999999) {
            return wanted;
        }

        int initial = (int)Math.Ceiling(wanted / fraction);
        int best = initial;
        int bestDelta = int.MaxValue;

        int minimum = Math.Max(wanted, initial - 64);
        int maximum = initial + 256;

        for (int count = minimum; count <= maximum; count++) {
            int kept = 0;

            foreach (Point3d point in generator(count)) {
                if (Contains(point)) {
                    kept++;
                }
            }

            int delta = Math.Abs(kept - wanted);
            if (delta < bestDelta) {
                bestDelta = delta;
                best = count;

                if (0 == delta) {
                    break;
                }
            }
        }

        return best;
    }

    /// <summary>
    /// Returns the share of the unit sphere's area inside the window. The band between polar angles
    /// a and b covers (cos a - cos b) / 2, which is multiplied by the azimuth span over 360, capped
    /// at 1. For example, polar 0..90 with azimuth 0..180 gives 0.5 * 0.5 = 0.25.
    /// </summary>
    private double RegionFraction() {
        double minimumPolar = RhinoMath.ToRadians(Math.Min(PolarFrom, PolarTo));
        double maximumPolar = RhinoMath.ToRadians(Math.Max(PolarFrom, PolarTo));

        double polarFraction = (Math.Cos(minimumPolar) - Math.Cos(maximumPolar)) / 2.0;
        double azimuthFraction = Math.Min(1.0, Math.Abs(AzimuthTo - AzimuthFrom) / 360.0);

        return Math.Max(0.0, polarFraction) * azimuthFraction;
    }

    private bool Contains(Point3d point) {
        double polarDegrees = RhinoMath.ToDegrees(Math.Acos(Clamp(point.Z, -1.0, 1.0)));
        double minimumPolar = Math.Min(PolarFrom, PolarTo);
        double maximumPolar = Math.Max(PolarFrom, PolarTo);

        // The polar test is inclusive, widened by AngleTolerance.
        if (polarDegrees < minimumPolar - AngleTolerance || polarDegrees > maximumPolar + AngleTolerance) {
            return false;
        }

        double span = Math.Abs(AzimuthTo - AzimuthFrom);
        // Any span of 360 or more accepts every azimuth.
        if (span >= 360.0 - AngleTolerance) {
            return true;
        }

        double azimuthDegrees = RhinoMath.ToDegrees(Math.Atan2(point.Y, point.X));
        double minimumAzimuth = Math.Min(AzimuthFrom, AzimuthTo);

        // Measures the azimuth from the lower bound within 0..360, so windows that cross the
        // -180/180 seam still work. For example, with a window of 150..210 and a point at -170,
        // Wrap(-320) gives 40, which is at most 60, so the point is kept.
        return minimumAzimuth + Wrap(azimuthDegrees - minimumAzimuth, 360.0) <= minimumAzimuth + span + AngleTolerance;
    }

    /// <summary>
    /// Places the origin on the sphere of the given radius around Center. With Spin None it uses
    /// the world X and Y axes. With Pole the X axis points toward increasing polar angle, and
    /// otherwise it points east along the azimuth. Y is outward cross tangent, so the plane's
    /// normal points outward. If a vector cannot be unitized it falls back to the world axes.
    /// </summary>
    private Plane FrameAt(double radius, double azimuthDegrees, double polarDegrees) {
        double azimuth = RhinoMath.ToRadians(azimuthDegrees);
        double polar = RhinoMath.ToRadians(polarDegrees);

        double sinePolar = Math.Sin(polar);
        double cosinePolar = Math.Cos(polar);
        double sineAzimuth = Math.Sin(azimuth);
        double cosineAzimuth = Math.Cos(azimuth);

        Vector3d outward = new Vector3d(
            sinePolar * cosineAzimuth,
            sinePolar * sineAzimuth,
            cosinePolar);

        Point3d origin = Center + outward * radius;

        if (ArraySphericalSpin.None == Spin) {
            return new Plane(origin, Vector3d.XAxis, Vector3d.YAxis);
        }

        Vector3d tangent;

        if (ArraySphericalSpin.Pole == Spin) {
            tangent = new Vector3d(
                cosinePolar * cosineAzimuth,
                cosinePolar * sineAzimuth,
                -sinePolar);
        } else {
            tangent = new Vector3d(-sineAzimuth, cosineAzimuth, 0.0);
        }

        if (!tangent.Unitize()) {
            return new Plane(origin, Vector3d.XAxis, Vector3d.YAxis);
        }

        Vector3d bitangent = Vector3d.CrossProduct(outward, tangent);
        if (!bitangent.Unitize()) {
            return new Plane(origin, Vector3d.XAxis, Vector3d.YAxis);
        }

        return new Plane(origin, tangent, bitangent);
    }

    private static Point3d[] FibonacciPoints(int count) {
        var sphere = new MeshFibonacciSphere(count);
        return sphere.GetPoints();
    }

    private static Point3d[] DiffusePoints(int count) {
        var sphere = new MeshDiffuseSphere(count, 0.0, false);
        sphere.Relax(200);
        return sphere.GetPoints();
    }

    /// <summary>
    /// Chooses the icosphere level whose vertex count 10 * 4^i + 2 is nearest count, and a tie
    /// keeps the lower level. For example, count 100 is 58 away from 42 and 62 away from 162, so
    /// level 1 is used. The vertices are then projected onto the unit sphere.
    /// </summary>
    private static Point3d[] GeodesicPoints(int count) {
        int subdivisions = 0;
        int bestDelta = int.MaxValue;

        for (int i = 0; i <= MeshIcoSphere.MaximumSubdivisions; i++) {
            int vertices = 10 * (int)Math.Pow(4.0, i) + 2;
            int delta = Math.Abs(vertices - count);

            if (delta < bestDelta) {
                bestDelta = delta;
                subdivisions = i;
            }
        }

        Mesh mesh = new MeshIcoSphere(subdivisions).ToMesh();
        if (null == mesh) {
            return Array.Empty<Point3d>();
        }

        var points = new Point3d[mesh.Vertices.Count];

        for (int i = 0; i < points.Length; i++) {
            Vector3d vector = new Vector3d((Point3d)mesh.Vertices[i]);
            vector.Unitize();
            points[i] = new Point3d(vector);
        }

        return points;
    }

    /// <summary>
    /// Closed spreads count steps over the span and omits the end value, while open includes both
    /// ends. A count of 1 yields only from.
    /// </summary>
    private static double[] Divide(double from, double to, int count, bool closed) {
        if (count < 1) {
            return Array.Empty<double>();
        }

        if (1 == count) {
            return new double[] { from };
        }

        double[] values = new double[count];
        double step = closed ? (to - from) / count : (to - from) / (count - 1);

        for (int i = 0; i < count; i++) {
            values[i] = from + i * step;
        }

        return values;
    }

    private static bool IsPole(double polarDegrees) {
        // Wrapping first means inputs such as -180, 540 and 360 are also recognized as poles.
        double value = Wrap(polarDegrees, 360.0);
        return Math.Abs(value) < AngleTolerance ||
            Math.Abs(value - 180.0) < AngleTolerance ||
            Math.Abs(value - 360.0) < AngleTolerance;
    }

    private static double Wrap(double value, double period) {
        // C# % keeps the sign of the dividend, so a negative remainder is shifted up into
        // 0..period.
        double result = value % period;
        return result < 0.0 ? result + period : result;
    }

    private static double Clamp(double value, double minimum, double maximum) {
        return value < minimum ? minimum : value > maximum ? maximum : value;
    }
}
