/*
 * Builds a Rhino panel that edits a Conway-notation operator stack held by a view model and
 * previews the resulting mesh in an embedded viewport. The category, seed, notation and statistics
 * controls bind to the view model through the data context. The grid lists the operators with up
 * to three values each, and it can be reordered by keyboard shortcuts, by clicking a header to
 * reverse the stack, or by manual row dragging. Each of these calls a view-model method and then
 * sets the grid selection itself. Selecting a row rebuilds a panel of numeric steppers for that
 * operator's parameters, and m_syncing keeps a stepper's own write from rebuilding the panel it
 * lives in. The view model's PreviewChanged event hands each new mesh to a display conduit tied to
 * the viewport.
 */
using System.Linq.Expressions;
using ConwayPolyhedra = PolyhedraCommon.Geometry.Conway;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI;
using Rhino.UI.Controls;
using RhinoPolyhedra.Commands.PolyhedronCommand;
using System;
using System.ComponentModel;
using System.Linq;

namespace RhinoPolyhedra.Commands
{
    internal class ConwayForm : Panel
    {
        /// <summary>
        /// Key placed in this panel's drag data; drag-over and drop refuse any data that lacks it,
        /// so only row drags started here can reorder the stack.
        /// </summary>
        private static readonly string DragDataKey = typeof(ConwayForm).FullName;
        private const string ReverseHint = "Reverse";
        /// <summary>
        /// Distance the pointer must travel with the primary button held before a row drag begins;
        /// a shorter movement stays an ordinary click.
        /// </summary>
        private const int DragThreshold = 3;

        private readonly ConwayViewModel m_viewModel;

        private ViewportControl m_viewportControl;
        private PolyhedronConduit m_conduit;

        private GridView m_gridView;
        private DropDown m_addDropDown;
        private Button m_addButton;
        private Panel m_paramPanel;
        /// <summary>
        /// Row whose parameters the panel currently shows. It starts at -2, a value SelectedRow
        /// never takes since no selection is -1, so the first SyncParameterPanel call always builds
        /// a panel, and resetting it to -2 forces a rebuild.
        /// </summary>
        private int m_paramRow = -2;

        /// <summary>
        /// True only while a stepper writes a parameter back; the selection and property handlers
        /// skip the panel rebuild while it is set.
        /// </summary>
        private bool m_syncing;
        /// <summary>
        /// Data row under the last mouse press, or -1; drag-over and drop only act while it is
        /// armed, and drop clears it.
        /// </summary>
        private int m_dragRow = -1;
        /// <summary>
        /// Press location, cleared once a drag starts or the button is released, so one press
        /// starts at most one drag.
        /// </summary>
        private PointF? m_mouseDownPoint;

        // Windows uses the control key, macOS the command key.
        private static Keys CommandModifier => HostUtils.RunningOnWindows ? Keys.Control : Keys.Application;

        public ConwayForm(ConwayViewModel viewModel)
        {
            m_viewModel = viewModel;

            m_viewportControl = new ViewportControl();
            // The conduit is given the embedded viewport's id; OnPreviewChanged later supplies the
            // mesh and bounding box it shows.
            m_conduit = new PolyhedronConduit
            {
                Enabled = true,
                ViewportId = m_viewportControl.Viewport.Id,
            };

            var viewportGroup = new TableLayout
            {
                Rows =
                {
                    new TableRow(new TableCell(m_viewportControl)),
                },
            };

            var categorySelector = CreateCategoryDropDown();
            var seedSelector = CreateSeedDropDown();

            m_gridView = CreateGridView();
            m_paramPanel = new Panel();

            var parameters = new RhinoDialogTableLayout(false)
            {
                Rows =
                {
                    new TableRow(CreateAddRow()),
                    new TableRow(new TableCell(m_gridView)) { ScaleHeight = true },
                    new TableRow(new TableCell(m_paramPanel)),
                },
            };

            var categoryGroup = new RhinoDialogTableLayout(false)
            {
                Rows =
                {
                    new TableRow(new TableCell(categorySelector)),
                },
            };

            var seedGroup = new RhinoDialogTableLayout(false)
            {
                Rows =
                {
                    new TableRow(new TableCell(seedSelector)),
                },
            };

            var notationGroup = new RhinoDialogTableLayout(false)
            {
                Rows =
                {
                    new TableRow(new TableCell(CreateNotationBox())),
                },
            };

            var statisticsLabel = new Label();
            // The statistics text is bound two-way to the view model's Statistics.
            statisticsLabel.TextBinding.BindDataContext((ConwayViewModel m) => m.Statistics, DualBindingMode.TwoWay);

            var statisticsGroup = new RhinoDialogTableLayout(false)
            {
                Rows =
                {
                    new TableRow(new TableCell(statisticsLabel)),
                },
            };

            // Only the viewport row and the operators row scale in height, so extra panel height
            // goes to the preview and the grid.
            Content = new RhinoDialogTableLayout(false)
            {
                Rows =
                {
                    new TableRow(new TableCell(viewportGroup)) { ScaleHeight = true },
                    new LabelSeparator { Text = "Category" },
                    new TableRow(categoryGroup),
                    new LabelSeparator { Text = "Polyhedron" },
                    new TableRow(seedGroup),
                    new LabelSeparator { Text = "Conway Polyhedra Notation" },
                    new TableRow(notationGroup),
                    new LabelSeparator { Text = "Operators" },
                    new TableRow(new TableCell(parameters)) { ScaleHeight = true },
                    new TableRow(statisticsGroup),
                },
            };

            m_viewModel.PreviewChanged += OnPreviewChanged;
            m_viewModel.PropertyChanged += OnViewModelPropertyChanged;
            // RaisePreview is called after both handlers are attached, so a preview it raises
            // already reaches OnPreviewChanged.
            m_viewModel.RaisePreview();
        }

