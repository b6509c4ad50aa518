using System;
using System.Linq;

namespace PolyhedraCommon.Geometry.Conway
{
  /// <summary>A Conway operator: its symbol, name, parameters and how it applies.</summary>
  public sealed class ConwayOperatorInfo
  {
    private readonly Func<ConwayMesh, double[], ConwayMesh> m_apply;

    internal ConwayOperatorInfo(char symbol, string name, Func<ConwayMesh, double[], ConwayMesh> apply, bool singleUse = false, params ConwayParameter[] parameters)
    {
      Symbol = symbol;
      Name = name;
      m_apply = apply;
      SingleUse = singleUse;
      Parameters = parameters;
    }

    public char Symbol { get; }
    public string Name { get; }
    public ConwayParameter[] Parameters { get; }

    /// <summary>True when the operator may be written at most once in an expression.</summary>
    public bool SingleUse { get; }

    /// <summary>Applies the operator with the token's arguments, defaults filling the missing ones.</summary>
    internal ConwayMesh Apply(ConwayMesh mesh, ConwayToken token)
    {
      return m_apply(mesh, Parameters.Select((p, i) => token.Arg(i, p.Default)).ToArray());
    }
  }
}
