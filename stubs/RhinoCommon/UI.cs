// Stand-in for the Rhino SDK (RhinoCommon), written for this project: Rhino can't be had here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Eto.Forms;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.UI
{
  /// <summary>
  /// Base of the plug-ins' view models: raises PropertyChanged when a property changes.
  /// </summary>
  public abstract class ViewModel : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Stores the value and raises PropertyChanged if it differs from the field; returns whether it
    /// did.
    /// </summary>
    protected bool SetProperty<T>(T value, ref T field, [CallerMemberName] string propertyName = null)
    {
      if (EqualityComparer<T>.Default.Equals(field, value))
        return false;
      field = value;
      RaisePropertyChanged(propertyName);
      return true;
    }

    protected void RaisePropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
    {
      RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);
    }
  }

  public static class RhinoEtoApp
  {
    /// <summary>
    /// There is no main window: no Eto platform is served here.
    /// </summary>
    public static Window MainWindow => null;
  }

  public static class EtoExtensions
  {
    /// <summary>
    /// Shows the dialog; without an Eto platform it fails with Eto's own error.
    /// </summary>
    public static T ShowSemiModal<T>(this Dialog<T> dialog, RhinoDoc document, Window parent) => dialog.ShowModal(parent);
  }

  public static class Dialogs
  {
    /// <summary>
    /// Writes the title and the text to the command line.
    /// </summary>
    public static void ShowTextDialog(string message, string title)
    {
      RhinoApp.WriteLine(title);
      RhinoApp.WriteLine(message);
    }
  }

  public static class DrawingUtilities
  {
    /// <summary>
    /// A blank image of the size asked for: nothing is rendered here.
    /// </summary>
    public static Bitmap CreateMeshPreviewImage(IEnumerable<Mesh> meshes, IEnumerable<Color> colors, Size size)
    {
      return new Bitmap(size.Width, size.Height);
    }
  }
}

namespace Rhino.UI.Forms
{
  /// <summary>
  /// A command's Eto dialog; creating one needs an Eto platform.
  /// </summary>
  public class CommandDialog : Dialog<Commands.Result>
  {
    public bool SavePosition { get; set; }
    public bool ShowHelpButton { get; set; }

    /// <summary>
    /// No help button can be clicked without an Eto platform.
    /// </summary>
    public event EventHandler<EventArgs> HelpButtonClick
    {
      add
      {
      }
      remove
      {
      }
    }
  }
}

namespace Rhino.UI.Controls
{
  /// <summary>
  /// A control showing one viewport of its own.
  /// </summary>
  public class ViewportControl : Drawable
  {
    public RhinoViewport Viewport { get; } = new RhinoViewport();

    public void Refresh()
    {
      Invalidate();
    }
  }

  /// <summary>
  /// A table layout that takes its rows in a collection initialiser.
  /// </summary>
  public class RhinoDialogTableLayout : TableLayout, IEnumerable
  {
    public RhinoDialogTableLayout(bool spacious)
    {
    }

    public void Add(TableRow row)
    {
      Rows.Add(row);
    }

    IEnumerator IEnumerable.GetEnumerator() => Rows.GetEnumerator();
  }

  /// <summary>
  /// A label with a line after it.
  /// </summary>
  public class LabelSeparator : Panel
  {
    public string Text
    {
      get => (Content as Label)?.Text;
      set => Content = new Label { Text = value };
    }
  }

  /// <summary>
  /// A slider over a range, showing its value with the decimals given.
  /// </summary>
  public class Slider : Panel, INotifyPropertyChanged
  {
    double m_min;
    double m_max = 1;
    double m_value;

    public Slider(Control parent, bool vertical)
    {
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public int Decimals { get; set; }
    public bool DrawTextLabels { get; set; }

    public void SetMinMax(double min, double max)
    {
      m_min = min;
      m_max = max;
    }

    /// <summary>
    /// The value, kept in the range and rounded to the decimals.
    /// </summary>
    public double Value1
    {
      get => m_value;
      set
      {
        value = Math.Round(Math.Clamp(value, m_min, m_max), Decimals);
        if (value == m_value)
          return;
        m_value = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value1)));
      }
    }
  }
}

namespace Rhino.UI.Gumball
{
  /// <summary>
  /// Plug-ins import this namespace; the gumball widget itself is not needed here.
  /// </summary>
  public static class ImportedNamespace
  {
  }
}
