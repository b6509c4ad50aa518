using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PolyhedraCommon.Library;
using Rhino.Geometry;

namespace PolyhedraCommon.Geometry.Conway
{
  /// <summary>
  /// Seeds for Conway notation: the seed letters T, C, O, D, I, Pn, An, Yn, catalogue entries by
  /// name, and closed meshes. Letter and catalogue seeds are centred with circumradius 1.
  /// </summary>
  public static class ConwaySeedResolver
  {
    private const string Letters = "Seed letters are T, C, O, D, I, Pn, An and Yn (n sides, from 3).";

    /// <summary>A seed letter or catalogue name; null and a reason when neither fits.</summary>
    public static ConwayMesh Resolve(string seed, out string reason)
    {
      string text = (seed ?? "").Trim();
      reason = null;
      if (text.Length == 0)
      {
        reason = "No seed was given. " + Letters;
        return null;
      }

      switch (text)
      {
        case "T": return Unit(Deltahedron(new[] { new Point3d(1, 1, 1), new Point3d(1, -1, -1), new Point3d(-1, 1, -1), new Point3d(-1, -1, 1) }));
        case "O": return Unit(Octahedron());
        case "C": return Unit(ConwayOperators.Dual(Octahedron()));
        case "I": return Unit(Icosahedron());
        case "D": return Unit(ConwayOperators.Dual(Icosahedron()));
      }

      if ("PAY".IndexOf(text[0]) >= 0 && int.TryParse(text.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out int n))
      {
        if (n < 3)
        {
          reason = $"'{text}': a prism, antiprism or pyramid needs at least 3 sides.";
          return null;
        }

        return Unit(text[0] == 'P' ? Prism(n, false) : text[0] == 'A' ? Prism(n, true) : Pyramid(n));
      }

      ConwayMesh mesh = FromLibraryName(text, out reason);
      if (mesh == null && reason == null)
      {
        reason = $"'{text}' is neither a seed letter nor the name of a polyhedron. " + Letters;
      }

      return mesh;
    }

    /// <summary>A catalogue entry by name; null for an empty or unknown name.</summary>
    public static ConwayMesh FromLibraryName(string name)
    {
      return FromLibraryName(name, out _);
    }

    // The reason is null when the name is not in the catalogue.
    private static ConwayMesh FromLibraryName(string name, out string reason)
    {
      reason = null;
      PolyhedronTable table = PolyhedronTable.ThePolyhedronTable;
      Type type = string.IsNullOrWhiteSpace(name) ? null : table.FindByName(name) ?? table.FindByType(name);
      if (type == null)
      {
        return null;
      }

      var polyhedron = (Polyhedron)Activator.CreateInstance(type);

      ConwayMesh mesh = polyhedron.Create() ? ConwayMesh.FromPolygons(polyhedron.Faces, out reason) : null;
      if (mesh == null)
      {
        reason = $"'{name}' could not be built as a closed polyhedron. {reason}".TrimEnd();
      }

      return Unit(mesh);
    }

    /// <summary>
    /// A single closed mesh, coincident vertices welded and faces oriented outward; its n-gons
    /// are kept as faces. Null and a reason when it is open, non-manifold or in pieces.
    /// </summary>
    public static ConwayMesh FromMesh(Mesh mesh, out string reason)
    {
      if (mesh == null || mesh.Faces.Count == 0)
      {
        reason = "The mesh is empty.";
        return null;
      }

      return ConwayMesh.FromPolygons(mesh.GetNgonAndFacesEnumerable().Select(n => n.BoundaryVertexIndexList().Select(v => mesh.Vertices.Point3dAt((int)v)).ToArray()), out reason);
    }

    // Centred on the vertex centroid, scaled to circumradius 1.
    private static ConwayMesh Unit(ConwayMesh mesh)
    {
      if (mesh == null)
      {
        return null;
      }

      Point3d c = mesh.Center;
      double r = mesh.Vertices.Max(p => p.DistanceTo(c));
      return new ConwayMesh(mesh.Vertices.Select(p => Point3d.Origin + (p - c) / r).ToArray(), mesh.Faces);
    }

    // Every triangle of points at the shortest distance from each other.
    private static ConwayMesh Deltahedron(Point3d[] points)
    {
      double edge = points.Skip(1).Min(p => p.DistanceTo(points[0]));
      Func<int, int, bool> near = (a, b) => Math.Abs(points[a].DistanceTo(points[b]) - edge) < 1e-9;
      var triangles = new List<Point3d[]>();
      for (int a = 0; a < points.Length; a++)
      {
        for (int b = a + 1; b < points.Length; b++)
        {
          for (int c = b + 1; c < points.Length; c++)
          {
            if (near(a, b) && near(b, c) && near(a, c))
            {
              triangles.Add(new[] { points[a], points[b], points[c] });
            }
          }
        }
      }

      return ConwayMesh.FromPolygons(triangles, out _);
    }

    private static ConwayMesh Octahedron()
    {
      return Deltahedron(new[] { new Point3d(1, 0, 0), new Point3d(-1, 0, 0), new Point3d(0, 1, 0), new Point3d(0, -1, 0), new Point3d(0, 0, 1), new Point3d(0, 0, -1) });
    }

    private static ConwayMesh Icosahedron()
    {
      double phi = (1 + Math.Sqrt(5)) / 2;
      var points = new List<Point3d>();
      foreach (double s in new[] { -1.0, 1.0 })
      {
        foreach (double t in new[] { -phi, phi })
        {
          points.Add(new Point3d(0, s, t));
          points.Add(new Point3d(s, t, 0));
          points.Add(new Point3d(t, 0, s));
        }
      }

      return Deltahedron(points.ToArray());
    }

    private static Point3d[] Ring(int n, double turn, double z)
    {
      return Enumerable.Range(0, n).Select(i => new Point3d(Math.Cos((i + turn) * 2 * Math.PI / n), Math.Sin((i + turn) * 2 * Math.PI / n), z)).ToArray();
    }

    // Unit edges around a base of circumradius 1; the antiprism's sides are equilateral.
    private static ConwayMesh Prism(int n, bool anti)
    {
      double side = 2 * Math.Sin(Math.PI / n);
      double height = anti ? Math.Sqrt(side * side - 2 + 2 * Math.Cos(Math.PI / n)) : side;
      Point3d[] bottom = Ring(n, 0, 0), top = Ring(n, anti ? 0.5 : 0, height);
      var faces = new List<Point3d[]> { bottom, top };
      for (int i = 0; i < n; i++)
      {
        int j = (i + 1) % n;
        if (anti)
        {
          faces.Add(new[] { bottom[i], bottom[j], top[i] });
          faces.Add(new[] { top[i], bottom[j], top[j] });
        }
        else
        {
          faces.Add(new[] { bottom[i], bottom[j], top[j], top[i] });
        }
      }

      return ConwayMesh.FromPolygons(faces, out _);
    }

    // Equilateral sides where the base allows it, else a height of half the base radius.
    private static ConwayMesh Pyramid(int n)
    {
      double side = 2 * Math.Sin(Math.PI / n);
      Point3d[] bottom = Ring(n, 0, 0);
      var apex = new Point3d(0, 0, Math.Sqrt(Math.Max(side * side - 1, 0.25)));
      var faces = new List<Point3d[]> { bottom };
      for (int i = 0; i < n; i++)
      {
        faces.Add(new[] { bottom[i], bottom[(i + 1) % n], apex });
      }

      return ConwayMesh.FromPolygons(faces, out _);
    }
  }
}
