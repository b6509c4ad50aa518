using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace PolyhedraCommon.Geometry.Conway
{
  /// <summary>
  /// Conway notation: operator letters, each with optional arguments in parentheses, applied
  /// right to left, so "kt(0.2)d" is kis of truncate (depth 0.2) of the dual.
  /// </summary>
  public static class ConwayNotation
  {
    /// <summary>One token per written operator, left to right. Never throws.</summary>
    public static List<ConwayToken> Tokenize(string operators)
    {
      var tokens = new List<ConwayToken>();
      string text = operators ?? "";
      int i = 0;
      while (i < text.Length)
      {
        char symbol = text[i++];
        if (char.IsWhiteSpace(symbol))
        {
          continue;
        }

        double[] args = null;
        string unreadable = null;
        if (i < text.Length && text[i] == '(')
        {
          int close = text.IndexOf(')', i);
          int end = close < 0 ? text.Length : close + 1;
          string inner = text.Substring(i + 1, (close < 0 ? end : close) - i - 1);
          string[] parts = inner.Trim().Length == 0 ? Array.Empty<string>() : inner.Split(',');
          args = new double[parts.Length];
          for (int k = 0; k < parts.Length; k++)
          {
            if (!double.TryParse(parts[k], NumberStyles.Float, CultureInfo.InvariantCulture, out args[k]) || !double.IsFinite(args[k]))
            {
              close = -1;
            }
          }

          if (close < 0)
          {
            unreadable = text.Substring(i, end - i);
            args = null;
          }

          i = end;
        }

        tokens.Add(new ConwayToken(symbol, args, unreadable));
      }

      return tokens;
    }

    /// <summary>The text of the tokens, the inverse of <see cref="Tokenize"/>.</summary>
    public static string Compose(IEnumerable<ConwayToken> tokens)
    {
      var text = new StringBuilder();
      foreach (ConwayToken token in tokens)
      {
        text.Append(token.Symbol);
        if (token.Unreadable != null)
        {
          text.Append(token.Unreadable);
        }
        else if (token.Args.Length > 0)
        {
          text.Append('(').Append(string.Join(",", token.Args.Select(a => a.ToString(CultureInfo.InvariantCulture)))).Append(')');
        }
      }

      return text.ToString();
    }

    public static bool TryValidateOperators(string operators, out string reason)
    {
      return TryValidateOperators(Tokenize(operators), out reason);
    }

    /// <summary>
    /// Checks that every operator is known, its arguments are numbers, not too many and in range,
    /// and a single-use operator is written once. An empty sequence is valid.
    /// </summary>
    public static bool TryValidateOperators(IEnumerable<ConwayToken> tokens, out string reason)
    {
      var used = new HashSet<char>();
      foreach (ConwayToken token in tokens)
      {
        if (!ConwayRegistry.TryGet(token.Symbol, out ConwayOperatorInfo info))
        {
          return Fail($"'{token.Symbol}' is not a supported Conway operator.", out reason);
        }

        string name = $"{info.Name} ({token.Symbol})";
        if (token.Unreadable != null)
        {
          return Fail($"{name}: {token.Unreadable} is not a list of numbers in parentheses.", out reason);
        }

        if (token.Args.Length > info.Parameters.Length)
        {
          int n = info.Parameters.Length;
          return Fail($"{name} takes {(n == 0 ? "no arguments" : n == 1 ? "one argument" : $"at most {n} arguments")}.", out reason);
        }

        if (info.SingleUse && !used.Add(token.Symbol))
        {
          return Fail($"{name} may be used only once.", out reason);
        }

        for (int i = 0; i < token.Args.Length; i++)
        {
          ConwayParameter p = info.Parameters[i];
          double v = token.Args[i];
          if (p.IsInteger && v != Math.Round(v))
          {
            return Fail($"{p.Name} of {name} must be a whole number.", out reason);
          }

          if (v < p.Minimum || v > p.Maximum)
          {
            return Fail(string.Format(CultureInfo.InvariantCulture, "{0} of {1} must be from {2} to {3}.", p.Name, name, p.Minimum, p.Maximum), out reason);
          }
        }
      }

      reason = null;
      return true;
    }

    private static bool Fail(string message, out string reason)
    {
      reason = message;
      return false;
    }

    /// <summary>
    /// Applies the operators right to left to a copy of the seed. Throws ArgumentException for an
    /// invalid expression and InvalidOperationException when an operator cannot apply.
    /// </summary>
    public static ConwayMesh Evaluate(ConwayMesh seed, string operators)
    {
      if (seed == null)
      {
        throw new ArgumentNullException(nameof(seed));
      }

      List<ConwayToken> tokens = Tokenize(operators);
      if (!TryValidateOperators(tokens, out string reason))
      {
        throw new ArgumentException(reason);
      }

      ConwayMesh result = seed;
      for (int i = tokens.Count - 1; i >= 0; i--)
      {
        ConwayRegistry.TryGet(tokens[i].Symbol, out ConwayOperatorInfo info);
        result = info.Apply(result, tokens[i]);
      }

      return result;
    }
  }
}