        void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only operator-string changes matter here, since they can change both what may be
            // added and which operator each row holds.
            if (args.PropertyName == nameof(ConwayViewModel.OperatorString))
            {
                UpdateAddEnabled();
                // Another operator may now stand at the selected row, so the panel is rebuilt,
                // unless a stepper wrote the change.
                if (!m_syncing)
                {
                    // Setting -2 defeats the same-row check in SyncParameterPanel, so the panel is
                    // rebuilt even if the selected index has not changed.
                    m_paramRow = -2;
                    SyncParameterPanel();
                }
            }
        }

        /// <summary>
        /// Toggles the add button, letting the view model decide whether the
        /// selected operator may be appended.
        /// </summary>
        void UpdateAddEnabled()
        {
            if (m_addButton == null || m_addDropDown == null) return;

            int index = m_addDropDown.SelectedIndex;
            // Stays disabled when the drop-down has no selection or its index falls outside
            // Palette, before the view model is even asked.
            m_addButton.Enabled = index >= 0
                && index < ConwayViewModel.Palette.Length
                && m_viewModel.CanAddOperator(ConwayViewModel.Palette[index].Symbol);
        }

        DropDown CreateCategoryDropDown()
        {
            var dropDown = new DropDown();
            dropDown.BindDataContext(c => c.DataStore, (ConwayViewModel m) => m.Categories);
            dropDown.SelectedIndexBinding.BindDataContext((ConwayViewModel m) => m.SelectedCategory);
            return dropDown;
        }

        DropDown CreateSeedDropDown()
        {
            var dropDown = new DropDown();
            dropDown.BindDataContext(c => c.DataStore, (ConwayViewModel m) => m.SeedNames);
            dropDown.SelectedIndexBinding.BindDataContext((ConwayViewModel m) => m.SelectedSeed);
            return dropDown;
        }

        TextBox CreateNotationBox()
        {
            var box = new TextBox
            {
                PlaceholderText = "Operations are performed right to left",
                ToolTip = "Conway notation, e.g. h(0.25,0.025)ee. Operations are performed right to left.",
            };
            box.TextBinding.BindDataContext((ConwayViewModel m) => m.OperatorString);
            return box;
        }

        StackLayout CreateAddRow()
        {
            m_addDropDown = new DropDown();

            foreach (var item in ConwayViewModel.Palette)
                m_addDropDown.Items.Add(item.Display);

            // The first palette entry is preselected so Add has a valid index from the start.
            m_addDropDown.SelectedIndex = 0;
            // The handler is attached after the initial selection is set, and the button does not
            // exist yet, so the starting state comes from the explicit UpdateAddEnabled call
            // below.
            m_addDropDown.SelectedIndexChanged += (sender, e) => UpdateAddEnabled();

            m_addButton = new Button { Text = "Add" };
            m_addButton.Click += (sender, e) =>
            {
                int index = m_addDropDown.SelectedIndex;
                if (index < 0 || index >= ConwayViewModel.Palette.Length) return;

                m_viewModel.AddOperator(ConwayViewModel.Palette[index].Symbol);
                // A new operator lands at the end of the list, so the last row is selected and the
                // grid focused, ready for the keyboard shortcuts.
                m_gridView.SelectedRow = m_viewModel.Operators.Count - 1;
                m_gridView.Focus();
            };

            UpdateAddEnabled();

            return new StackLayout
            {
                Orientation = Orientation.Horizontal,
                Spacing = 4,
                Items = { new StackLayoutItem(m_addDropDown, true), m_addButton },
            };
        }

