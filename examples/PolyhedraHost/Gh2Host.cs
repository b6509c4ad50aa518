using System;
using System.Linq;
using Gh2Polyhedra;
using Grasshopper2.Components;
using Grasshopper2.Parameters;

namespace PolyhedraHost
{
  /// <summary>
  /// The Grasshopper 2 host's part: gh2 NAME Input=value ... creates the plug-in's component of that
  /// name, gives it the inputs, solves it once and prints its outputs and errors.
  /// </summary>
  internal static class Gh2Host
  {
    public static int Run(string[] args)
    {
      var components = typeof(Gh2PolyhedraPlugin).Assembly.GetExportedTypes()
        .Where(type => !type.IsAbstract && type.IsSubclassOf(typeof(Component)))
        .Select(type => (Component)Activator.CreateInstance(type))
        .ToArray();
      var component = components.FirstOrDefault(c => args.Length > 0 && SameName(c.Nomen.Name, args[0]));
      if (component is null)
      {
        Console.Error.WriteLine("usage: gh2 <component> [Input=value ...]; components:");
        foreach (var c in components)
          Console.Error.WriteLine($"  {c.Nomen.Name}: {c.Nomen.Info}; inputs: {string.Join(", ", c.Inputs.Select(p => $"{p.Name} ({p.Nickname})"))}");
        return 2;
      }

      (string, object)[] data;
      try
      {
        data = args.Skip(1).Select(arg => Read(component, arg)).ToArray();
      }
      catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException || e is NotSupportedException)
      {
        Console.Error.WriteLine(e.Message);
        return 2;
      }

      component.Solve(data);
      foreach (var output in component.Outputs)
        HostValues.PrintOutput(output.Name, output.Access != Access.Item, output.Values);
      foreach (var error in component.Errors)
        Console.WriteLine($"Error: {error.Title}: {error.Text}");
      return component.Errors.Count == 0 ? 0 : 1;
    }

    /// <summary>Names match ignoring case and spaces, so "Polyhedra Names" may be given as PolyhedraNames.</summary>
    private static bool SameName(string name, string given)
    {
      return string.Equals(name.Replace(" ", ""), given.Replace(" ", ""), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Reads Input=value as the input's kind; a list input takes items separated by ';'.</summary>
    private static (string, object) Read(Component component, string arg)
    {
      int equals = arg.IndexOf('=');
      if (equals <= 0)
        throw new FormatException($"'{arg}' is not Input=value");
      var input = component.Input(arg.Substring(0, equals));
      var type = input.Access == Access.Item ? input.ValueType : input.ValueType.MakeArrayType();
      return (input.Name, HostValues.Parse(arg.Substring(equals + 1), type));
    }
  }
}
