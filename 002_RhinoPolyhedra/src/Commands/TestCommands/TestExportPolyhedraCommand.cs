/*
 * Writes every polyhedron in the PolyhedronViewModel catalogue to its own .3dm file in a chosen
 * folder, as a hidden test command. The folder comes from a dialog or, in scripted runs, from a
 * typed string, and must already exist. Each catalogue type is instantiated, built with Create()
 * and handed to WritePolyhedronToFile, which assembles a File3dm with one layer, a preview image
 * and the geometry before writing it. Counts of written and unwritten files are reported at the
 * end.
 */
using PolyhedraCommon.Extensions;
using PolyhedraCommon.Library;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.UI;
using RhinoPolyhedra.Commands.ZomeCommand;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RhinoPolyhedra.Commands.TestCommands
{
    [Rhino.Commands.CommandStyle(Rhino.Commands.Style.Hidden)]
    public class TestExportPolyhedraCommand : Command
    {
        public override string EnglishName => "TestExportPolyhedra";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            string path = null;
            if (mode == RunMode.Interactive)
            {
                var dialog = new Eto.Forms.SelectFolderDialog();
                // The dialog opens at the current working folder; cancelling leaves path null,
                // which ends the command with Nothing below.
                dialog.Directory = ApplicationSettings.FileSettings.WorkingFolder;
                dialog.Title = "Select output folder";

                var res = dialog.ShowDialog(RhinoEtoApp.MainWindow);
                if (res == Eto.Forms.DialogResult.Ok)
                {
                    path = dialog.Directory;
                }
            }
            else
            {
                var gs = new Rhino.Input.Custom.GetString();
                gs.SetCommandPrompt("Output folder");
                gs.Get();
                if (gs.CommandResult() != Result.Success)
                    return gs.CommandResult();

                path = gs.StringResult().Trim();
            }

            if (string.IsNullOrEmpty(path))
                return Result.Nothing;

            if (!System.IO.Directory.Exists(path))
            {
                RhinoApp.WriteLine("Path not found.");
                return Result.Nothing;
            }

            var model = new PolyhedronCommand.PolyhedronViewModel();
            var num_polyhedra = model.Collection.Count;
            int count_written = 0;
            int count_not_written = 0;
            // count drives the progress prompt only; polyhedra that fail instantiation or Create()
            // are reported but counted in neither the written nor the not-written total.
            int count = 0;

            foreach (var item in model.Collection)
            {
                RhinoApp.CommandPrompt = $"Exporting {++count} of {num_polyhedra} polyhedra:";
                // Lets Rhino process pending messages so the updated prompt shows during the long
                // export loop.
                RhinoApp.Wait();

                if (System.Activator.CreateInstance(item.Type) is Polyhedron polyhedron)
                {
                    if (polyhedron.Create())
                    {
                        // Always passes true for writeMesh, so the Brep branch of
                        // WritePolyhedronToFile is not reached from here.
                        if (WritePolyhedronToFile(polyhedron, path, true))
                        {
                            count_written++;
                        }
                        else
                        {
                            RhinoApp.WriteLine($"{polyhedron.Name} - Unable to save");
                            count_not_written++;
                        }
                        
                    }
                    else
                    {
                        RhinoApp.WriteLine($"{polyhedron.Name} - Unable to create");
                    }

                    
                }
                else
                {
                    RhinoApp.WriteLine($"{item.TypeName} - Unable to create instance");
                }

            }
            RhinoApp.WriteLine($"Total polyhedra = {num_polyhedra}, files created = {count_written}, files not created = {count_not_written}");
            RhinoApp.CommandPrompt = string.Empty;
            return Result.Success;
        }

        /// <summary>
        /// Returns false on null or empty input, or when the Brep branch yields no valid brep;
        /// otherwise returns the result of File3dm.Write.
        /// </summary>
        private static bool WritePolyhedronToFile(Polyhedron polyhedron, string path, bool writeMesh)
        {
            if (polyhedron is null || string.IsNullOrEmpty(path))
                return false;

            var color = System.Drawing.Color.FromArgb(191, 191, 255);

            bool rc;
            using (var archive = new File3dm())
            {
                // Add a layer
                var layer = new Layer() { Name = "Default", Color = color };
                archive.AllLayers.Add(layer);
                // The layer just added is the last one, so its index is Count - 1.
                var layer_index = archive.AllLayers.Count - 1;

                var attributes = new ObjectAttributes()
                {
                    WireDensity = -1,
                    LayerIndex = layer_index,
                    Name = polyhedron.Name
                };

                var meshes = new List<Mesh>();

                // Solids become one joined mesh, open polyhedra one mesh per face; both use a
                // fixed 0.01 tolerance because the method has no document to take one from.
                if (polyhedron.IsSolid)
                {
                    var mesh = polyhedron.ToMesh(0.01);
                    if (mesh != null)
                        meshes.Add(mesh);
                }
                else
                {
                    var collection = polyhedron.ToMeshFaces(0.01);
                    if (collection != null)
                        meshes.AddRange(collection);
                }

                // Add preview image
                System.Drawing.Bitmap bitmap = null;
                if (meshes.Count > 0)
                {
                    // One identical colour per mesh, matched to the mesh list; the meshes are
                    // built even when writeMesh is false, so the preview is drawn from meshes
                    // either way.
                    var colors = Enumerable.Repeat(color, meshes.Count).ToList();
                    bitmap = DrawingUtilities.CreateMeshPreviewImage(meshes, colors, new System.Drawing.Size(1024, 1024));
                }

                if (bitmap != null)
                    archive.SetPreviewImage(bitmap);
                bitmap?.Dispose();

                if (writeMesh)
                {
                    foreach (var mesh in meshes)
                        archive.Objects.AddMesh(mesh, attributes);
                }
                else
                {
                    var breps = new List<Brep>();
                    if(polyhedron.IsSolid)
                    {
                        var brep = polyhedron.ToBrep(0.01);
                        if (brep != null && brep.IsValid)
                            breps.Add(brep);
                    }
                    else
                    {
                        var collection = polyhedron.ToSurfaces(0.01);
                        if (collection != null)
                        {
                            foreach (var brep in collection)
                            {
                                if (brep != null && brep.IsValid)
                                    breps.Add(brep);
                            }
                        }
                    }

                    // Returning here still disposes the archive through the using block, and no
                    // file is written.
                    if (breps.Count == 0)
                        return false;

                    foreach (var brep in breps)
                        archive.Objects.AddBrep(brep, attributes);
                }


                // Write the file to disk
                var filename = System.IO.Path.Combine(path, $"{polyhedron.Name}.3dm");
                // The file is named after the polyhedron, and the second argument selects the 3dm
                // version written.
                rc = archive.Write(filename, 8);
            }

            return rc;
        }
    }
}
