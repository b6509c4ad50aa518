/*
 * Builds a convex-hull mesh from selected points, point clouds and mesh vertices, and adds it to
 * the document. RunCommand gathers every input location into one list. Locations that carry colors
 * go into two parallel lists, position and color. After PolyhedraUtils.MeshFromConvexHull returns
 * a hull, ApplyVertexColors gives each hull vertex the color of the nearest colored input point
 * within a small radius.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PolyhedraCommon;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace RhinoPolyhedra.Commands;

public class QuickHullCommand : Command
{
  public override string EnglishName => "QuickHull";

  protected override Result RunCommand(RhinoDoc doc, RunMode mode)
  {
    GetObject go = new();
    go.SetCommandPrompt("Select points, point clouds, and meshes for QuickHull generation");
    go.GeometryFilter = ObjectType.Point | ObjectType.PointSet | ObjectType.Mesh;
    // Requires at least one object; 0 as the maximum means there is no upper limit.
    go.GetMultiple(1, 0);
    if(go.CommandResult() != Result.Success)
      return go.CommandResult();

    var points = new List<Point3d>();
    // colorPoints and colorValues are filled together, so index i in one matches index i in the
    // other.
    var colorPoints = new List<Point3d>();
    var colorValues = new List<Color>();
    for(int i = 0; i < go.ObjectCount; i++)
    {
      var geom = go.Object(i).Geometry();
      // Any object without geometry stops the whole command with Failure.
      if(geom is null)
      {
        return Result.Failure;
      }

      if(geom is Rhino.Geometry.Point point)
      {
        points.Add(point.Location);
        continue;
      }
      if(geom is PointCloud cloud)
      {
        var cloudPoints = cloud.GetPoints();
        points.AddRange(cloudPoints);
        // Cloud points are always used for the hull, but they are added to the color lists only
        // when the cloud has colors.
        if(cloud.ContainsColors)
        {
          colorPoints.AddRange(cloudPoints);
          colorValues.AddRange(cloud.GetColors());
        }
        continue;
      }
      if(geom is Mesh mesh)
      {
        var meshPoints = mesh.Vertices.ToPoint3dArray();
        points.AddRange(meshPoints);
        // Mesh colors are used only when there is exactly one per vertex, which keeps the two
        // color lists aligned.
        if(mesh.VertexColors.Count == meshPoints.Length)
        {
          colorPoints.AddRange(meshPoints);
          colorValues.AddRange(mesh.VertexColors);
        }
      }
    }

    var hull = PolyhedraUtils.MeshFromConvexHull(points);
    if(hull is null)
    {
      RhinoApp.WriteLine("Unable to calculate QuickHull.");
      return Result.Failure;
    }

    if(colorPoints.Count > 0 && colorPoints.Count == colorValues.Count)
    {
      ApplyVertexColors(hull, colorPoints, colorValues, doc.ModelAbsoluteTolerance);
    }

    doc.Objects.AddMesh(hull);
    doc.Views.Redraw();

    return Result.Success;
  }

  /// <summary>
  /// Indexes colored points in an RTree by their list index, then searches a sphere around each
  /// hull vertex and keeps the closest hit. Vertices with no hit become white. Colors are written
  /// only if at least one vertex matched, so a hull with no matches keeps no vertex colors.
  /// </summary>
  private static void ApplyVertexColors(
    Mesh mesh,
    List<Point3d> colorPoints,
    List<Color> colorValues,
    double tolerance)
  {
    if(colorPoints.Count == 0 || colorPoints.Count != colorValues.Count)
    {
      return;
    }

    var tree = new RTree();
    for(int i = 0; i < colorPoints.Count; i++)
    {
      tree.Insert(colorPoints[i], i);
    }

    var colors = new Color[mesh.Vertices.Count];
    var foundColor = false;
    for(int i = 0; i < mesh.Vertices.Count; i++)
    {
      var vertex = mesh.Vertices.Point3dAt(i);
      // The search radius grows with coordinate size: vertex (2000, -50, 3) with tolerance 0.001
      // gives scale 2000 and radius max(0.001, 0.2) = 0.2.
      var scale = Math.Max(Math.Abs(vertex.X), Math.Max(Math.Abs(vertex.Y), Math.Abs(vertex.Z)));
      var searchRadius = Math.Max(tolerance, scale * 1E-4);
      var nearest = -1;
      var nearestDistance = double.MaxValue;
      tree.Search(new Sphere(vertex, searchRadius), (sender, args) =>
      {
        var distance = vertex.DistanceTo(colorPoints[args.Id]);
        // Strictly less than, so between equally distant points the one the search reported first
        // is kept.
        if(distance < nearestDistance)
        {
          nearestDistance = distance;
          nearest = args.Id;
        }
      });

      if(nearest >= 0)
      {
        colors[i] = colorValues[nearest];
        foundColor = true;
      }
      else
      {
        colors[i] = Color.White;
      }
    }

    if(foundColor)
    {
      mesh.VertexColors.SetColors(colors);
    }
  }
}
