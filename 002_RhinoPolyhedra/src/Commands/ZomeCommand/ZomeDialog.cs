/*
 * A semi-modal dialog that edits a ZomeViewModel through sliders and buttons and keeps the
 * ZomeConduit preview in step. Each slider handler writes its value into the view model only when
 * it differs, then calls UpdateAndRedraw, which rebuilds the dome, moves it onto the view model's
 * plane and hands it to the conduit. Buttons change the view model first and then copy the result
 * back into the affected sliders, so sliders and model stay equal. The preview first appears when
 * the dialog is shown.
 */
using System;
using Rhino;
using Rhino.Geometry;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using System.ComponentModel;

namespace RhinoPolyhedra.Commands.ZomeCommand
{
  class ZomeDialog : CommandDialog
  {
    /// <summary>
    /// The document is used only for redraws, and the conduit receives each rebuilt mesh.
    /// </summary>
    readonly RhinoDoc m_doc;
    ZomeViewModel m_viewModel;
    ZomeConduit m_conduit;

    public ZomeDialog(RhinoDoc doc, ZomeConduit conduit, ZomeViewModel viewModel)
    {
      m_doc = doc;
      m_viewModel = viewModel;
      m_conduit = conduit;

      Title = "Zonohedron Dome";
      Resizable = false;
      ShowHelpButton = false;
      SavePosition = true;
      // The view model is also set as DataContext, although the sliders below are wired through
      // explicit handlers.
      DataContext = viewModel;

      Content = CreateTableLayout();
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
      // Builds the initial preview, since no slider has changed yet.
      UpdateAndRedraw();
    }

    RhinoDialogTableLayout CreateTableLayout()
    {
      // Outermost layout
      var tableLayout = new RhinoDialogTableLayout(false);

      // Rings slider
      var countSlider = new Slider(this,false)
      {
        Decimals = 0,
        DrawTextLabels = true,
        ToolTip = "Number of rings",
        Width = 200
      };
      // These slider ranges match the option limits of the scripted GetOption loop in ZomeCommand.
      countSlider.SetMinMax(3, 25);
      countSlider.Value1 = m_viewModel.Count;
      countSlider.PropertyChanged += OnCountPropertyChanged;
      
      // Angle slider
      var angleSlider = new Slider(this, false)
      {
        Decimals = 1,
        DrawTextLabels = true,
        ToolTip = "Angle of top struts to vertical"
      };
      angleSlider.SetMinMax(15, 80);
      angleSlider.Value1 = m_viewModel.AngleDegrees;
      angleSlider.PropertyChanged += OnAnglePropertyChanged;

      // Proportion slider
      var proportionSlider = new Slider(this, false)
      {
        Decimals = 2,
        DrawTextLabels = true,
        ToolTip = "Cut proportion"
      };
      proportionSlider.SetMinMax(0.1, 1.0);
      proportionSlider.Value1 = m_viewModel.CutProportion;
      proportionSlider.PropertyChanged += OnProportionPropertyChanged;

      // Snap to nearest button
      var buttonSnapToNearest = new Eto.Forms.Button { Text = "Snap to nearest" };
      buttonSnapToNearest.Click += (sender, args) =>
      {
        m_viewModel.SnapToNearest();
        // The slider is updated after the view model changes. If that raises PropertyChanged, the
        // handler finds the value already stored and does not rebuild a second time.
        proportionSlider.Value1 = m_viewModel.CutProportion;
        UpdateAndRedraw();
      };
      
      // Ratio slider
      var ratioSlider = new Slider(this, false)
      {
        Decimals = 2,
        DrawTextLabels = true,
        ToolTip = "Kite ratio"
      };
      ratioSlider.SetMinMax(0.8, 1.2);
      ratioSlider.Value1 = m_viewModel.KiteRatio;
      ratioSlider.PropertyChanged += OnRatioPropertyChanged;

      // Set to diamond button
      var buttonSetToDiamond = new Eto.Forms.Button{ Text = "Set to diamond" };
      buttonSetToDiamond.Click += (sender, args) =>
      {
        m_viewModel.SetToDiamond();
        ratioSlider.Value1 = m_viewModel.KiteRatio;
        UpdateAndRedraw();
      };

      // Restore defaults
      var buttonRestoreDefaults = new Eto.Forms.Button { Text = "Restore Defaults" };
      buttonRestoreDefaults.Click += (sender, args) =>
      {
        m_viewModel.SetDefaults();
        // All four sliders are set from the restored values before a single explicit rebuild.
        countSlider.Value1 = m_viewModel.Count;
        angleSlider.Value1 = m_viewModel.AngleDegrees;
        proportionSlider.Value1 = m_viewModel.CutProportion;
        ratioSlider.Value1 = m_viewModel.KiteRatio;
        UpdateAndRedraw();
      };

      // Make a table to hold the slider and related labels
      var table = new Eto.Forms.TableLayout
      {
        Padding = new Eto.Drawing.Padding(8, 0, 0, 0),
        Spacing = new Eto.Drawing.Size(10, 8),
      };

      // Rows of controls for label followed by value
      table.Rows.Add(new Eto.Forms.TableRow(               
          new Eto.Forms.TableCell(new Eto.Forms.Label{Text="Number of rings:"}),
          new Eto.Forms.TableCell(countSlider)
      ));
      table.Rows.Add(new Eto.Forms.TableRow(               
          new Eto.Forms.TableCell(new Eto.Forms.Label { Text = "Angle of top struts to vertical:" }),
          new Eto.Forms.TableCell(angleSlider)
      ));
      table.Rows.Add(new Eto.Forms.TableRow(               
          new Eto.Forms.TableCell(new Eto.Forms.Label { Text = "Cut proportion:" }),
          new Eto.Forms.TableCell(proportionSlider)
       ));
      table.Rows.Add(new Eto.Forms.TableRow(               
          new Eto.Forms.TableCell(new Eto.Forms.Label { Text = "" }),
          new Eto.Forms.TableCell(buttonSnapToNearest)
       ));
      table.Rows.Add(new Eto.Forms.TableRow(               
          new Eto.Forms.TableCell(new Eto.Forms.Label { Text = "Kite ratio:" }),
          new Eto.Forms.TableCell(ratioSlider)
       ));
      table.Rows.Add(new Eto.Forms.TableRow(               
          new Eto.Forms.TableCell(new Eto.Forms.Label { Text = "" }),
          new Eto.Forms.TableCell(buttonSetToDiamond)
       ));
      table.Rows.Add(null);// To ensure rows without Y_Scale attached expand evenly
      table.Rows.Add(new Eto.Forms.TableRow(
          new Eto.Forms.TableCell(new Eto.Forms.Label { Text = "" }),
          new Eto.Forms.TableCell(buttonRestoreDefaults)
       ));
      table.Rows.Add(null);
     
      // Add table to table layout
      tableLayout.Rows.Add(table);
      tableLayout.Rows.Add(null);

      return tableLayout;
    }

