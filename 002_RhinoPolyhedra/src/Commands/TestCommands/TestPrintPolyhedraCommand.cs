/*
 * Lists each catalogue polyhedron as a name and category line in a text dialog, as a hidden test
 * command.
 */
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using System.Text;

namespace RhinoPolyhedra.Commands.TestCommands
{
    [Rhino.Commands.CommandStyle(Rhino.Commands.Style.Hidden)]
    public class TestPrintPolyhedraCommand : Command
    {
        public override string EnglishName => "TestPrintPolyhedra";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var model = new PolyhedronCommand.PolyhedronViewModel();

            var str = new StringBuilder();
            foreach (var item in model.Collection)
            {
                var name = item.Name;
                // item.Category is an index into the view model's category names.
                var category = model.Categories[item.Category];
                str.Append($"{name}, {category}\n");
            }

            Dialogs.ShowTextDialog(str.ToString(), this.EnglishName);

            return Result.Success;
        }
    }
}
