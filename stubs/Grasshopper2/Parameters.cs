// Stand-in for Grasshopper 2, written for this project: Grasshopper 2 can't be had here.
using System;
using System.Collections.Generic;

namespace Grasshopper2.Parameters
{
  /// <summary>How many items a parameter takes: one, or a list of them.</summary>
  public enum Access
  {
    Item,
    List,
    Twig,
  }

  /// <summary>Whether an input must have data (this host does not enforce it).</summary>
  public enum Requirement
  {
    MustExist,
    MayBeMissing,
    NotRecommended,
    Optional,
  }

  public abstract class Parameter
  {
    protected Parameter(string name, string nickname, string description, Access access)
    {
      Name = name;
      Nickname = nickname;
      Description = description;
      Access = access;
    }

    public string Name { get; }
    public string Nickname { get; }
    public string Description { get; }
    public Access Access { get; protected set; }
  }

  /// <summary>A component input: the kind of value it takes and the value its Set gave.</summary>
  public abstract class InputParameter : Parameter
  {
    protected InputParameter(string name, string nickname, string description, Access access)
      : base(name, nickname, description, access)
    {
    }

    public abstract Type ValueType { get; }
    /// <summary>The value used when the input is given no data; null when none was set.</summary>
    public object? Default { get; protected set; }
  }

  public sealed class InputParameter<T> : InputParameter
  {
    internal InputParameter(string name, string nickname, string description, Access access)
      : base(name, nickname, description, access)
    {
    }

    public override Type ValueType => typeof(T);

    public void Set(T value)
    {
      Default = value;
    }
  }

  /// <summary>A component output and the values the last solve gave it.</summary>
  public sealed class OutputParameter : Parameter
  {
    internal OutputParameter(string name, string nickname, string description, Access access)
      : base(name, nickname, description, access)
    {
    }

    public IReadOnlyList<object> Values { get; internal set; } = Array.Empty<object>();

    public void MarkList()
    {
      Access = Access.List;
    }
  }
}
