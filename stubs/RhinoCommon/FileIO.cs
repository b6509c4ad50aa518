// Stand-in for the Rhino SDK (RhinoCommon), written for this project: Rhino can't be had here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.FileIO
{
  /// <summary>
  /// A model file. Write saves its layers and objects as plain text (meshes as v and f lines),
  /// not in the binary model format.
  /// </summary>
  public class File3dm : IDisposable
  {
    public File3dmLayerTable AllLayers { get; } = new File3dmLayerTable();
    public File3dmObjectTable Objects { get; } = new File3dmObjectTable();

    /// <summary>
    /// The preview image is not written to the text file.
    /// </summary>
    public void SetPreviewImage(Bitmap image)
    {
    }

    public bool Write(string path, int version)
    {
      var lines = new List<string> { FormattableString.Invariant($"# model file version {version}") };
      lines.AddRange(AllLayers.Select((l, i) => $"layer {i} \"{l.Name}\" {l.Color.R},{l.Color.G},{l.Color.B}"));
      foreach (var (geometry, attributes) in Objects)
      {
        lines.Add($"{geometry.GetType().Name.ToLowerInvariant()} \"{attributes.Name}\" layer {attributes.LayerIndex}");
        if (geometry is Mesh mesh)
        {
          lines.AddRange(mesh.Vertices.ToPoint3dArray().Select(p => FormattableString.Invariant($"v {p.X} {p.Y} {p.Z}")));
          for (int i = 0; i < mesh.Faces.Count; i++)
          {
            var f = mesh.Faces[i];
            lines.Add(f.C == f.D ? $"f {f.A} {f.B} {f.C}" : $"f {f.A} {f.B} {f.C} {f.D}");
          }
        }
      }
      try
      {
        File.WriteAllLines(path, lines);
        return true;
      }
      catch (IOException)
      {
        return false;
      }
    }

    public void Dispose()
    {
    }
  }

  public class File3dmLayerTable : List<Layer>
  {
  }

  public class File3dmObjectTable : List<(GeometryBase, ObjectAttributes)>
  {
    public Guid AddMesh(Mesh mesh, ObjectAttributes attributes) => AddObject(mesh, attributes);
    public Guid AddBrep(Brep brep, ObjectAttributes attributes) => AddObject(brep, attributes);

    Guid AddObject(GeometryBase geometry, ObjectAttributes attributes)
    {
      Add((geometry.Duplicate(), attributes.Duplicate()));
      return Guid.NewGuid();
    }
  }
}
