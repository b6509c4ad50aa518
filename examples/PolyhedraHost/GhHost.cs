/*
 * Runs one Grasshopper component from the command line. Run creates the first exported,
 * non-abstract GH_Component in the GhPolyhedra assembly whose name or nickname matches the first
 * argument, ignoring case. It parses each later Input=value with HostValues.Parse into that
 * input's type, solves once, and prints the outputs and runtime messages. The exit code is 2 for
 * bad usage or a bad value, 1 when the solve reports an error, and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GhPolyhedra;
using Grasshopper.Kernel;

namespace PolyhedraHost
{
  /// <summary>
  /// gh COMPONENT Input=value ...: creates the Grasshopper component named (name or nickname), sets the
  /// inputs, solves it once and prints its outputs and runtime messages. Returns 1 when it reports an error.
  /// </summary>
  internal static class GhHost
  {
    public static int Run(string[] args)
    {
      // Select is lazy, so components are created only until the first match.
      var component = typeof(GhPolyhedraInfo).Assembly.GetExportedTypes()
        .Where(t => !t.IsAbstract && typeof(GH_Component).IsAssignableFrom(t))
        .Select(t => (GH_Component)Activator.CreateInstance(t))
        .FirstOrDefault(c => args.Length > 0 && (Same(c.Name, args[0]) || Same(c.NickName, args[0])));
      if (component is null)
      {
        Console.Error.WriteLine("usage: gh <component name or nickname> [Input=value ...]");
        return 2;
      }
      var inputs = new List<(string, object)>();
      foreach (var arg in args.Skip(1))
      {
        int split = arg.IndexOf('=');
        // An argument without '=', or one that starts with it, leaves input null and is reported
        // below as an unknown input.
        var input = split > 0 ? component.Input(arg.Substring(0, split)) : null;
        try
        {
          if (input is null)
            throw new FormatException($"{component.Name} has no input of that name");
          // A list input takes an array, so "P=1,2,3;4,5,6" gives two Point3d items.
          var type = input.Access == GH_ParamAccess.list ? input.Type.MakeArrayType() : input.Type;
          inputs.Add((input.Name, HostValues.Parse(arg.Substring(split + 1), type)));
        }
        catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex is OverflowException)
        {
          Console.Error.WriteLine($"{arg}: {ex.Message}");
          return 2;
        }
      }

      component.Solve(inputs.ToArray());
      foreach (var output in component.Outputs)
        HostValues.PrintOutput(output.Name, output.Access == GH_ParamAccess.list, output.Data);
      foreach (var (level, text) in component.RuntimeMessages)
        Console.WriteLine($"{level}: {text}");
      // A required input without data only gives a warning in Solve, so that case still exits with
      // 0.
      return component.RuntimeMessages.Any(m => m.Level == GH_RuntimeMessageLevel.Error) ? 1 : 0;
    }

    private static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
  }
}