    void OnCountPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
      // Only Value1 changes matter; other slider property notifications are ignored.
      if (sender is Slider slider && args.PropertyName.Equals(nameof(Slider.Value1)))
      {
        // The slider value is truncated to an int, so 7.9 gives 7 rings.
        var count = (int)slider.Value1;
        if ( m_viewModel.Count != count)
        {
          m_viewModel.Count = count;
          UpdateAndRedraw();
        }
      }
    }

    void OnAnglePropertyChanged(object sender, PropertyChangedEventArgs args)
    {
      if (sender is Slider slider && args.PropertyName.Equals(nameof(Slider.Value1)))
      {
        var angle = slider.Value1;
        // The exact comparison skips a rebuild when the value has not changed, for example when a
        // button has already set the view model.
        if (m_viewModel.AngleDegrees != angle)
        {
          m_viewModel.AngleDegrees = angle;
          UpdateAndRedraw();
        }
      }
    }

    void OnProportionPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
      if (sender is Slider slider && args.PropertyName.Equals(nameof(Slider.Value1)))
      {
        var prop = slider.Value1;
        if (m_viewModel.CutProportion != prop)
        {
          m_viewModel.CutProportion = prop;
          UpdateAndRedraw();
        }
      }
    }

    void OnRatioPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
      if (sender is Slider slider && args.PropertyName.Equals(nameof(Slider.Value1)))
      {
        var ratio = slider.Value1;
        if (m_viewModel.KiteRatio != ratio)
        {
          m_viewModel.KiteRatio = ratio;
          UpdateAndRedraw();
        }
      }
    }

    void UpdateAndRedraw()
    {
      // Without a document or conduit there is nothing to preview into.
      if (m_doc == null || m_conduit == null)
        return;

      // Update the mesh the display conduit is using based on slider
      var mesh = m_viewModel.CreateZome();
      // If CreateZome returns null, the conduit keeps showing the previous mesh and no redraw
      // happens.
      if (null != mesh)
      {
        // The dome is built in world XY and moved onto the plane that the command set from the
        // base point and construction plane.
        var xform = Transform.PlaneToPlane(Plane.WorldXY, m_viewModel.Plane);
        mesh.Transform(xform);
        m_conduit.Mesh = mesh;
        // The bounding box is set together with the mesh because the conduit uses it for the view
        // extents.
        m_conduit.BoundingBox = mesh.GetBoundingBox(true);
        m_doc.Views.Redraw();
      }
    }
  }
}
