/*
 * Holds the table of Conway operators keyed by their one-character symbols; ConwayNotation
 * validates each token against an entry's parameters and single-use flag, then calls Apply, which
 * passes the defaults-filled argument array to the entry's lambda. Operators without parameters
 * receive an empty array and ignore it.
 */
using System;
using System.Collections.Generic;
using static PolyhedraCommon.Geometry.Conway.ConwayOperators;

namespace PolyhedraCommon.Geometry.Conway
{
  /// <summary>
  /// The supported Conway operators, in palette order. Most are compositions of dual, ambo, kis,
  /// truncate and gyro.
  /// </summary>
  public static class ConwayRegistry
  {
    /// <summary>
    /// Composite entries call their inner operators with fixed KisHeight and TruncateDepth, so they
    /// take no arguments. Kis rounds Sides because validation has already required a whole number
    /// no larger than int.MaxValue.
    /// </summary>
    private static readonly ConwayOperatorInfo[] All =
    {
      new ConwayOperatorInfo('d', "Dual", (m, a) => Dual(m)),
      new ConwayOperatorInfo('a', "Ambo", (m, a) => Ambo(m)),
      new ConwayOperatorInfo('k', "Kis", (m, a) => Kis(m, a[0], (int)Math.Round(a[1])), false,
        new ConwayParameter("Height", KisHeight, double.NegativeInfinity, double.PositiveInfinity),
        new ConwayParameter("Sides", 0, 0, int.MaxValue, true)),
      new ConwayOperatorInfo('t', "Truncate", (m, a) => Truncate(m, a[0]), false, new ConwayParameter("Depth", TruncateDepth, 0, 0.5)),
      new ConwayOperatorInfo('j', "Join", (m, a) => Dual(Ambo(m))),
      new ConwayOperatorInfo('e', "Expand", (m, a) => Ambo(Ambo(m))),
      new ConwayOperatorInfo('o', "Ortho", (m, a) => Dual(Ambo(Ambo(m)))),
      new ConwayOperatorInfo('m', "Meta", (m, a) => Kis(Dual(Ambo(m)), KisHeight, 0)),
      new ConwayOperatorInfo('b', "Bevel", (m, a) => Truncate(Ambo(m), TruncateDepth)),
      new ConwayOperatorInfo('g', "Gyro", (m, a) => Gyro(m)),
      new ConwayOperatorInfo('s', "Snub", (m, a) => Dual(Gyro(m))),
      new ConwayOperatorInfo('r', "Reflect", (m, a) => Reflect(m)),
      new ConwayOperatorInfo('n', "Needle", (m, a) => Kis(Dual(m), KisHeight, 0)),
      new ConwayOperatorInfo('z', "Zip", (m, a) => Dual(Kis(m, KisHeight, 0))),
      new ConwayOperatorInfo('p', "Propellor", (m, a) => Propellor(m)),
      new ConwayOperatorInfo('c', "Chamfer", (m, a) => Chamfer(m, a[0]), false, new ConwayParameter("Depth", 0.5, 0, 1)),
      new ConwayOperatorInfo('w', "Whirl", (m, a) => Whirl(m)),
      new ConwayOperatorInfo('h', "Hollow", (m, a) => Hollow(m, a[0], a[1]), true,
        new ConwayParameter("Inset", 0.25, 0, 1), new ConwayParameter("Thickness", 0.1, 0, 1)),
    };

    public static IEnumerable<ConwayOperatorInfo> Operators => All;

    public static bool TryGet(char symbol, out ConwayOperatorInfo info)
    {
      // A case-sensitive linear search over the eighteen entries, whose symbols are all distinct,
      // so "D" matches nothing. An unknown symbol leaves info null, and TryGet then returns false.
      info = Array.Find(All, o => o.Symbol == symbol);
      return info != null;
    }
  }
}