        void RemoveSelected()
        {
            int row = m_gridView.SelectedRow;
            if (row < 0) return;

            m_viewModel.RemoveOperator(row);

            int count = m_viewModel.Operators.Count;
            // The selection stays on the same index, clamped to the new end; removing row 4 of 5
            // leaves count 4 and selects row 3, and removing the only row clears the selection.
            m_gridView.SelectedRow = count == 0 ? -1 : Math.Min(row, count - 1);
        }

        void MoveSelectedUp()
        {
            int row = m_gridView.SelectedRow;
            // Row 0 cannot move up, and -1 means nothing is selected.
            if (row <= 0) return;

            m_viewModel.MoveOperatorUp(row);
            m_gridView.SelectedRow = row - 1;
        }

        void MoveSelectedDown()
        {
            int row = m_gridView.SelectedRow;
            // The last row cannot move down; with 5 rows only indices 0 to 3 pass.
            if (row < 0 || row >= m_viewModel.Operators.Count - 1) return;

            m_viewModel.MoveOperatorDown(row);
            m_gridView.SelectedRow = row + 1;
        }

        void MoveSelectedToTop()
        {
            // MoveOperator's result is taken as the new row, and SelectMoved leaves the selection
            // alone when it is negative.
            SelectMoved(m_viewModel.MoveOperator(m_gridView.SelectedRow, 0));
        }

        void MoveSelectedToBottom()
        {
            // The target is Count, one past the last row, which is the same insert-position form
            // that a drop at the end of the grid passes.
            SelectMoved(m_viewModel.MoveOperator(m_gridView.SelectedRow, m_viewModel.Operators.Count));
        }

        void ClearStack()
        {
            m_viewModel.ClearOperators();
            m_gridView.SelectedRow = -1;
        }

        void ReverseStack()
        {
            int oldRow = m_gridView.SelectedRow;
            int count = m_viewModel.Operators.Count;

            m_viewModel.ReverseOperators();

            // The selection is mirrored so it follows the same operator; with 5 rows, row 1
            // becomes row 3, and a selection outside the old range is cleared.
            m_gridView.SelectedRow = oldRow < 0 || oldRow >= count ? -1 : count - 1 - oldRow;
        }

        void SelectMoved(int row)
        {
            if (row >= 0) m_gridView.SelectedRow = row;
        }

        GridView CreateGridView()
        {
            var gridView = new GridView
            {
                AllowColumnReordering = false,
                AllowMultipleSelection = false,
                AllowDrop = true,
                ShowHeader = true,
            };

            gridView.BindDataContext((GridView c) => c.DataStore, (ConwayViewModel m) => m.Operators);

            // Grid selection and SelectedOperator are bound two-way, with SelectedRowsChanged
            // serving as the grid's change event.
            gridView.BindDataContext(
                Binding.Delegate((GridView c) => c.SelectedRow,
                    (GridView c, int i) => c.SelectedRow = i,
                    (GridView c, EventHandler<EventArgs> eh) => c.SelectedRowsChanged += eh,
                    (GridView c, EventHandler<EventArgs> eh) => c.SelectedRowsChanged -= eh),
                Binding.Property((ConwayViewModel m) => m.SelectedOperator),
                DualBindingMode.TwoWay);

            // The value columns are read-only in the grid; parameter values change through the
            // steppers in the panel below.
            gridView.Columns.Add(new GridColumn
            {
                AutoSize = false,
                Width = 150,
                Resizable = true,
                Sortable = true,
                HeaderToolTip = ReverseHint,
                Editable = false,
                DataCell = new TextBoxCell
                {
                    Binding = Binding.Property((ConwayOperatorItem r) => r.Display)
                },
                HeaderText = "Operator"
            });

            gridView.Columns.Add(new GridColumn
            {
                AutoSize = false,
                Width = 48,
                Resizable = true,
                Sortable = true,
                HeaderToolTip = ReverseHint,
                Editable = false,
                DataCell = new TextBoxCell
                {
                    Binding = Binding.Property((ConwayOperatorItem r) => r.Value1)
                },
                HeaderText = "A"
            });

            gridView.Columns.Add(new GridColumn
            {
                AutoSize = false,
                Width = 48,
                Resizable = true,
                Sortable = true,
                HeaderToolTip = ReverseHint,
                Editable = false,
                DataCell = new TextBoxCell
                {
                    Binding = Binding.Property((ConwayOperatorItem r) => r.Value2)
                },
                HeaderText = "B"
            });

            gridView.Columns.Add(new GridColumn
            {
                AutoSize = false,
                Width = 48,
                Resizable = true,
                Sortable = true,
                HeaderToolTip = ReverseHint,
                Editable = false,
                DataCell = new TextBoxCell
                {
                    Binding = Binding.Property((ConwayOperatorItem r) => r.Value3)
                },
                HeaderText = "C"
            });

            // Clicking any column header reverses the whole stack, which is what each column's
            // Reverse tooltip announces.
            gridView.ColumnHeaderClick += (_, _) => ReverseStack();

            gridView.KeyDown += OnGridKeyDown;

            // Rows are dragged manually rather than through GridView's own row drag-and-drop.
            gridView.MouseDown += OnGridMouseDown;
            gridView.MouseUp += (_, _) => m_mouseDownPoint = null;
            gridView.MouseMove += OnGridMouseMove;
            gridView.DragOver += OnGridDragOver;
            gridView.DragDrop += OnGridDragDrop;

            // A selection change rebuilds the parameter panel, except when a stepper's write set
            // the selection.
            gridView.SelectedRowsChanged += (sender, e) =>
            {
                if (!m_syncing) SyncParameterPanel();
            };

            return gridView;
        }

