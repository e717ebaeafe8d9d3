// Does the host's part: stands in for Revit, the host CAD program. It builds a small model, then
// does what Command.Execute does once the licence check and the dialog are behind it.
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using net.zaltatec.revit.tagbyfilter;

namespace RevitHost
{
    static class Program
    {
        const int Comments = 1, Length = 2, TypeMark = 3, BaseLevel = 4;

        /// <summary>Usage: RevitHost.exe [condition value], which set the first filter row.</summary>
        static void Main(string[] args)
        {
            var doc = new Document();
            var floorPlan = doc.Add(new ViewPlan { Name = "Level 1", ViewType = ViewType.FloorPlan });
            var ceilingPlan = doc.Add(new ViewPlan { Name = "Level 1 Ceiling", ViewType = ViewType.CeilingPlan });
            doc.ActiveView = floorPlan;

            var wallType = doc.Add(new ElementType { Name = "Generic 200", Category = new Category(BuiltInCategory.OST_Walls) });
            wallType.Parameters.Add(new Parameter(TypeMark, "Type Mark", StorageType.String, "W1"));
            var selected = AddWall(doc, wallType, 0.5, new Line(new XYZ(0, 0, 0), new XYZ(10, 0, 0)), "exterior", floorPlan, ceilingPlan);
            AddWall(doc, wallType, 0.25, new Line(new XYZ(0, 5, 0), new XYZ(4, 5, 0)), "interior", floorPlan);
            AddWall(doc, wallType, 0.3, new Line(new XYZ(0, 9, 0), new XYZ(8, 9, 0)), "interior", ceilingPlan);
            AddWall(doc, wallType, 0.5, new Arc(new XYZ(20, 0, 0), new XYZ(25, 5, 0)), "exterior curved", floorPlan);
            var door = doc.Add(new Element { Name = "Door", Category = new Category(BuiltInCategory.OST_Doors), Location = new LocationPoint(new XYZ(5, 0, 0)) }, floorPlan);
            door.Parameters.Add(new Parameter(Comments, "Comments", StorageType.String, "entrance"));

            doc.Add(new FamilySymbol { Name = "Wall Tag", Category = new Category(BuiltInCategory.OST_WallTags) });
            doc.Add(new FamilySymbol { Name = "Door Tag", Category = new Category(BuiltInCategory.OST_DoorTags) });
            doc.Add(new FamilySymbol { Name = "Multi-Category Tag", Category = new Category(BuiltInCategory.OST_MultiCategoryTags) });

            var uiDocument = new UIDocument(doc);
            uiDocument.Selection.Elements.Add(selected);
            var commandData = new ExternalCommandData { Application = new UIApplication { ActiveUIDocument = uiDocument } };
            // This passes an empty CategorySet, whereas Revit passes the categories of the current
            // selection, here a wall.
            Console.WriteLine("Command available: " + new Command().IsCommandAvailable(commandData.Application, new CategorySet()));

            var viewModel = new ViewModel(new TagByFilter(commandData));
            var filter = viewModel.Filters[0];
            if (args.Length == 2)
            {
                filter.SelectedFilterCondition = args[0];
                filter.FilterValue = args[1];
            }
            Console.WriteLine("Filter: {0} {1} {2}", filter.SelectedFilterParameter.Definition.Name, filter.SelectedFilterCondition, filter.FilterValue);
            viewModel.StartTagging();

            foreach (var tag in doc.Elements.OfType<IndependentTag>())
                Console.WriteLine("Tag on {0} ({1}): type {2}, head {3}, leader {4}, {5}, in {6}",
                    tag.TaggedElement.Name, tag.TaggedElement.Parameters.First().AsString(), doc.GetElement(tag.GetTypeId()).Name,
                    tag.HeadPosition, tag.HasLeader, tag.TagOrientation, tag.OwnerView.Name);
        }

        static Wall AddWall(Document doc, ElementType type, double width, Curve curve, string comments, params View[] shownIn)
        {
            var wall = doc.Add(new Wall { Name = "Wall " + (doc.Elements.Count(e => e is Wall) + 1), Category = type.Category, Width = width, Location = new LocationCurve(curve) }, shownIn);
            wall.ChangeTypeId(type.Id);
            wall.Parameters.Add(new Parameter(Comments, "Comments", StorageType.String, comments));
            wall.Parameters.Add(new Parameter(Length, "Length", StorageType.Double, 10.0));
            wall.Parameters.Add(new Parameter(BaseLevel, "Base Constraint", StorageType.ElementId, new ElementId(1)));
            return wall;
        }
    }
}
