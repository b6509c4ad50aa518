// Stand-in for Grasshopper 2's file input and output (GrasshopperIO), written for this project: Grasshopper 2 can't be had here.
using System;

namespace GrasshopperIO
{
  /// <summary>Reads a saved object back (no file format here).</summary>
  public interface IReader
  {
  }

  /// <summary>The id a class is saved under.</summary>
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class IoIdAttribute : Attribute
  {
    public IoIdAttribute(string id)
    {
      Id = new Guid(id);
    }

    public Guid Id { get; }
  }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class AuthorAttribute : Attribute
  {
    public AuthorAttribute(string name)
    {
      Name = name;
    }

    public string Name { get; }
  }
}
