using System;
using System.Linq;

namespace PolyhedraHost
{
  /// <summary>
  /// Loads one of the three plug-ins into its stand-in host and runs it from the command line:
  /// rhino "script", gh Component Input=value ..., gh2 Component Input=value ..., compute Method arg ...
  /// </summary>
  internal static class Program
  {
    private static int Main(string[] args)
    {
      var rest = args.Skip(1).ToArray();
      switch (args.FirstOrDefault())
      {
        case "rhino": return RhinoHost.Run(rest);
        case "gh": return GhHost.Run(rest);
        case "gh2": return Gh2Host.Run(rest);
        case "compute": return ComputeHost.Run(rest);
      }
      Console.Error.WriteLine("usage: PolyhedraHost rhino \"<script>\" | gh <component> [Input=value ...] | gh2 <component> [Input=value ...] | compute <method> [arg ...]");
      return 2;
    }
  }
}
