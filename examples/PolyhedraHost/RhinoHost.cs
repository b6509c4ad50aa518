using System;
using Rhino;
using Rhino.PlugIns;
using RhinoPolyhedra;

namespace PolyhedraHost
{
  /// <summary>
  /// Verb rhino: runs a script in a new document with the polyhedra plug-in loaded, then prints
  /// every object of the document. A failing command is reported by the script runner.
  /// </summary>
  internal static class RhinoHost
  {
    public static int Run(string[] args)
    {
      if (args.Length == 0)
      {
        Console.Error.WriteLine("usage: PolyhedraHost rhino \"<script>\"");
        return 2;
      }
      var doc = RhinoDoc.Create();
      PlugIn.Load(typeof(RhinoPolyhedraPlugIn).Assembly);
      var rc = RhinoApp.RunScript(string.Join(" ", args), true);
      var index = 0;
      foreach (var obj in doc.Objects)
        Console.WriteLine($"{index++} {obj.Geometry.GetType().Name} \"{obj.Attributes.Name}\" {Summary.Describe(obj.Geometry)}");
      return rc ? 0 : 1;
    }
  }
}
