using System;
using Rhino.Geometry;

namespace PolyhedraCommon.Geometry
{
  /// <summary>
  /// Sphere meshes: icosahedral and quad spheres of unit radius about the origin, and triangle
  /// spheres of a given radius and largest edge.
  /// </summary>
  public static class MeshSphere
  {
    /// <summary>
    /// Largest icosahedron frequency a triangle sphere may need (about 655,000 vertices).
    /// </summary>
    private const int MaximumTriangleFrequency = 256;

    /// <summary>
    /// The unit icosphere of that subdivision level (0 the icosahedron, level i has 10·4^i+2
    /// vertices); null outside 0 to MeshIcoSphere.MaximumSubdivisions.
    /// </summary>
    public static Mesh CreateIcoSphere(int subdivisions)
    {
      return new MeshIcoSphere(subdivisions).ToMesh();
    }

    /// <summary>
    /// The unit quad sphere: each face of a cube cut into 2^subdivisions by 2^subdivisions quads and
    /// pushed onto the sphere by the area-evening cube-to-sphere map (6·4^i quads, 6·4^i+2 vertices);
    /// null outside 0 to MeshQuadSphere.MaximumSubdivisions.
    /// </summary>
    public static Mesh CreateQuadSphere(int subdivisions)
    {
      if (subdivisions < 0 || subdivisions > MeshQuadSphere.MaximumSubdivisions)
      {
        return null;
      }
      int k = 1 << subdivisions;
      var builder = new MeshBuilder();
      Point3d At(int axis, int sign, int u, int v)
      {
        var c = new double[3];
        c[axis] = sign;
        c[(axis + 1) % 3] = 2.0 * u / k - 1.0;
        c[(axis + 2) % 3] = 2.0 * v / k - 1.0;
        double x2 = c[0] * c[0], y2 = c[1] * c[1], z2 = c[2] * c[2];
        return new Point3d(
          c[0] * Math.Sqrt(1 - y2 / 2 - z2 / 2 + y2 * z2 / 3),
          c[1] * Math.Sqrt(1 - z2 / 2 - x2 / 2 + z2 * x2 / 3),
          c[2] * Math.Sqrt(1 - x2 / 2 - y2 / 2 + x2 * y2 / 3));
      }
      for (int axis = 0; axis < 3; axis++)
      {
        for (int sign = -1; sign <= 1; sign += 2)
        {
          for (int u = 0; u < k; u++)
          {
            for (int v = 0; v < k; v++)
            {
              builder.AddOutward(At(axis, sign, u, v), At(axis, sign, u + 1, v), At(axis, sign, u + 1, v + 1), At(axis, sign, u, v + 1));
            }
          }
        }
      }
      return builder.ToMesh(Transform.Identity);
    }

    /// <summary>
    /// A geodesic sphere of the radius about the centre, an icosahedron subdivided at the lowest
    /// frequency that leaves no edge longer than maxEdgeLength, so it gets finer as the radius grows.
    /// Null for a radius or length that is not positive, or when that would need a frequency above
    /// 256.
    /// </summary>
    public static Mesh CreateTriangleSphere(Point3d center, double radius, double maxEdgeLength)
    {
      if (!(radius > 0.0) || !(maxEdgeLength > 0.0) || !center.IsValid || double.IsInfinity(radius))
      {
        return null;
      }
      // The icosahedron's edge is 1.05 of its circumradius; subdivided edges come out a little
      // longer near the face centres, so the estimate is raised until the test passes.
      double frequency = Math.Ceiling(1.0515 * radius / maxEdgeLength);
      while (frequency <= MaximumTriangleFrequency)
      {
        var sphere = GeodesicDome.Sphere(GeodesicBaseShape.Icosahedron, (int)frequency);
        double longest = sphere.LongestEdge() * radius;
        if (longest <= maxEdgeLength)
        {
          return sphere.ToMesh(Transform.Translation((Vector3d)center) * Transform.Scale(Point3d.Origin, radius));
        }
        frequency = Math.Max(frequency + 1, Math.Ceiling(frequency * longest / maxEdgeLength));
      }
      return null;
    }
  }

  /// <summary>
  /// The icosphere of a subdivision level: each icosahedron face cut into 4^level triangles on the
  /// unit sphere.
  /// </summary>
  public class MeshIcoSphere
  {
    public const int MaximumSubdivisions = 5;

    private readonly int m_subdivisions;

    public MeshIcoSphere(int subdivisions)
    {
      m_subdivisions = subdivisions;
    }

    /// <summary>
    /// The unit icosphere about the origin, 10·4^level+2 vertices; null for a level outside 0 to
    /// MaximumSubdivisions.
    /// </summary>
    public Mesh ToMesh()
    {
      if (m_subdivisions < 0 || m_subdivisions > MaximumSubdivisions)
      {
        return null;
      }
      return GeodesicDome.Sphere(GeodesicBaseShape.Icosahedron, 1 << m_subdivisions)?.ToMesh(Transform.Identity);
    }
  }

  /// <summary>
  /// The limit of MeshSphere.CreateQuadSphere shared with the commands and components.
  /// </summary>
  public static class MeshQuadSphere
  {
    public const int MaximumSubdivisions = 5;
  }
}
