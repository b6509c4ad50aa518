/*
 * Wraps the shared polyhedron table as a filterable, sortable list for the panel. Each
 * PolyhedronItem reads its name, notation and counts from its type's PolyhedronAttribute and
 * builds a mesh from that type on demand. PolyhedronViewModel fills one FilterCollection with
 * every table entry, filters it by category and name text, and sorts it by the chosen column with
 * a name tie-break. It raises SelectedPolyhedronChanged with the new item's mesh when the
 * selection changes through SelectedItem or OnSelectedItemChanged.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.UI;

namespace RhinoPolyhedra.Commands.PolyhedronCommand
{
  internal class PolyhedronItem : ViewModel
  {
    public PolyhedronItem(int category, Type type)
    {
      Category = category;
      Type = type;
      PolyhedraCommon.Library.PolyhedronAttribute attribute = type.GetCustomAttribute(typeof(PolyhedraCommon.Library.PolyhedronAttribute), false) as PolyhedraCommon.Library.PolyhedronAttribute;
      // Without the attribute, the descriptive properties keep their defaults: null strings, zero
      // counts and false.
      if (attribute != null)
      {
        Name = attribute.Name;
        Notation = attribute.Notation;
        VertexCount = attribute.VertexCount;
        FaceCount = attribute.FaceCount;
        IsSolid = attribute.IsSolid;
      }
    }
    public int Category { get; }
    public Type Type { get; }
    public string TypeName => Type.Name;
    public string Name { get; }
    public string Notation { get; }
    public int VertexCount { get; }
    public int FaceCount { get; }
    public bool IsSolid { get; }

    /// <summary>
    /// Each read creates a new instance and builds a fresh mesh, passing 1.0e-3 to ToMesh. It
    /// returns null if the type is not a Polyhedron or Create fails.
    /// </summary>
    public Mesh Mesh
    {
      get
      {
        PolyhedraCommon.Library.Polyhedron polyhedron = Activator.CreateInstance(Type) as PolyhedraCommon.Library.Polyhedron;
        if (polyhedron != null)
        {
          if (polyhedron.Create())
          {
            return polyhedron.ToMesh(1.0e-3);
          }
        }

        return null;
      }
    }
  }

  internal class PolyhedronViewModel : ViewModel
  {
    internal class SelectedPolyhedronChangedEventArgs : EventArgs
    {
      public SelectedPolyhedronChangedEventArgs(Mesh mesh)
      {
        Mesh = mesh;
      }
      public Mesh Mesh { get; private set; }
    }

    internal delegate void SelectedPolyhedronChangedHandler(SelectedPolyhedronChangedEventArgs args);
    /// <summary>
    /// A public delegate field rather than an event, so any holder can assign or invoke it; the
    /// form adds its handler with +=.
    /// </summary>
    public SelectedPolyhedronChangedHandler SelectedPolyhedronChanged;

    private string m_filter_text = string.Empty;
    public Eto.Forms.FilterCollection<PolyhedronItem> Collection { get; }
    public List<string> Categories { get; }

    public enum SortMethod
    {
      Name = 0,
      Notation = 1,
      VertexCount = 2,
      FaceCount = 3,
      Solid = 4,
    }

    private SortMethod m_sort_method;
    private bool m_sort_ascending;
    private int m_selected_category;
    private int m_selected_row;
    private PolyhedronItem m_selected_item;

    public PolyhedronViewModel()
    {
      Collection = new Eto.Forms.FilterCollection<PolyhedronItem>();
      Categories = new List<string>();
      m_sort_method = SortMethod.Name;
      m_sort_ascending = true;
      FillCollections();
    }

    private void FillCollections()
    {
      var table = PolyhedraCommon.Library.PolyhedronTable.ThePolyhedronTable;
      foreach (var e in table.Entries)
      {
        Collection.Add(new PolyhedronItem(e.Category, e.Type));
      }

      Categories.AddRange(table.Categories);

      // Sort and Filter are installed before the first Refresh so the initial view is already
      // filtered and ordered.
      Collection.Sort = SortProc;
      Collection.Filter = FilterProc;
      Collection.Refresh();
    }

    public void SetSortMethod(SortMethod sortMethod)
    {
      // Re-choosing the current column toggles the direction, while a new column starts ascending.
      // For example, VertexCount twice gives descending, then Name gives ascending.
      if (m_sort_method == sortMethod)
      {
        m_sort_ascending = !m_sort_ascending;
      }
      else
      {
        m_sort_method = sortMethod;
        m_sort_ascending = true;
      }
      Collection.Refresh();
    }
    private bool FilterProc(PolyhedronItem a)
    {
      // Category 0 passes every item. Otherwise, the item's category index must match the
      // drop-down index.
      bool rc = (SelectedCategory == 0) || (SelectedCategory == a.Category);
      if (rc)
      {
        if (!string.IsNullOrEmpty(m_filter_text))
        {
          // Case-insensitive substring match on Name only. For example, "cube" matches "Truncated
          // Cube".
          rc = a.Name.ToLower(CultureInfo.InvariantCulture).Contains(m_filter_text.ToLower(CultureInfo.InvariantCulture));
        }
      }
      return rc;
    }

    private int CompareNotation(string a, string b)
    {
      // Empty notations are replaced with a run of 'Z's, which pushes them toward the end in
      // ascending order.
      if (String.IsNullOrEmpty(a))
      {
        a = "ZZZZZZZZ";
      }
      if (String.IsNullOrEmpty(b))
      {
        b = "ZZZZZZZZ";
      }
      if (!m_sort_ascending)
        return PolyhedraCommon.PolyhedraUtils.StrCmpLogicalW(b, a);
      else
        return PolyhedraCommon.PolyhedraUtils.StrCmpLogicalW(a, b);
    }
    private int SortProc(PolyhedronItem a, PolyhedronItem b)
    {
      int rc = 0;
      // SortMethod.Name has no case, so rc stays 0 and the name comparison below orders the list.
      // Booleans compare false before true, so ascending Solid lists non-solids first.
      switch (m_sort_method)
      {
        case SortMethod.Notation:
          rc = CompareNotation(a.Notation, b.Notation);
          break;
        case SortMethod.VertexCount:
          rc = (m_sort_ascending ? a.VertexCount.CompareTo(b.VertexCount) : b.VertexCount.CompareTo(a.VertexCount));
          break;
        case SortMethod.FaceCount:
          rc = (m_sort_ascending ? a.FaceCount.CompareTo(b.FaceCount) : b.FaceCount.CompareTo(a.FaceCount));
          break;
        case SortMethod.Solid:
          rc = (m_sort_ascending ? a.IsSolid.CompareTo(b.IsSolid) : b.IsSolid.CompareTo(a.IsSolid));
          break;
      }
      // Ties under any column fall back to the name, in the same direction.
      if (rc == 0)
      {
        rc = (m_sort_ascending ? PolyhedraCommon.PolyhedraUtils.StrCmpLogicalW(a.Name, b.Name) : PolyhedraCommon.PolyhedraUtils.StrCmpLogicalW(b.Name, a.Name));
      }
      return rc;
    }
    public void RaiseSelectedPolyhedronChanged(Mesh mesh)
    {
      SelectedPolyhedronChanged?.Invoke(new SelectedPolyhedronChangedEventArgs(mesh));
    }
    public void Refresh()
    {
      Collection.Refresh();
    }
    public string FilterText
    {
      get { return m_filter_text; }
      set
      {
        if (SetProperty(value, ref m_filter_text, nameof(FilterText)))
        {
          Collection.Refresh();
        }
      }
    }
    public int SelectedCategory
    {
      get { return m_selected_category; }
      set
      {
        if (SetProperty(value, ref m_selected_category, nameof(SelectedCategory)))
        {
          Collection.Refresh();
          // The filtered list changed, so the selection moves to the first row, and through the
          // grid binding the grid follows.
          SelectedRow = 0;
        }
      }
    }
    public int SelectedRow
    {
      get { return m_selected_row; }
      set
      {
        SetProperty(value, ref m_selected_row, nameof(SelectedRow));
      }
    }
    public PolyhedronItem SelectedItem
    {
      get { return m_selected_item; }
      set
      {
        if (SetProperty(value, ref m_selected_item, nameof(SelectedItem)))
        {
          // Reading Mesh here builds a new mesh, or gives null when the selection is cleared.
          RaiseSelectedPolyhedronChanged(m_selected_item?.Mesh);
        }
      }
    }

    public int SetSelectedRowByName(string name)
    {
      if (!string.IsNullOrEmpty(name))
      {
        int row = 0;
        // Positions are counted in the order Collection enumerates. If no item matches,
        // SelectedRow is left unchanged and 0 is returned.
        foreach (var item in Collection)
        {
          if (item.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
          {
            SelectedRow = row;
            return row;
          }

          row++;
        }
      }
      return 0;
    }

    public void OnSelectedItemChanged(PolyhedronItem item)
    {
      // Assigns the field directly, skipping SetProperty, so re-selecting the same item still
      // rebuilds and re-sends the mesh. A null item is stored silently, with no notification or
      // event.
      m_selected_item = item;
      if (m_selected_item != null)
      {
        RaisePropertyChanged(() => SelectedItem);
        RaiseSelectedPolyhedronChanged(m_selected_item.Mesh);
      }
    }

    public Type FindByName(string name)
    {
      return PolyhedraCommon.Library.PolyhedronTable.ThePolyhedronTable.FindByName(name);
    }
    public Type FindByType(string name)
    {
      return PolyhedraCommon.Library.PolyhedronTable.ThePolyhedronTable.FindByType(name);
    }
  }
}
