/*
 * Builds an Eto panel for browsing polyhedra: a preview viewport on top, then a category drop-down
 * and a searchable, sortable grid. The controls bind to the panel's DataContext, a
 * PolyhedronViewModel, for categories, filter text, rows and selected row, while grid clicks call
 * back into that view model. When the view model reports a newly selected mesh, the panel hands it
 * to its conduit and reframes the viewport on it. The conduit is enabled while the panel is
 * loaded, and the viewport control is released on dispose.
 */
using System;
using Eto.Forms;
using Eto.Drawing;
using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Display;
using Rhino.Geometry;

namespace RhinoPolyhedra.Commands.PolyhedronCommand
{
  internal class PolyhedronForm : Panel
  {
    #region members
    private PolyhedronViewModel m_viewModel;

    private GridView m_gridView;
    private ViewportControl m_viewportControl;
    private PolyhedronConduit m_conduit;

    #endregion

    #region construction

    /// <summary>
    /// Bindings resolve against the panel's DataContext, not m_viewModel; the stored view model is
    /// used only to subscribe to SelectedPolyhedronChanged.
    /// </summary>
    public PolyhedronForm(PolyhedronViewModel viewModel)
    {
      m_viewModel = viewModel;
      var labelCategory = new LabelSeparator { Text = "Category" };
      var labelPolyhedron = new LabelSeparator { Text = "Polyhedron" };

      m_viewportControl = CreateViewportControl();

      // The conduit needs the viewport's id, so it is created after the viewport control.
      m_conduit = CreateConduit(m_viewportControl);

      var dropDown = CreateDropDown();
      var searchBox = CreateSearchBox();
      m_gridView = CreateGridView();

      var viewportLayout = new TableLayout();
      viewportLayout.Rows.Add(new TableRow(new TableCell(m_viewportControl)));

      var categoryLayout = new RhinoDialogTableLayout(false) { new TableRow(new TableCell(dropDown)) };
      var polyhedronLayout = new RhinoDialogTableLayout(false) { new TableRow(new TableCell(searchBox)), new TableRow(new TableCell(m_gridView)) };

      // Only the viewport row and the polyhedron list row scale with the panel's height; the
      // labels and the drop-down keep their natural height.
      Content = new RhinoDialogTableLayout(false)
      {
        { new TableRow(new TableCell(viewportLayout)) { ScaleHeight = true } },
        labelCategory,
        categoryLayout,
        labelPolyhedron,
        { new TableRow(new TableCell(polyhedronLayout)) { ScaleHeight = true } },
      };

      m_viewModel.SelectedPolyhedronChanged += OnSelectedPolyhedronChanged;
    }
    #endregion

    #region controls

    private DropDown CreateDropDown()
    {
      var dropDown = new DropDown();

      dropDown.BindDataContext(c => c.DataStore, (PolyhedronViewModel m) => m.Categories);
      dropDown.SelectedIndexBinding.BindDataContext((PolyhedronViewModel m) => m.SelectedCategory);
      dropDown.SelectedIndexChanged += (object sender, EventArgs e) =>
      {
        m_gridView.Focus();
      };

      return dropDown;
    }
    private SearchBox CreateSearchBox()
    {
      var searchBox = new SearchBox
      {
        PlaceholderText = "Search"
      };

      // Changing FilterText refreshes the collection when the value differs; the KeyUp handler
      // below also refreshes on every key release.
      searchBox.TextBinding.BindDataContext((PolyhedronViewModel m) => m.FilterText);
      searchBox.KeyUp += (object sender, KeyEventArgs e) =>
      {
        if (DataContext is PolyhedronViewModel viewModel)
        {
          viewModel.Refresh();
        }
      };

      return searchBox;
    }

