// Stand-in for the Rhino SDK (RhinoCommon), written for this project: Rhino can't be had here.
using System;
using System.Runtime.CompilerServices;

namespace Rhino.Geometry
{
  /// <summary>A 4x4 matrix acting on column vectors (x, y, z, 1); a * b applies b first.</summary>
  public struct Transform
  {
    [InlineArray(16)]
    private struct Cells
    {
      private double m_first;
    }

    private Cells m_cells;

    /// <summary>A matrix with the given value on the diagonal and zero elsewhere.</summary>
    public Transform(double diagonalValue)
    {
      for (int i = 0; i < 4; i++) this[i, i] = diagonalValue;
    }

    public double this[int row, int column]
    {
      get { return m_cells[row * 4 + column]; }
      set { m_cells[row * 4 + column] = value; }
    }

    public static Transform Identity => new Transform(1.0);
    public static Transform Unset => new Transform(RhinoMath.UnsetValue);

    public bool IsValid
    {
      get
      {
        for (int i = 0; i < 16; i++) if (!RhinoMath.IsValidDouble(m_cells[i])) return false;
        return true;
      }
    }

    public static Transform Translation(Vector3d motion) { return Translation(motion.X, motion.Y, motion.Z); }

    public static Transform Translation(double dx, double dy, double dz)
    {
      Transform xf = Identity;
      xf[0, 3] = dx;
      xf[1, 3] = dy;
      xf[2, 3] = dz;
      return xf;
    }

    public static Transform Scale(Point3d anchor, double scaleFactor) { return Scale(new Plane(anchor, Vector3d.ZAxis), scaleFactor, scaleFactor, scaleFactor); }

    /// <summary>Scales by the factors along the plane's axes, keeping its origin fixed.</summary>
    public static Transform Scale(Plane plane, double xScaleFactor, double yScaleFactor, double zScaleFactor)
    {
      Transform s = Identity;
      s[0, 0] = xScaleFactor;
      s[1, 1] = yScaleFactor;
      s[2, 2] = zScaleFactor;
      return PlaneToPlane(Plane.WorldXY, plane) * s * PlaneToPlane(plane, Plane.WorldXY);
    }

    /// <summary>
    /// Moves geometry so that its position relative to plane0 becomes the same relative to plane1;
    /// Unset (not valid) when either plane is not valid.
    /// </summary>
    public static Transform PlaneToPlane(Plane plane0, Plane plane1)
    {
      if (!plane0.IsValid || !plane1.IsValid) return Unset;
      Vector3d[] axes0 = { plane0.XAxis, plane0.YAxis, plane0.ZAxis }, axes1 = { plane1.XAxis, plane1.YAxis, plane1.ZAxis };
      Transform fromPlane0 = Identity, toPlane1 = Identity;
      for (int i = 0; i < 3; i++)
      {
        for (int k = 0; k < 3; k++)
        {
          fromPlane0[i, k] = axes0[i][k];
          toPlane1[k, i] = axes1[i][k];
        }
      }
      return Translation(new Vector3d(plane1.Origin)) * toPlane1 * fromPlane0 * Translation(-new Vector3d(plane0.Origin));
    }

    public static Transform operator *(Transform a, Transform b)
    {
      Transform p = new Transform();
      for (int r = 0; r < 4; r++)
      {
        for (int c = 0; c < 4; c++)
        {
          p[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
        }
      }
      return p;
    }

    public static Point3d operator *(Transform m, Point3d p)
    {
      double w = m[3, 0] * p.X + m[3, 1] * p.Y + m[3, 2] * p.Z + m[3, 3];
      if (w == 0.0) w = 1.0;
      return new Point3d(
        (m[0, 0] * p.X + m[0, 1] * p.Y + m[0, 2] * p.Z + m[0, 3]) / w,
        (m[1, 0] * p.X + m[1, 1] * p.Y + m[1, 2] * p.Z + m[1, 3]) / w,
        (m[2, 0] * p.X + m[2, 1] * p.Y + m[2, 2] * p.Z + m[2, 3]) / w);
    }

    /// <summary>Vectors ignore the translation part.</summary>
    public static Vector3d operator *(Transform m, Vector3d v)
    {
      return new Vector3d(
        m[0, 0] * v.X + m[0, 1] * v.Y + m[0, 2] * v.Z,
        m[1, 0] * v.X + m[1, 1] * v.Y + m[1, 2] * v.Z,
        m[2, 0] * v.X + m[2, 1] * v.Y + m[2, 2] * v.Z);
    }
  }
}
