using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Gh2Polyhedra
{
  static internal class Gh2PolyhedraUtils
  {
    /// <summary>Returns the active document's absolute tolerance, or 0.001
    /// if no document is open.</summary>
    public static double DocumentTolerance()
    {
      // ActiveDoc is null when no document is open, which the null-conditional below handles by
      // falling back to 0.001.
      RhinoDoc document = RhinoDoc.ActiveDoc;
      return document?.ModelAbsoluteTolerance ?? 0.001;
    }
  }
}