    private GridView CreateGridView()
    {
      var grid = new GridView
      {
        AllowColumnReordering = false,
        AllowMultipleSelection = false
      };

      grid.BindDataContext(c => c.DataStore, (PolyhedronViewModel m) => m.Collection);
      // Two-way binding between the grid's SelectedRow and the view model's SelectedRow, listening
      // to SelectedRowsChanged. A view-model change such as the reset to 0 on a category switch,
      // or SetSelectedRowByName, therefore moves the grid selection.
      grid.BindDataContext(
        Binding.Delegate<GridView, int>(
          c => c.SelectedRow,
          (c, i) => c.SelectedRow = i,
          (c, eh) => c.SelectedRowsChanged += eh,
          (c, eh) => c.SelectedRowsChanged -= eh),
        Binding.Property((PolyhedronViewModel m) => m.SelectedRow));

      // Selection goes to OnSelectedItemChanged rather than the SelectedItem setter. A cleared
      // selection passes a null item, which updates no preview.
      grid.SelectionChanged += (object sender, EventArgs args) =>
      {
        if ((DataContext is PolyhedronViewModel viewModel))
        {
          var item = grid.SelectedItem as PolyhedronItem;
          viewModel.OnSelectedItemChanged(item);
        }
      };

      // Column order must match PolyhedronViewModel.SortMethod, because the header-click handler
      // casts a column's index straight to that enum: Name 0, Id as Notation 1, Vertices 2, Faces
      // 3, Solid 4.
      var columns = grid.Columns;
      columns.Add(new GridColumn
      {
        AutoSize = true,
        DataCell = new TextBoxCell { Binding = Binding.Property((PolyhedronItem r) => r.Name) },
        Editable = false,
        HeaderText = "Name",
        Sortable = true
      });
      columns.Add(new GridColumn
      {
        AutoSize = true,
        DataCell = new TextBoxCell { Binding = Binding.Property((PolyhedronItem r) => r.Notation) },
        Editable = false,
        HeaderText = "Id",
        Sortable = true
      });
      columns.Add(new GridColumn
      {
        AutoSize = true,
        DataCell = new TextBoxCell { Binding = Binding.Property((PolyhedronItem r) => r.VertexCount.ToString()) },
        Editable = false,
        HeaderText = "Vertices",
        Sortable = true
      });
      columns.Add(new GridColumn
      {
        AutoSize = true,
        DataCell = new TextBoxCell { Binding = Binding.Property((PolyhedronItem r) => r.FaceCount.ToString()) },
        Editable = false,
        HeaderText = "Faces",
        Sortable = true
      });
      columns.Add(new GridColumn
      {
        AutoSize = true,
        DataCell = new TextBoxCell { Binding = Binding.Property((PolyhedronItem r) => r.IsSolid ? "Yes" : "No") },
        Editable = false,
        HeaderText = "Solid",
        Sortable = true
      });

      grid.ColumnHeaderClick += (object sender, GridColumnEventArgs e) =>
      {
        if (DataContext is PolyhedronViewModel viewModel)
        {
          int column = grid.Columns.IndexOf(e.Column);
          // Indexes outside the enum, such as -1 for an unknown column, are ignored. Clicking
          // "Faces" gives 3, SortMethod.FaceCount; clicking it again flips the direction.
          if (Enum.IsDefined(typeof(PolyhedronViewModel.SortMethod), column))
          {
            viewModel.SetSortMethod((PolyhedronViewModel.SortMethod)column);
            m_gridView.Focus();
          }
        }
      };

      return grid;
    }

    private ViewportControl CreateViewportControl()
    {
        return new ViewportControl();
    }
    #endregion

    #region eventHandlers 

    private void OnSelectedPolyhedronChanged(PolyhedronViewModel.SelectedPolyhedronChangedEventArgs args)
    {
      var mesh = args.Mesh;
      // A null mesh leaves the conduit and view unchanged, so the previous preview stays on
      // screen.
      if (mesh != null)
      {
        m_conduit.Mesh = mesh;
        // The accurate box is computed once here and stored, so the conduit's extents callbacks
        // reuse it instead of measuring the mesh.
        m_conduit.BoundingBox = mesh.GetBoundingBox(true);

        // Every new selection resets the viewport to shaded perspective, aimed at the origin and
        // zoomed to the mesh's box.
        m_viewportControl.Viewport.DisplayMode = DisplayModeDescription.GetDisplayMode(DisplayModeDescription.ShadedId);
        m_viewportControl.Viewport.SetProjection(DefinedViewportProjection.Perspective, "Polyhedron", true);
        m_viewportControl.Viewport.SetCameraTarget(Point3d.Origin, true);
        m_viewportControl.Viewport.ZoomBoundingBox(m_conduit.BoundingBox);
        m_viewportControl.Refresh();
        RhinoDoc.ActiveDoc.Views.Redraw();
      }
    }

    /// <summary>
    /// Returns null when there is no viewport control, which the load and unload handlers check
    /// for.
    /// </summary>
    private PolyhedronConduit CreateConduit(ViewportControl viewportControl)
    {
      PolyhedronConduit conduit = null;
      if (viewportControl != null)
      {
        conduit = new PolyhedronConduit
        {
          Enabled = true,
          ViewportId = viewportControl.Viewport.Id
        };
      }
      return conduit;
    }

    public void SetGridRowByName(string name)
    {
      if (!string.IsNullOrEmpty(name))
      {
        if (DataContext is PolyhedronViewModel viewModel)
        {
          // An unmatched name yields row 0, so the grid scrolls to the top.
          int row = viewModel.SetSelectedRowByName(name);
          m_gridView.ScrollToRow(row);
        }
      }
    }
    #endregion

    /// <summary>
    /// Disabling the conduit stops it from drawing into viewports once the panel is unloaded;
    /// loading the panel again enables it.
    /// </summary>
    protected override void OnLoad(EventArgs args)
    {
      base.OnLoad(args);
      if (m_conduit != null)
        m_conduit.Enabled = true;
    }
    protected override void OnUnLoad(EventArgs args)
    {
      base.OnUnLoad(args);
      if (m_conduit != null)
      {
        m_conduit.Enabled = false;
      }
    }
    protected override void Dispose(bool disposing)
    {
      if (m_gridView != null)
      {
        // Detaching the data store releases the grid's hold on the view model's collection before
        // the panel is disposed.
        m_gridView.DataStore = null;
      }
      // The viewport is released here rather than at UnLoad, as a hidden panel may be shown again.
      if (m_viewportControl != null)
      {
        m_viewportControl.Dispose();
        m_viewportControl = null;
      }
      base.Dispose(disposing);
    }
  }
}
