// Stand-in for the Rhino SDK (RhinoCommon), written for this project: Rhino can't be had here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Rhino.Runtime
{
  public static class HostUtils
  {
    static readonly Dictionary<string, Type> g_endpoints = new Dictionary<string, Type>();

    /// <summary>
    /// Records a route; each public static method of the type is then reached as route/method.
    /// </summary>
    public static void RegisterComputeEndpoint(string endpointPath, Type t)
    {
      g_endpoints[endpointPath.Trim('/')] = t;
    }

    /// <summary>
    /// Calls the public static method registered under route/method with the arguments given.
    /// </summary>
    public static object InvokeComputeEndpoint(string route, params object[] args)
    {
      route = route.Trim('/');
      var at = route.LastIndexOf('/');
      if (at < 0 || !g_endpoints.TryGetValue(route[..at], out var type))
        throw new ArgumentException($"No endpoint registered for {route}");
      var method = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
        .FirstOrDefault(m => m.Name == route[(at + 1)..] && m.GetParameters().Length == args.Length)
        ?? throw new ArgumentException($"No endpoint method {route}");
      return method.Invoke(null, BindingFlags.DoNotWrapExceptions, null, args, null);
    }

    public static bool RunningOnWindows => OperatingSystem.IsWindows();

    /// <summary>
    /// Reports an exception on the command line.
    /// </summary>
    public static void ExceptionReport(Exception ex)
    {
      RhinoApp.WriteLine(ex.ToString());
    }
  }
}

namespace Rhino.Runtime.InteropWrappers
{
  /// <summary>
  /// Plug-ins import this namespace; the native interop wrappers it names are not needed here.
  /// </summary>
  public static class ImportedNamespace
  {
  }
}
