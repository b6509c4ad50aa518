using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PolyhedraCommon.Library
{
  /// <summary>
  /// The catalogue: every Polyhedron type of this assembly that has a PolyhedronAttribute, with
  /// its category. Categories[0] is "All", standing for every entry.
  /// </summary>
  public sealed class PolyhedronTable
  {
    public sealed class Entry
    {
      internal Entry(int category, Type type)
      {
        Category = category;
        Type = type;
        Name = type.GetCustomAttribute<PolyhedronAttribute>(false).Name;
      }

      /// <summary>Index into Categories.</summary>
      public int Category { get; }
      public Type Type { get; }
      internal string Name { get; }
    }

    private const string AllCategories = "All";

    public static PolyhedronTable ThePolyhedronTable { get; } = new PolyhedronTable();

    private readonly List<string> m_categories = new List<string> { AllCategories };
    private readonly List<Entry> m_entries = new List<Entry>();

    private PolyhedronTable()
    {
      var types = typeof(Polyhedron).Assembly.GetTypes()
        .Where(t => !t.IsAbstract && t.IsSubclassOf(typeof(Polyhedron)) && t.IsDefined(typeof(PolyhedronAttribute), false))
        .Select(t => (Type: t, Category: ((Polyhedron)Activator.CreateInstance(t)).Category))
        .OrderBy(t => t.Category, StringComparer.Ordinal)
        .ThenBy(t => t.Type.MetadataToken)
        .ToList();
      m_categories.AddRange(types.Select(t => t.Category).Distinct());
      m_entries.AddRange(types.Select(t => new Entry(m_categories.IndexOf(t.Category), t.Type)));
    }

    public IReadOnlyList<Entry> Entries => m_entries;
    public IReadOnlyList<string> Categories => m_categories;

    /// <summary>
    /// The names in the category, all names for "All"; empty for an unknown category.
    /// </summary>
    public string[] ItemsByCategory(string category)
    {
      int index = m_categories.FindIndex(c => string.Equals(c, category, StringComparison.OrdinalIgnoreCase));
      return m_entries.Where(e => index == 0 || e.Category == index).Select(e => e.Name).ToArray();
    }

    /// <summary>The type with this display name, ignoring case; null when there is none.</summary>
    public Type FindByName(string name)
    {
      return m_entries.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase))?.Type;
    }

    /// <summary>The type with this class name (e.g. "AugmentedDodecahedron"); null when there is none.</summary>
    public Type FindByType(string name)
    {
      return m_entries.FirstOrDefault(e => string.Equals(e.Type.Name, name, StringComparison.OrdinalIgnoreCase))?.Type;
    }
  }
}
