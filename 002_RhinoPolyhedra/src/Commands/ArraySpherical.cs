/*
 * Declares three zero-based integer enums of spherical-array options: how points are distributed
 * (three choices), a mode (two) and how each copy is spun (three).
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.UI;

namespace RhinoPolyhedra.Commands
{
  public enum ArraySphericalDistribution
  {
    Fibonacci = 0,
    Geodesic = 1,
    Diffuse = 2
  }
  public enum ArraySphericalMode
  {
    Lattice = 0,
    Even = 1
  }
  public enum ArraySphericalSpin
  {
    Pole = 0,
    Tangent = 1,
    None = 2
  }
}
