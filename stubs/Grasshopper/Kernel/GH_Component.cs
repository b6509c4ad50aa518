// Stand-in for Grasshopper, written for this project: Grasshopper can't be had here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
  /// <summary>
  /// A component as the host runs it: created with its parameters registered, given input values,
  /// solved once, leaving its outputs in the output parameters and its messages in RuntimeMessages.
  /// </summary>
  public abstract class GH_Component
  {
    private readonly List<IGH_Param> m_inputs = new List<IGH_Param>();
    private readonly List<IGH_Param> m_outputs = new List<IGH_Param>();

    /// <summary>
    /// The description, category and subCategory arguments are dropped here, unlike Grasshopper,
    /// where a component keeps them as its Description, Category and SubCategory.
    /// </summary>
    protected GH_Component(string name, string nickname, string description, string category, string subCategory)
    {
      Name = name;
      NickName = nickname;
      RegisterInputParams(new GH_InputParamManager(m_inputs));
      RegisterOutputParams(new GH_OutputParamManager(m_outputs));
    }

    public string Name { get; }

    public string NickName { get; }

    public string Message { get; set; }

    public IReadOnlyList<IGH_Param> Outputs => m_outputs;

    public List<(GH_RuntimeMessageLevel Level, string Text)> RuntimeMessages { get; } = new List<(GH_RuntimeMessageLevel, string)>();

    public abstract GH_Exposure Exposure { get; }

    public abstract Guid ComponentGuid { get; }

    public Bitmap IconImage => Icon;

    protected abstract Bitmap Icon { get; }

    protected abstract void RegisterInputParams(GH_InputParamManager parameters);

    protected abstract void RegisterOutputParams(GH_OutputParamManager parameters);

    protected abstract void SolveInstance(IGH_DataAccess data);

    /// <summary>
    /// The absolute tolerance of the host's document, as the Rhino stand-in's document has it.
    /// </summary>
    protected static double DocumentTolerance() => 0.001;

    public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text) => RuntimeMessages.Add((level, text));

    public IGH_Param Input(string nameOrNickname) => Find(m_inputs, nameOrNickname);

    public IGH_Param Output(string nameOrNickname) => Find(m_outputs, nameOrNickname);

    /// <summary>
    /// Sets the given inputs (by name or nickname; an array gives a list input its items, null empties
    /// an input), then solves once. An input left alone keeps its registered default. A required input
    /// without data stops the solve with a warning, as the host does.
    /// </summary>
    public void Solve(params (string Input, object Value)[] inputs)
    {
      foreach (var (key, value) in inputs)
      {
        var data = (Input(key) ?? throw new ArgumentException($"{Name} has no input {key}")).Data;
        data.Clear();
        if (value is Array items)
          data.AddRange(items.Cast<object>());
        else if (value != null)
          data.Add(value);
      }
      RuntimeMessages.Clear();
      m_outputs.ForEach(p => p.Data.Clear());
      var missing = m_inputs.FirstOrDefault(p => !p.Optional && p.Data.Count == 0);
      if (missing != null)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Input parameter {missing.Name} failed to collect data");
        return;
      }
      try
      {
        SolveInstance(new DataAccess(this));
      }
      catch (Exception ex)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solution exception: " + ex.Message);
      }
    }

    private static IGH_Param Find(List<IGH_Param> parameters, string key) =>
      parameters.Find(p => string.Equals(p.Name, key, StringComparison.OrdinalIgnoreCase))
      ?? parameters.Find(p => string.Equals(p.NickName, key, StringComparison.OrdinalIgnoreCase));

    private static int Add(List<IGH_Param> parameters, string name, string nickname, GH_ParamAccess access, Type type, object @default = null)
    {
      var parameter = new Param(name, nickname, access, type);
      if (@default != null)
        parameter.Data.Add(@default);
      parameters.Add(parameter);
      return parameters.Count - 1;
    }

    protected class GH_InputParamManager
    {
      private readonly List<IGH_Param> m_params;

      internal GH_InputParamManager(List<IGH_Param> parameters)
      {
        m_params = parameters;
      }

      public IGH_Param this[int index] => m_params[index];

      /// <summary>
      /// The description argument is ignored in this stub, unlike Grasshopper, where each parameter
      /// keeps it as its Description.
      /// </summary>
      public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, string @default) =>
        Add(m_params, name, nickname, access, typeof(string), @default);

      public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double @default) =>
        Add(m_params, name, nickname, access, typeof(double), @default);

      public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int @default) =>
        Add(m_params, name, nickname, access, typeof(int), @default);

      public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access, Plane @default) =>
        Add(m_params, name, nickname, access, typeof(Plane), @default);

      public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) =>
        Add(m_params, name, nickname, access, typeof(Point3d));

      public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) =>
        Add(m_params, name, nickname, access, typeof(Mesh));
    }

    protected class GH_OutputParamManager
    {
      private readonly List<IGH_Param> m_params;

      internal GH_OutputParamManager(List<IGH_Param> parameters)
      {
        m_params = parameters;
      }

      /// <summary>
      /// Output descriptions are dropped here as well, while Grasshopper keeps them on the
      /// parameter.
      /// </summary>
      public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) =>
        Add(m_params, name, nickname, access, typeof(string));

      public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access) =>
        Add(m_params, name, nickname, access, typeof(bool));

      public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) =>
        Add(m_params, name, nickname, access, typeof(Curve));

      public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) =>
        Add(m_params, name, nickname, access, typeof(Mesh));
    }

    private sealed class Param : IGH_Param
    {
      public Param(string name, string nickname, GH_ParamAccess access, Type type)
      {
        Name = name;
        NickName = nickname;
        Access = access;
        Type = type;
      }

      public string Name { get; }

      public string NickName { get; }

      public GH_ParamAccess Access { get; }

      public Type Type { get; }

      public bool Optional { get; set; }

      public List<object> Data { get; } = new List<object>();
    }

    /// <summary>
    /// Hands the inputs' data to a solve, converting a value to a type that wraps it (a point to a
    /// GH_Point), and takes the outputs it sets.
    /// </summary>
    private sealed class DataAccess : IGH_DataAccess
    {
      private readonly GH_Component m_component;

      public DataAccess(GH_Component component)
      {
        m_component = component;
      }

      public bool GetData<T>(int index, ref T destination)
      {
        var data = m_component.m_inputs[index].Data;
        if (data.Count == 0 || !TryCast(data[0], out T value))
          return false;
        destination = value;
        return true;
      }

      public bool GetDataList<T>(int index, List<T> list)
      {
        foreach (var item in m_component.m_inputs[index].Data)
        {
          if (!TryCast(item, out T value))
            return false;
          list.Add(value);
        }
        return list.Count > 0;
      }

      public bool SetData(int paramIndex, object data) => SetDataList(paramIndex, new[] { data });

      public bool SetDataList(int paramIndex, IEnumerable data)
      {
        m_component.m_outputs[paramIndex].Data.AddRange(data.Cast<object>());
        return true;
      }

      private bool TryCast<T>(object item, out T value)
      {
        value = default;
        if (item is T direct)
          value = direct;
        else if (typeof(T).GetConstructor(new[] { item.GetType() }) is { } wrap)
          value = (T)wrap.Invoke(new[] { item });
        else
        {
          m_component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {item.GetType().Name} to {typeof(T).Name}");
          return false;
        }
        return true;
      }
    }
  }
}
