using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rhino.Geometry;

namespace PolyhedraHost
{
  /// <summary>
  /// Reads a command-line value as the kind an input takes: text, number, integer, boolean,
  /// point "x,y,z", plane by its origin "x,y,z" with world axes, or an array of these separated by ';';
  /// and prints what a component put out.
  /// </summary>
  internal static class HostValues
  {
    public static object Parse(string text, Type type)
    {
      if (type.IsArray)
      {
        var itemType = type.GetElementType();
        var items = text.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        var array = Array.CreateInstance(itemType, items.Length);
        for (int i = 0; i < items.Length; i++)
          array.SetValue(Parse(items[i], itemType), i);
        return array;
      }
      if (type == typeof(string))
        return text;
      if (type == typeof(double))
        return double.Parse(text, CultureInfo.InvariantCulture);
      if (type == typeof(int))
        return int.Parse(text, CultureInfo.InvariantCulture);
      if (type == typeof(bool))
        return bool.Parse(text);
      if (type == typeof(Point3d) || type == typeof(Plane))
      {
        var xyz = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        if (xyz.Length != 3)
          throw new FormatException($"'{text}' is not a point x,y,z");
        var point = new Point3d(xyz[0], xyz[1], xyz[2]);
        return type == typeof(Point3d) ? point : new Plane(point, Vector3d.XAxis, Vector3d.YAxis);
      }
      throw new NotSupportedException($"An input of type {type.Name} can't be given on the command line");
    }

    /// <summary>
    /// An item output on one line, a list output as its count and then one line per item.
    /// </summary>
    public static void PrintOutput(string name, bool isList, IReadOnlyList<object> values)
    {
      if (!isList)
      {
        Console.WriteLine($"{name}: {(values.Count == 0 ? "(no data)" : Summary.Describe(values[0]))}");
        return;
      }
      Console.WriteLine($"{name}: {values.Count} items");
      for (int i = 0; i < values.Count; i++)
        Console.WriteLine($"  {i}: {Summary.Describe(values[i])}");
    }
  }
}