        void OnGridKeyDown(object sender, KeyEventArgs args)
        {
            // The modifier is Control on Windows and Command on macOS, as chosen by
            // CommandModifier.
            var modifier = CommandModifier;

            // Modifier plus Up, Down, Home or End moves the selected operator; plain Delete
            // removes it and Shift+Delete clears the whole stack.
            if (args.IsKeyDown(Keys.Up, modifier))
                MoveSelectedUp();
            else if (args.IsKeyDown(Keys.Down, modifier))
                MoveSelectedDown();
            else if (args.IsKeyDown(Keys.Home, modifier))
                MoveSelectedToTop();
            else if (args.IsKeyDown(Keys.End, modifier))
                MoveSelectedToBottom();
            else if (args.IsKeyDown(Keys.Delete, Keys.None))
                RemoveSelected();
            else if (args.IsKeyDown(Keys.Delete, Keys.Shift))
                ClearStack();
            else
                return;

            // Focus returns to the grid and the key is marked handled so the grid does not also
            // act on it, for example by moving its own selection with the arrow keys.
            m_gridView.Focus();
            args.Handled = true;
        }

        void OnGridMouseDown(object sender, MouseEventArgs args)
        {
            var cell = m_gridView.GetCellAt(args.Location);
            // Only a press on a data cell arms a drag; presses on the header or on empty space
            // disarm it.
            m_dragRow = cell.Type == GridCellType.Data ? cell.RowIndex : -1;
            m_mouseDownPoint = m_dragRow >= 0 ? args.Location : null;
        }

        void OnGridMouseMove(object sender, MouseEventArgs args)
        {
            // A drag needs the primary button held, an armed row and a press not yet used by an
            // earlier drag.
            if (args.Buttons != MouseButtons.Primary || m_dragRow < 0 || m_mouseDownPoint == null)
                return;

            if (m_mouseDownPoint.Value.Distance(args.Location) < DragThreshold)
                return;

            // Cleared before starting, so later move events during the same gesture cannot start a
            // second drag.
            m_mouseDownPoint = null;

            var data = new DataObject();
            // The stored value is the key itself; the receiving handlers only check that the key
            // is present.
            data.SetString(DragDataKey, DragDataKey);
            m_gridView.DoDragDrop(data, DragEffects.Move);
            args.Handled = true;
        }

        void OnGridDragOver(object sender, DragEventArgs args)
        {
            var info = m_gridView.GetDragInfo(args);
            // The drop is refused when the pointer is not over a grid position, no row was armed
            // here, or the data came from elsewhere.
            if (info == null || m_dragRow < 0 || !args.Data.Contains(DragDataKey))
            {
                args.Effects = DragEffects.None;
                return;
            }

            // The drop is limited to the gaps between rows, so InsertIndex gives a position rather
            // than a target row.
            info.RestrictToInsert();
            args.Effects = DragEffects.Move;
        }

        void OnGridDragDrop(object sender, DragEventArgs args)
        {
            var info = m_gridView.GetDragInfo(args);
            int fromIndex = m_dragRow;
            // The armed row is cleared before any check, so a rejected drop does not leave a stale
            // drag behind.
            m_dragRow = -1;

            if (info == null || fromIndex < 0 || !args.Data.Contains(DragDataKey))
                return;

            // The insert position goes straight to MoveOperator, which returns the operator's new
            // row or a negative value when nothing moved.
            int moved = m_viewModel.MoveOperator(fromIndex, info.InsertIndex);
            if (moved >= 0)
                m_gridView.SelectedRow = moved;
        }

