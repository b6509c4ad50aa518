// Stand-in for the Rhino SDK (RhinoCommon), written for this project: Rhino can't be had here.
using System;

namespace Rhino.Commands
{
  public enum Result
  {
    Success,
    Cancel,
    Nothing,
    Failure,
  }

  public enum RunMode
  {
    Interactive,
    Scripted,
  }

  public enum Style
  {
    None,
    Hidden,
  }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class CommandStyleAttribute : Attribute
  {
    /// <summary>
    /// A hidden command still runs from a script.
    /// </summary>
    public CommandStyleAttribute(Style styles)
    {
    }
  }

  /// <summary>
  /// A command the host creates once when it loads the plug-in and keeps for the run.
  /// </summary>
  public abstract class Command
  {
    public abstract string EnglishName { get; }

    public PersistentSettings Settings { get; } = new PersistentSettings();

    protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

    internal Result Run(RhinoDoc doc, RunMode mode) => RunCommand(doc, mode);
  }
}
