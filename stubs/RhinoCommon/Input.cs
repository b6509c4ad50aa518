// Stand-in for the Rhino SDK (RhinoCommon), written for this project: Rhino can't be had here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Input
{
  public enum GetResult
  {
    NoResult,
    Cancel,
    Nothing,
    Option,
    Number,
    Point,
    String,
    Object,
  }
}

namespace Rhino.Input.Custom
{
  /// <summary>
  /// A command line option of a getter. Picking it by name, with a value after '=' or as the next
  /// answer, sets the option object it was added with.
  /// </summary>
  public class CommandLineOption
  {
    readonly Func<string, bool> m_set;
    readonly Func<string> m_show;
    readonly string m_value_prompt;

    internal CommandLineOption(string englishName, int index, Func<string, bool> set, Func<string> show, string valuePrompt)
    {
      EnglishName = englishName;
      Index = index;
      m_set = set;
      m_show = show;
      m_value_prompt = valuePrompt;
    }

    internal string EnglishName { get; }
    public int Index { get; }
    public int CurrentListOptionIndex { get; internal set; } = -1;

    /// <summary>
    /// Sets the value, reading it as the next answer where it needs one and none was given.
    /// </summary>
    internal bool Pick(string value)
    {
      return m_set is null || m_set(value ?? (m_value_prompt is null ? null : RhinoApp.NextToken(m_value_prompt)));
    }

    public override string ToString() => m_show is null ? EnglishName : $"{EnglishName}={m_show()}";
  }

  /// <summary>
  /// A number option with limits; a value outside them is refused.
  /// </summary>
  public abstract class OptionNumber<T> where T : struct, INumber<T>, IMinMaxValue<T>
  {
    readonly T m_lower;
    readonly T m_upper;

    protected OptionNumber(T initialValue, T lowerLimit, T upperLimit)
    {
      CurrentValue = initialValue;
      m_lower = lowerLimit;
      m_upper = upperLimit;
    }

    protected OptionNumber(T initialValue, bool setLowerLimit, T limit)
      : this(initialValue, setLowerLimit ? limit : T.MinValue, setLowerLimit ? T.MaxValue : limit)
    {
    }

    public T CurrentValue { get; private set; }

    internal bool Set(string text)
    {
      if (!T.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) || !(value >= m_lower && value <= m_upper))
        return false;
      CurrentValue = value;
      return true;
    }

