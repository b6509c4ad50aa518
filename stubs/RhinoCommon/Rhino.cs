// Stand-in for the Rhino SDK (RhinoCommon), written for this project: Rhino can't be had here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.PlugIns;

namespace Rhino
{
  /// <summary>
  /// An in-memory model: objects, groups and layers in tables, one view whose construction plane
  /// is world XY, and a model tolerance of 0.001.
  /// </summary>
  public class RhinoDoc
  {
    RhinoDoc()
    {
      Objects = new ObjectTable(this);
      Views = new ViewTable(this);
    }

    /// <summary>
    /// Makes a new empty document the active one.
    /// </summary>
    public static RhinoDoc Create()
    {
      return ActiveDoc = new RhinoDoc();
    }

    public static RhinoDoc ActiveDoc { get; private set; }

    public ObjectTable Objects { get; }
    public ViewTable Views { get; }
    public GroupTable Groups { get; } = new GroupTable();
    public LayerTable Layers { get; } = new LayerTable();
    public double ModelAbsoluteTolerance => 0.001;

    public ObjectAttributes CreateDefaultAttributes()
    {
      return new ObjectAttributes();
    }
  }

  /// <summary>
  /// The command line: output goes to standard output (and a history the caller can read), and
  /// scripts are run command by command with their tokens answering the prompts.
  /// </summary>
  public static class RhinoApp
  {
    static readonly StringBuilder g_history = new StringBuilder();
    static readonly Queue<string> g_tokens = new Queue<string>();
    static bool g_echo;

    public static string CommandHistoryWindowText => g_history.ToString();

    public static void ClearCommandHistoryWindow()
    {
      g_history.Clear();
    }

    public static void WriteLine(string message)
    {
      g_history.AppendLine(message);
      Console.WriteLine(message);
    }

    public static void WriteLine(string format, object arg0)
    {
      WriteLine(string.Format(format, arg0));
    }

    public static string CommandPrompt
    {
      set
      {
        if (!string.IsNullOrEmpty(value))
          WriteLine(value);
      }
    }

    /// <summary>
    /// Lets a user interface repaint; there is none here.
    /// </summary>
    public static void Wait()
    {
    }

    /// <summary>
    /// Runs a script in the active document. A token naming a command (a leading '_' is ignored,
    /// a leading '-' runs it scripted) starts it, the tokens after it answer its prompts. Returns
    /// false if a token named no command or a command failed with an exception, which is
    /// reported and ends that command only.
    /// </summary>
    public static bool RunScript(string script, bool echo)
    {
      g_echo = echo;
      g_tokens.Clear();
      foreach (Match match in Regex.Matches(script ?? "", "\"([^\"]*)\"|\\S+"))
        g_tokens.Enqueue(match.Groups[1].Success ? match.Groups[1].Value : match.Value);

      var rc = true;
      while (g_tokens.Count > 0)
      {
        var token = g_tokens.Dequeue();
        var name = token.TrimStart('_', '-');
        var mode = token.TrimStart('_').StartsWith('-') ? RunMode.Scripted : RunMode.Interactive;
        var command = PlugIn.Commands.FirstOrDefault(c => string.Equals(c.EnglishName, name, StringComparison.OrdinalIgnoreCase));
        if (command is null)
        {
          WriteLine($"Unknown command: {token}");
          rc = false;
          continue;
        }
        if (echo)
          WriteLine($"Command: {token}");
        try
        {
          var result = command.Run(RhinoDoc.ActiveDoc, mode);
          if (result != Result.Success)
            WriteLine($"{command.EnglishName}: {result}");
        }
        catch (Exception e)
        {
          WriteLine($"{command.EnglishName} failed: {e.GetBaseException().Message}");
          rc = false;
        }
      }
      return rc;
    }

    /// <summary>
    /// The next answer of the running script, echoed after its prompt; null when none is left.
    /// </summary>
    internal static string NextToken(string prompt)
    {
      var token = g_tokens.Count > 0 ? g_tokens.Dequeue() : null;
      if (g_echo)
        WriteLine($"{prompt}: {token ?? "(none)"}");
      return token;
    }
  }

  /// <summary>
  /// A command's settings, kept for the run of the host.
  /// </summary>
  public class PersistentSettings
  {
    readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

    T Get<T>(string key, T defaultValue)
    {
      return m_values.TryGetValue(key, out var value) && value is T t ? t : defaultValue;
    }

    public T GetEnumValue<T>(string key, T defaultValue) where T : struct, Enum => Get(key, defaultValue);
    public void SetEnumValue<T>(string key, T value) where T : struct, Enum => m_values[key] = value;
    public bool GetBool(string key, bool defaultValue) => Get(key, defaultValue);
    public void SetBool(string key, bool value) => m_values[key] = value;
    public double GetDouble(string key, double defaultValue) => Get(key, defaultValue);
    public void SetDouble(string key, double value) => m_values[key] = value;
    public void SetInteger(string key, int value) => m_values[key] = value;

    /// <summary>
    /// A stored value outside the bounds gives the default.
    /// </summary>
    public int GetInteger(string key, int defaultValue, int lowerBound, int upperBound)
    {
      var value = Get(key, defaultValue);
      return value < lowerBound || value > upperBound ? defaultValue : value;
    }

    public int GetInteger(string key, int defaultValue, int bound, bool boundIsLower)
    {
      return boundIsLower ? GetInteger(key, defaultValue, bound, int.MaxValue) : GetInteger(key, defaultValue, int.MinValue, bound);
    }
  }

  public static class ApplicationSettings
  {
    public static class FileSettings
    {
      public static string WorkingFolder => Directory.GetCurrentDirectory();
    }
  }
}
