/*
 * Builds a named polyhedron from the shared table and places it on a plane at a uniform scale. The
 * name is matched against table names first and then type names; the resulting type is
 * instantiated by reflection and asked to Create its faces. Each face is transformed, then
 * converted to curves and mesh faces at document tolerance, and the solid flag is reported. An
 * empty name returns with no output and no error. Other failures stop the run with an error.
 */
using System;
using System.Linq;
using GrasshopperIO;
using Grasshopper2.Components;
using Grasshopper2.Parameters;
using Grasshopper2.UI;
using Grasshopper2.UI.Icon;
using Grasshopper2.UI.Icon.Vector;
using Rhino.Geometry;
using PolyhedraCommon.Library;

namespace Gh2Polyhedra.Components
{
  /// <summary>
  /// Polyhedron component.
  /// </summary>
  [IoId("0a1caf68-6bdc-4b88-a4a7-95a81bb94fb8")]
  [Author("Sam Tinker")]
  public sealed class PolyhedronComponent : Component
  {
    public PolyhedronComponent()
      : base(new Nomen("Polyhedron", "Create a polyhedron", "Mesh", "Polyhedron"))
    { }

    /// <summary>
    /// Restores the component from a reader instead of a new Nomen.
    /// </summary>
    public PolyhedronComponent(IReader reader)
      : base(reader)
    { }

    protected override void AddInputs(InputAdder inputs)
    {
      // The empty name default keeps the component idle until a name is connected.
      inputs.AddText("Name", "N", "Name of polyhedron", Access.Item, Requirement.MayBeMissing)
        .Set(string.Empty);
      inputs.AddPlane("Plane", "P", "Plane of polyhedron", Access.Item, Requirement.MayBeMissing)
        .Set(Plane.WorldXY);
      inputs.AddNumber("Scale", "S", "Scale of polyhedron", Access.Item, Requirement.MayBeMissing)
        .Set(1);
    }

    protected override void AddOutputs(OutputAdder outputs)
    {
      outputs.AddCurve("Curves", "C", "Resulting boundary curves", Access.Twig);
      outputs.AddMesh("Meshes", "M", "Resulting meshes", Access.Twig);
      outputs.AddBoolean("Solid", "SD", "Resulting polyhedron is solid");
    }

    protected override void Process(IDataAccess access)
    {
      access.GetItem(0, out string name);
      access.GetItem(1, out Plane plane);
      access.GetItem(2, out double scale);

      if (string.IsNullOrEmpty(name)) return;
      if (!plane.IsValid)
      {
        access.AddError("Plane is invalid", "The input plane is not valid.");
        return;
      }
      if (scale <= 0)
      {
        access.AddError("Scale must be bigger than zero", "The scale value must be greater than zero.");
        return;
      }

      var table = PolyhedronTable.ThePolyhedronTable;

      // The lookup by display name is tried first, and the type-name lookup is used only when it
      // returns null.
      var type = table.FindByName(name) ?? table.FindByType(name);
      if (type is null)
      {
        access.AddError("Polyhedron not found", $"{name} not found.");
        return;
      }

      // CreateInstance needs a parameterless constructor; the as cast gives null for a type that
      // is not a Polyhedron, which the next check catches.
      var polyhedron = Activator.CreateInstance(type) as Polyhedron;
      // Create returning false counts as a failure just like a null instance, so no partial faces
      // are output.
      if (polyhedron is null || !polyhedron.Create())
      {
        access.AddError("Polyhedron creation error", $"{name} creation error.");
        return;
      }

      var xform = Transform.PlaneToPlane(Plane.WorldXY, plane);
      // The right-hand factor applies first, so faces move from world XY onto the plane and are
      // then scaled about its origin.
      var xform2 = Transform.Scale(plane, scale, scale, scale) * xform;
      // Faces are transformed in place, so the later curve and mesh conversions both see the
      // placed geometry.
      foreach (var face in polyhedron.Faces)
        face.Transform(xform2);

      var tolerance = Gh2PolyhedraUtils.DocumentTolerance();
      // Curves and mesh faces each go out as a twig, one entry per converted face, while the solid
      // flag is a single item.
      access.SetTwig(0, polyhedron.ToCurves(tolerance).ToArray());
      access.SetTwig(1, polyhedron.ToMeshFaces(tolerance).ToArray());
      access.SetItem(2, polyhedron.IsSolid);
    }

    protected override IIcon IconInternal => CreateVectorIcon();

    private static IIcon CreateVectorIcon()
    {
      var b = new Builder(24);
      IconArt.Coin(b, IconArt.SunPale, 1.6f);

      using (b.WithEdge(IconArt.Teal, 1f))
      {
        // Front face.
        b.Box(6, 9, 15, 18);
        // Back face.
        b.Box(9, 6, 18, 15);
        // Connecting edges.
        b.Line(6, 9, 9, 6);
        b.Line(15, 9, 18, 6);
        b.Line(6, 18, 9, 15);
        b.Line(15, 18, 18, 15);
      }
      return new VectorIcon(b);
    }
  }
}
