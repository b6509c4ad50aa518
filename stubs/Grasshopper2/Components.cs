// Stand-in for Grasshopper 2, written for this project: Grasshopper 2 can't be had here.
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper2.Data.Meta;
using Grasshopper2.Parameters;
using Grasshopper2.UI;
using Grasshopper2.UI.Icon;
using GrasshopperIO;
using Rhino.Geometry;

namespace Grasshopper2.Components
{
  /// <summary>
  /// A component as the host runs it: created by its constructor, which adds its inputs and outputs;
  /// <see cref="Solve"/> gives the inputs their data, processes once and collects outputs and errors.
  /// </summary>
  public abstract class Component
  {
    private readonly List<InputParameter> m_inputs = new List<InputParameter>();
    private readonly List<OutputParameter> m_outputs = new List<OutputParameter>();
    private readonly List<Message> m_errors = new List<Message>();

    protected Component(Nomen nomen)
    {
      Nomen = nomen;
      AddInputs(new InputAdder(m_inputs));
      AddOutputs(new OutputAdder(m_outputs));
    }

    protected Component(IReader reader)
    {
      // Constructing from a reader always throws here, unlike Grasshopper 2, which uses this
      // constructor to restore a saved component.
      throw new NotSupportedException("This host reads no saved files.");
    }

    public Nomen Nomen { get; }
    public IIcon? Icon => IconInternal;
    public IReadOnlyList<InputParameter> Inputs => m_inputs;
    public IReadOnlyList<OutputParameter> Outputs => m_outputs;
    /// <summary>The errors the last solve reported.</summary>
    public IReadOnlyList<Message> Errors => m_errors;

    /// <summary>The input with this name or nickname (any case).</summary>
    public InputParameter Input(string name)
    {
      return m_inputs.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
        ?? m_inputs.FirstOrDefault(p => string.Equals(p.Nickname, name, StringComparison.OrdinalIgnoreCase))
        ?? throw new ArgumentException($"{Nomen.Name} has no input '{name}'; inputs: {string.Join(", ", m_inputs.Select(p => $"{p.Name} ({p.Nickname})"))}");
    }

    /// <summary>
    /// Gives each named input its value (an array gives a list of items), processes once and
    /// collects the outputs' values and the errors. An input not given uses the value its Set gave,
    /// or has no data.
    /// </summary>
    public void Solve(params (string Input, object Value)[] data)
    {
      var given = m_inputs.Select(p => p.Default is null ? Array.Empty<object>() : new[] { p.Default }).ToArray();
      foreach (var (name, value) in data)
        given[m_inputs.IndexOf(Input(name))] = value is Array items ? items.Cast<object>().ToArray() : new[] { value };
      m_errors.Clear();
      foreach (var output in m_outputs)
        output.Values = Array.Empty<object>();
      Process(new DataAccess(this, given));
    }

    protected virtual IIcon? IconInternal => null;

    protected abstract void AddInputs(InputAdder inputs);

    protected abstract void AddOutputs(OutputAdder outputs);

    protected abstract void Process(IDataAccess access);

    private sealed class DataAccess : IDataAccess
    {
      private readonly Component m_component;
      private readonly object[][] m_given;

      public DataAccess(Component component, object[][] given)
      {
        m_component = component;
        m_given = given;
      }

      public bool GetItem<T>(int index, out T value)
      {
        bool found = GetItemArray(index, out T[] values);
        value = found ? values[0] : default;
        return found;
      }

      public bool GetItemArray<T>(int index, out T[] values)
      {
        values = m_given[index].OfType<T>().ToArray();
        return values.Length > 0;
      }

      public void SetItem<T>(int index, T value) => SetTwig(index, new[] { value });

      public void SetTwig<T>(int index, IEnumerable<T> values)
      {
        m_component.m_outputs[index].Values = values?.Where(v => v is not null).Cast<object>().ToArray() ?? Array.Empty<object>();
      }

      public void AddError(string title, string text) => m_component.m_errors.Add(new Message(title, text));
    }
  }

  /// <summary>What a component's Process reads its inputs from and writes its outputs and errors to.</summary>
  public interface IDataAccess
  {
    bool GetItem<T>(int index, out T value);

    bool GetItemArray<T>(int index, out T[] values);

    void SetItem<T>(int index, T value);

    void SetTwig<T>(int index, IEnumerable<T> values);

    void AddError(string title, string text);
  }

  /// <summary>Adds a component's inputs, in order; Requirement is not enforced by this host.</summary>
  public sealed class InputAdder
  {
    private readonly List<InputParameter> m_inputs;

    internal InputAdder(List<InputParameter> inputs)
    {
      m_inputs = inputs;
    }

    public InputParameter<string> AddText(string name, string nickname, string description, Access access = Access.Item, Requirement requirement = Requirement.MustExist) => Add<string>(name, nickname, description, access);

    public InputParameter<Point3d> AddPoint(string name, string nickname, string description, Access access = Access.Item, Requirement requirement = Requirement.MustExist) => Add<Point3d>(name, nickname, description, access);

    public InputParameter<Plane> AddPlane(string name, string nickname, string description, Access access = Access.Item, Requirement requirement = Requirement.MustExist) => Add<Plane>(name, nickname, description, access);

    public InputParameter<double> AddNumber(string name, string nickname, string description, Access access = Access.Item, Requirement requirement = Requirement.MustExist) => Add<double>(name, nickname, description, access);

    public InputParameter<int> AddInteger(string name, string nickname, string description, Access access = Access.Item, Requirement requirement = Requirement.MustExist) => Add<int>(name, nickname, description, access);

    public InputParameter<Mesh> AddMesh(string name, string nickname, string description, Access access = Access.Item, Requirement requirement = Requirement.MustExist) => Add<Mesh>(name, nickname, description, access);

    private InputParameter<T> Add<T>(string name, string nickname, string description, Access access)
    {
      var input = new InputParameter<T>(name, nickname, description, access);
      m_inputs.Add(input);
      return input;
    }
  }

  /// <summary>Adds a component's outputs, in order.</summary>
  public sealed class OutputAdder
  {
    private readonly List<OutputParameter> m_outputs;

    internal OutputAdder(List<OutputParameter> outputs)
    {
      m_outputs = outputs;
    }

    public OutputParameter AddText(string name, string nickname, string description, Access access = Access.Item) => Add(name, nickname, description, access);

    public OutputParameter AddCurve(string name, string nickname, string description, Access access = Access.Item) => Add(name, nickname, description, access);

    public OutputParameter AddMesh(string name, string nickname, string description, Access access = Access.Item) => Add(name, nickname, description, access);

    public OutputParameter AddBoolean(string name, string nickname, string description, Access access = Access.Item) => Add(name, nickname, description, access);

    private OutputParameter Add(string name, string nickname, string description, Access access)
    {
      var output = new OutputParameter(name, nickname, description, access);
      m_outputs.Add(output);
      return output;
    }
  }
}
