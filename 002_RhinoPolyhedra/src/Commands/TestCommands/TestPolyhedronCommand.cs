/*
 * Builds one fixed Johnson solid and prints its category, class, name, vertex and face counts and
 * solidity to the command line. It then adds the solid to the document as meshes and zooms every
 * view to fit. Solids are added as one mesh, open shapes as one mesh per face.
 */
using PolyhedraCommon.Library.JohnsonSolids;
using Rhino;
using Rhino.Commands;

namespace RhinoPolyhedra.Commands.TestCommands
{
    [Rhino.Commands.CommandStyle(Rhino.Commands.Style.Hidden)]
    public class TestPolyhedronCommand : Command
    {
        public override string EnglishName => "TestPolyhedron";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                var polyhedron = new AugmentedDodecahedron();

                // If Create() fails nothing is printed or added, and the command still reports
                // Success.
                if (polyhedron.Create())
                {
                    double tol = doc.ModelAbsoluteTolerance;

                    RhinoApp.WriteLine("Category: {0}", polyhedron.Category);
                    RhinoApp.WriteLine("Class: {0}", polyhedron.GetType().Name);
                    RhinoApp.WriteLine("Name: {0}", polyhedron.Name);
                    RhinoApp.WriteLine("Vertices: {0}", polyhedron.VertexCount);
                    RhinoApp.WriteLine("Faces: {0}", polyhedron.FaceCount);
                    RhinoApp.WriteLine("Solid: {0}", polyhedron.IsSolid);

                    if (polyhedron.IsSolid)
                    {
                        var mesh = polyhedron.ToMesh(tol);
                        if (mesh != null)
                        {
                            doc.Objects.AddMesh(mesh);
                            // Each viewport zooms to the extents of the document's objects, not
                            // only the new mesh.
                            foreach (var view in doc.Views)
                                view.ActiveViewport.ZoomExtents();

                            doc.Views.Redraw();
                        }
                    }
                    else
                    {
                        var meshes = polyhedron.ToMeshFaces(tol);
                        if (meshes != null)
                        {
                            foreach (var mesh in meshes)
                            {
                                doc.Objects.AddMesh(mesh);
                            }

                            foreach (var view in doc.Views)
                                view.ActiveViewport.ZoomExtents();

                            doc.Views.Redraw();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                RhinoApp.WriteLine(ex.Message);
                if (ex.InnerException != null)
                    RhinoApp.WriteLine(ex.InnerException.Message);
            }
            return Result.Success;
        }
    }
}
