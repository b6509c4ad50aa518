using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rhino.PlugIns;
using Rhino.Runtime;
using RhinoPolyhedra;

namespace PolyhedraHost
{
  /// <summary>
  /// Verb compute: loads the Rhino plug-in, which registers its endpoints, and calls one by route
  /// Rhino/Geometry/Polyhedra/METHOD with the arguments read as its parameters' types.
  /// </summary>
  internal static class ComputeHost
  {
    private const string Route = "Rhino/Geometry/Polyhedra/";

    public static int Run(string[] args)
    {
      var methods = typeof(PolyhedraEndpoint).GetMethods(BindingFlags.Public | BindingFlags.Static);
      var method = methods.FirstOrDefault(m => args.Length > 0 && m.Name == args[0] && m.GetParameters().Length == args.Length - 1);
      if (method is null)
      {
        Console.Error.WriteLine("usage: PolyhedraHost compute METHOD ARG ... (plane: its origin x,y,z; points: x,y,z split by ;)");
        foreach (var m in methods)
          Console.Error.WriteLine($"  {m.Name} {string.Join(" ", m.GetParameters().Select(p => p.Name))}");
        return 2;
      }
      object[] values;
      try
      {
        // A sequence parameter (the point list) is read as an array of its items.
        values = method.GetParameters().Select(p => p.ParameterType.IsGenericType ? p.ParameterType.GetGenericArguments()[0].MakeArrayType() : p.ParameterType)
          .Select((type, i) => HostValues.Parse(args[i + 1], type)).ToArray();
      }
      catch (Exception ex) when (ex is FormatException || ex is OverflowException)
      {
        Console.Error.WriteLine(ex.Message);
        return 2;
      }
      PlugIn.Load(typeof(RhinoPolyhedraPlugIn).Assembly);
      var answer = HostUtils.InvokeComputeEndpoint(Route + method.Name, values);
      var items = answer is Array array ? array.Cast<object>().ToList() : new List<object> { answer };
      HostValues.PrintOutput(method.Name, answer is Array, items);
      return answer is null ? 1 : 0;
    }
  }
}
