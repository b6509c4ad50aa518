namespace PolyhedraCommon.Geometry.Conway
{
  /// <summary>A numeric parameter of a Conway operator, with its default and allowed range.</summary>
  public sealed class ConwayParameter
  {
    internal ConwayParameter(string name, double defaultValue, double minimum, double maximum, bool isInteger = false)
    {
      Name = name;
      Default = defaultValue;
      Minimum = minimum;
      Maximum = maximum;
      IsInteger = isInteger;
    }

    public string Name { get; }
    public double Default { get; }
    public bool IsInteger { get; }
    internal double Minimum { get; }
    internal double Maximum { get; }
  }
}