    public override string ToString() => CurrentValue.ToString(null, CultureInfo.InvariantCulture);
  }

  public class OptionInteger : OptionNumber<int>
  {
    public OptionInteger(int initialValue, int lowerLimit, int upperLimit) : base(initialValue, lowerLimit, upperLimit)
    {
    }

    public OptionInteger(int initialValue, bool setLowerLimit, int limit) : base(initialValue, setLowerLimit, limit)
    {
    }
  }

  public class OptionDouble : OptionNumber<double>
  {
    public OptionDouble(double initialValue, double lowerLimit, double upperLimit) : base(initialValue, lowerLimit, upperLimit)
    {
    }

    public OptionDouble(double initialValue, bool setLowerLimit, double limit) : base(initialValue, setLowerLimit, limit)
    {
    }
  }

  public class OptionToggle
  {
    readonly string m_off;
    readonly string m_on;

    public OptionToggle(bool initialValue, string offValue, string onValue)
    {
      CurrentValue = initialValue;
      m_off = offValue;
      m_on = onValue;
    }

    public bool CurrentValue { get; private set; }

    /// <summary>
    /// Takes the on or off name; no value flips the toggle.
    /// </summary>
    internal bool Set(string text)
    {
      if (text != null && !Same(text, m_on) && !Same(text, m_off))
        return false;
      CurrentValue = text is null ? !CurrentValue : Same(text, m_on);
      return true;
    }

    public override string ToString() => CurrentValue ? m_on : m_off;

    internal static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
  }

  /// <summary>
  /// What every getter shares: the prompt, its options, and reading the script's answers.
  /// </summary>
  public class GetBaseClass
  {
    readonly List<CommandLineOption> m_options = new List<CommandLineOption>();
    string m_prompt = "";
    bool m_accept_number;
    bool m_accept_zero;
    bool m_accept_nothing;
    double? m_default_number;
    double m_number;
    CommandLineOption m_option;
    GetResult m_result = GetResult.NoResult;

    public void SetCommandPrompt(string prompt) => m_prompt = prompt;
    public void SetDefaultNumber(double defaultNumber) => m_default_number = defaultNumber;
    public void AcceptNothing(bool enable) => m_accept_nothing = enable;

    public void AcceptNumber(bool enable, bool acceptZero)
    {
      m_accept_number = enable;
      m_accept_zero = acceptZero;
    }

    public double Number() => m_number;
    public CommandLineOption Option() => m_option;

    /// <summary>
    /// The view of the answer: the document's only view.
    /// </summary>
    public RhinoView View() => RhinoDoc.ActiveDoc?.Views.ActiveView;

    public Result CommandResult()
    {
      return m_result == GetResult.Cancel ? Result.Cancel : m_result == GetResult.Nothing ? Result.Nothing : Result.Success;
    }

    public void ClearCommandOptions() => m_options.Clear();

    public int AddOption(string englishName) => Add(englishName, null, null, null);

    public int AddOptionInteger(string englishName, ref OptionInteger intValue) => AddOptionInteger(englishName, ref intValue, englishName);

    public int AddOptionInteger(string englishName, ref OptionInteger intValue, string prompt) => Add(englishName, intValue.Set, intValue.ToString, prompt);
    public int AddOptionDouble(string englishName, ref OptionDouble numberValue, string prompt) => Add(englishName, numberValue.Set, numberValue.ToString, prompt);

    public int AddOptionToggle(string englishName, ref OptionToggle toggleValue) => Add(englishName, toggleValue.Set, toggleValue.ToString, null);

    public int AddOptionEnumList<T>(string englishName, T defaultValue) where T : struct, Enum
    {
      return AddOptionEnumList(englishName, defaultValue, Enum.GetValues<T>());
    }

    /// <summary>
    /// Lists the values by name; picking one sets CurrentListOptionIndex to its place in the list.
    /// </summary>
    public int AddOptionEnumList<T>(string englishName, T defaultValue, params T[] include) where T : struct, Enum
    {
      CommandLineOption option = null;
      bool set(string name)
      {
        var at = Array.FindIndex(include, v => OptionToggle.Same(v.ToString(), name));
        if (at >= 0)
          option.CurrentListOptionIndex = at;
        return at >= 0;
      }
      var index = Add(englishName, set, () => include[option.CurrentListOptionIndex].ToString(), string.Join("/", include));
      option = m_options[^1];
      option.CurrentListOptionIndex = Math.Max(0, Array.IndexOf(include, defaultValue));
      return index;
    }

    int Add(string englishName, Func<string, bool> set, Func<string> show, string valuePrompt)
    {
      m_options.Add(new CommandLineOption(englishName, m_options.Count + 1, set, show, valuePrompt));
      return m_options.Count;
    }

    /// <summary>
    /// Reads answers until one fits: Escape (or no answer left) cancels; Enter gives the default
    /// number, or nothing where that is accepted, else cancels; an option name picks the option;
    /// a number is a number where accepted; anything else goes to the getter's own reader.
    /// </summary>
    internal GetResult Fetch(Func<string, GetResult> read)
    {
      m_option = null;
      var options = m_options.Count > 0 ? $" ( {string.Join(" ", m_options)} )" : "";
      var prompt = m_prompt + options + (m_default_number is double d ? FormattableString.Invariant($" <{d}>") : "");
      while (true)
      {
        var token = RhinoApp.NextToken(prompt);
        if (token is null || OptionToggle.Same(token, "Escape"))
          return m_result = GetResult.Cancel;
        if (OptionToggle.Same(token, "Enter"))
        {
          m_number = m_default_number ?? 0;
          return m_result = m_default_number.HasValue ? GetResult.Number : m_accept_nothing ? GetResult.Nothing : GetResult.Cancel;
        }
        var name = token.Split('=')[0];
        var option = m_options.FirstOrDefault(o => OptionToggle.Same(o.EnglishName, name));
        if (option != null)
        {
          if (option.Pick(name.Length < token.Length ? token[(name.Length + 1)..] : null))
          {
            m_option = option;
            return m_result = GetResult.Option;
          }
        }
        else if (m_accept_number && double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) && (m_accept_zero || number != 0))
        {
          m_number = number;
          return m_result = GetResult.Number;
        }
        else if (read(token) is var result && result != GetResult.NoResult)
        {
          return m_result = result;
        }
        RhinoApp.WriteLine($"Invalid answer: {token}");
      }
    }
  }

  public class GetPointMouseEventArgs : EventArgs
  {
    internal GetPointMouseEventArgs(RhinoViewport viewport, Point3d point)
    {
      Viewport = viewport;
      Point = point;
    }

    public RhinoViewport Viewport { get; }
    public Point3d Point { get; }
  }

  public class GetPointDrawEventArgs : DrawEventArgs
  {
    internal GetPointDrawEventArgs(RhinoDoc doc, RhinoViewport viewport) : base(doc, viewport)
    {
    }
  }

  /// <summary>
  /// Takes a point as x,y,z or x,y. Before returning it raises mouse-move and dynamic-draw once at
  /// the point, as a mouse at the pick would.
  /// </summary>
  public class GetPoint : GetBaseClass
  {
    Point3d m_point;
    Line? m_constraint;

    public event EventHandler<GetPointMouseEventArgs> MouseMove;
    public event EventHandler<GetPointDrawEventArgs> DynamicDraw;

    public Point3d Point() => m_point;

    /// <summary>
    /// Shows a distance and a rubber band on screen; there is none.
    /// </summary>
    public void SetBasePoint(Point3d basePoint, bool showDistanceInStatusBar)
    {
    }

    public void DrawLineFromPoint(Point3d startPoint, bool showDistanceInStatusBar)
    {
    }

    /// <summary>
    /// Later points are moved onto the line.
    /// </summary>
    public bool Constrain(Line line)
    {
      m_constraint = line;
      return line.Length > 0;
    }

    protected virtual void OnMouseMove(GetPointMouseEventArgs e) => MouseMove?.Invoke(this, e);
    protected virtual void OnDynamicDraw(GetPointDrawEventArgs e) => DynamicDraw?.Invoke(this, e);

    public GetResult Get()
    {
      return Fetch(token =>
      {
        var xyz = token.Split(',').Select(t => double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : double.NaN).ToArray();
        if (xyz.Length < 2 || xyz.Length > 3 || xyz.Any(double.IsNaN))
          return GetResult.NoResult;
        m_point = new Point3d(xyz[0], xyz[1], xyz.Length > 2 ? xyz[2] : 0);
        if (m_constraint is Line line)
        {
          var direction = line.To - line.From;
          m_point = line.From + direction * ((m_point - line.From) * direction / (direction * direction));
        }
        var viewport = View().ActiveViewport;
        OnMouseMove(new GetPointMouseEventArgs(viewport, m_point));
        OnDynamicDraw(new GetPointDrawEventArgs(RhinoDoc.ActiveDoc, viewport));
        return GetResult.Point;
      });
    }
  }

  /// <summary>
  /// Takes All: every document object that passes the geometry filter.
  /// </summary>
  public class GetObject : GetBaseClass
  {
    readonly List<ObjRef> m_objects = new List<ObjRef>();

    public bool GroupSelect { get; set; }
    public bool SubObjectSelect { get; set; }
    public ObjectType GeometryFilter { get; set; }
    public int ObjectCount => m_objects.Count;

    public ObjRef Object(int index) => m_objects[index];

    /// <summary>
    /// Grips are not shown here.
    /// </summary>
    public void EnableIgnoreGrips(bool enable)
    {
    }

    public GetResult GetMultiple(int minimumNumber, int maximumNumber)
    {
      return Fetch(token =>
      {
        var picked = RhinoDoc.ActiveDoc.Objects.Where(o => GeometryFilter == ObjectType.None || (GeometryFilter & TypeOf(o.Geometry)) != 0).ToList();
        if (!OptionToggle.Same(token, "All") || picked.Count < minimumNumber)
          return GetResult.NoResult;
        m_objects.Clear();
        m_objects.AddRange(picked.Take(maximumNumber > 0 ? maximumNumber : picked.Count).Select(o => new ObjRef(o)));
        return GetResult.Object;
      });
    }

    static ObjectType TypeOf(GeometryBase geometry) => geometry switch
    {
      Rhino.Geometry.Point => ObjectType.Point,
      PointCloud => ObjectType.PointSet,
      Curve => ObjectType.Curve,
      Brep => ObjectType.Brep,
      Mesh => ObjectType.Mesh,
      _ => ObjectType.None,
    };
  }

  public class GetOption : GetBaseClass
  {
    public GetResult Get() => Fetch(_ => GetResult.NoResult);
  }

  /// <summary>
  /// Takes the next answer as text.
  /// </summary>
  public class GetString : GetBaseClass
  {
    string m_string;

    public string StringResult() => m_string;
    public GetResult GetLiteralString() => Get();

    public GetResult Get()
    {
      return Fetch(token =>
      {
        m_string = token;
        return GetResult.String;
      });
    }
  }
}
