// Stand-in for the Rhino SDK (RhinoCommon), written for this project: Rhino can't be had here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rhino.Commands;

namespace Rhino.PlugIns
{
  public class PlugIn
  {
    static readonly Dictionary<Assembly, PlugIn> g_loaded = new Dictionary<Assembly, PlugIn>();
    static readonly List<Command> g_commands = new List<Command>();

    /// <summary>
    /// Every command of the loaded plug-ins.
    /// </summary>
    internal static IReadOnlyList<Command> Commands => g_commands;

    /// <summary>
    /// Loads a plug-in assembly as the host does: creates its plug-in class and one instance of
    /// every public command class, kept for the run. Loading it again returns the same plug-in.
    /// </summary>
    public static PlugIn Load(Assembly assembly)
    {
      if (g_loaded.TryGetValue(assembly, out var loaded))
        return loaded;
      var types = assembly.GetExportedTypes().Where(t => !t.IsAbstract).ToList();
      var plugin = (PlugIn)Activator.CreateInstance(types.Single(t => t.IsSubclassOf(typeof(PlugIn))));
      g_commands.AddRange(types.Where(t => t.IsSubclassOf(typeof(Command))).Select(t => (Command)Activator.CreateInstance(t)));
      return g_loaded[assembly] = plugin;
    }
  }
}