        /// <summary>
        /// Rebuilds the parameter panel when the row selection changes.
        /// </summary>
        void SyncParameterPanel()
        {
            int row = m_gridView.SelectedRow;
            // Reselecting the same row leaves the existing steppers in place, including any one
            // the user is typing in.
            if (row == m_paramRow) return;
            m_paramRow = row;

            // The view model decides what a row has, including for -1; an empty result empties the
            // panel.
            var parameters = m_viewModel.ParametersFor(row);
            if (parameters.Length == 0)
            {
                m_paramPanel.Content = null;
                return;
            }

            var layout = new DynamicLayout
            {
                DefaultSpacing = new Size(6, 2)
            };

            for (int i = 0; i < parameters.Length; i++)
            {
                var parameter = parameters[i];
                // A per-iteration copy of i is captured, because the stepper handler runs later,
                // after the loop counter has moved on.
                int index = i;

                var stepper = new NumericStepper
                {
                    DecimalPlaces = 0,
                    MaximumDecimalPlaces = parameter.IsInteger ? 0 : 3,
                    Increment = parameter.IsInteger ? 1.0 : 0.1,
                    Value = m_viewModel.ParameterValue(row, i),
                    Width = 90
                };

                // The handler writes to the row the panel was built for, which SyncParameterPanel
                // keeps equal to the selection.
                stepper.ValueChanged += (sender, e) =>
                {
                    m_syncing = true;
                    m_viewModel.SetParameter(row, index, stepper.Value);

                    // Re-update the grid row without rebuilding the panel,
                    // so the stepper keeps its place.
                    m_gridView.SelectedRow = row;
                    // The flag is cleared only after the selection reset, so the selection handler
                    // that fires in between skips the rebuild.
                    m_syncing = false;
                };

                layout.AddRow(new Label { Text = parameter.Name + ":", VerticalAlignment = VerticalAlignment.Center }, stepper);
            }

            m_paramPanel.Content = layout;
        }

        void OnPreviewChanged(ConwayViewModel.PreviewChangedEventArgs args)
        {
            // A null mesh is ignored and the last preview stays on screen.
            if (args.Mesh == null || m_conduit == null || m_viewportControl == null)
                return;

            m_conduit.Mesh = args.Mesh;
            m_conduit.BoundingBox = args.Mesh.GetBoundingBox(true);

            // Each new mesh resets the viewport to shaded perspective, aimed at the origin and
            // zoomed to the mesh's bounding box, so any view changes the user made are replaced.
            m_viewportControl.Viewport.DisplayMode = DisplayModeDescription.GetDisplayMode(DisplayModeDescription.ShadedId);
            m_viewportControl.Viewport.SetProjection(DefinedViewportProjection.Perspective, "Conway", true);
            m_viewportControl.Viewport.SetCameraTarget(Point3d.Origin, true);
            m_viewportControl.Viewport.ZoomBoundingBox(m_conduit.BoundingBox);
            m_viewportControl.Refresh();

            // The document's views are redrawn as well when an active document exists.
            RhinoDoc.ActiveDoc?.Views.Redraw();
        }

        // Load follows each UnLoad when the panel is shown again, so it undoes what UnLoad
        // stopped; the handlers are removed first, as the constructor has added them already.
        protected override void OnLoad(EventArgs args)
        {
            base.OnLoad(args);

            m_viewModel.PreviewChanged -= OnPreviewChanged;
            m_viewModel.PreviewChanged += OnPreviewChanged;
            m_viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            m_viewModel.PropertyChanged += OnViewModelPropertyChanged;
            // The conduit switched off by OnUnLoad starts drawing again.
            m_conduit.Enabled = true;
        }

        protected override void OnUnLoad(EventArgs args)
        {
            base.OnUnLoad(args);

            if (m_viewModel != null)
            {
                m_viewModel.PreviewChanged -= OnPreviewChanged;
                m_viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }

            // The conduit is disabled so it stops drawing.
            if (m_conduit != null)
            {
                m_conduit.Enabled = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Detach the grid's data store so its handlers can no longer reach back
            // into the view model.
            if (m_gridView != null)
                m_gridView.DataStore = null;

            // The viewport is released here rather than at UnLoad, as a hidden panel may be
            // shown again.
            if (m_viewportControl != null)
            {
                // The field is nulled so OnPreviewChanged's null check skips a viewport that has
                // already been disposed.
                m_viewportControl.Dispose();
                m_viewportControl = null;
            }

            base.Dispose(disposing);
        }
    }
}
