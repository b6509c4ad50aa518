using System;

namespace PolyhedraCommon.Geometry.Conway
{
  /// <summary>One written operator: its symbol and the arguments given in parentheses.</summary>
  public sealed class ConwayToken
  {
    public ConwayToken(char symbol, double[] args)
      : this(symbol, args, null)
    {
    }

    internal ConwayToken(char symbol, double[] args, string unreadable)
    {
      Symbol = symbol;
      Args = args ?? Array.Empty<double>();
      Unreadable = unreadable;
    }

    public char Symbol { get; }
    public double[] Args { get; }

    /// <summary>The written argument text when it could not be read as numbers, else null.</summary>
    internal string Unreadable { get; }

    /// <summary>The argument at index, or defaultValue when it was not written.</summary>
    public double Arg(int index, double defaultValue)
    {
      return index >= 0 && index < Args.Length ? Args[index] : defaultValue;
    }
  }
}
