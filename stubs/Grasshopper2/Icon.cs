// Stand-in for Grasshopper 2, written for this project: Grasshopper 2 can't be had here.
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;

namespace Grasshopper2.UI.Icon
{
  public interface IIcon
  {
  }
}

namespace Grasshopper2.UI.Icon.Vector
{
  /// <summary>
  /// Records the shapes of a vector icon on a size x size grid (y down), each with the fill and edge
  /// in force when it was drawn. Nothing is rendered.
  /// </summary>
  public sealed class Builder
  {
    private readonly List<Shape> m_shapes = new List<Shape>();
    private Color? m_fill;
    private Color? m_edge;
    private float m_width;

    public Builder(int size)
    {
      Size = size;
    }

    public int Size { get; }
    public IReadOnlyList<Shape> Shapes => m_shapes;

    public IDisposable WithFill(Color fill)
    {
      var previous = m_fill;
      m_fill = fill;
      return new Scope(() => m_fill = previous);
    }

    public IDisposable WithEdge(Color colour, float width)
    {
      var (previous, previousWidth) = (m_edge, m_width);
      (m_edge, m_width) = (colour, width);
      return new Scope(() => (m_edge, m_width) = (previous, previousWidth));
    }

    public void Circle(double cx, double cy, double radius) => Add("Circle", cx, cy, radius);

    public void Line(double x0, double y0, double x1, double y1) => Add("Line", x0, y0, x1, y1);

    /// <summary>An open polyline through flattened x,y pairs.</summary>
    public void Polyline(double[] xy) => Add("Polyline", xy);

    /// <summary>An axis-aligned box given by two opposite corners.</summary>
    public void Box(double x0, double y0, double x1, double y1) => Add("Box", x0, y0, x1, y1);

    private void Add(string kind, params double[] values) => m_shapes.Add(new Shape(kind, (double[])values.Clone(), m_fill, m_edge, m_width));

    private sealed class Scope(Action end) : IDisposable
    {
      public void Dispose() => end();
    }
  }

  /// <summary>A recorded shape: its kind, its numbers as given, and its fill and edge.</summary>
  public sealed record Shape(string Kind, double[] Values, Color? Fill, Color? Edge, float EdgeWidth);

  public sealed class VectorIcon : IIcon
  {
    public VectorIcon(Builder builder)
    {
      Size = builder.Size;
      Shapes = builder.Shapes.ToArray();
    }

    public int Size { get; }
    public IReadOnlyList<Shape> Shapes { get; }
  }
}
