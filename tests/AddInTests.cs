using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using net.zaltatec.revit.tagbyfilter;
using net.zaltatec.revit.tagbyfilter.filter;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts behind the licence check, as Command.Execute does once it has passed: TagByFilter,
    /// then ViewModel, whose filter rows and StartTagging the dialog drives. One class, so the
    /// tests that share TagByFilter.SelectedElement never run in parallel.
    /// </summary>
    public class AddInTests
    {
        /// <summary>
        /// Parameter ids, which the filter rules look up by id: each wall gets Comments, Length and
        /// BaseLevel, and only the wall type has TypeMark.
        /// </summary>
        const int Comments = 1, Length = 2, BaseLevel = 3, TypeMark = 4;

        readonly Document doc = new Document();
        readonly ViewPlan plan, ceiling;
        readonly ElementType wallType;
        readonly Wall thick, thin, shortWall, hidden, curved;
        readonly Element door;
        readonly FamilySymbol wallTagB, wallTagA, doorTag, multiTag, materialTag;

        public AddInTests()
        {
            plan = doc.Add(new ViewPlan { Name = "B plan", ViewType = ViewType.FloorPlan });
            ceiling = doc.Add(new ViewPlan { Name = "A ceiling", ViewType = ViewType.CeilingPlan });
            doc.ActiveView = plan;
            wallType = doc.Add(new ElementType { Category = new Category(BuiltInCategory.OST_Walls) });
            wallType.Parameters.Add(new Parameter(TypeMark, "Type Mark", StorageType.String, "W1"));

            thick = AddWall(0.5, new Line(new XYZ(0, 0, 0), new XYZ(4, 2, 0)), "exterior", 12.5, plan);
            thin = AddWall(0.25, new Line(new XYZ(0, 5, 0), new XYZ(2, 5, 0)), "interior", 20, plan);
            shortWall = AddWall(0.3, new Line(new XYZ(0, 9, 0), new XYZ(1, 9, 0)), "exterior short", 3, plan);
            // Shown only in the ceiling view, so tagging in the plan never reaches it, though its
            // Comments and Length would pass the rows.
            hidden = AddWall(0.5, new Line(new XYZ(0, 7, 0), new XYZ(8, 7, 0)), "exterior", 12.5, ceiling);
            curved = AddWall(0.5, new Arc(new XYZ(20, 0, 0), new XYZ(25, 5, 0)), "exterior curved", 30, plan);
            door = doc.Add(new Element { Category = new Category(BuiltInCategory.OST_Doors), Location = new LocationPoint(new XYZ(5, 1, 0)) }, plan);
            door.Parameters.Add(new Parameter(Comments, "Comments", StorageType.String, "entrance"));

            wallTagB = AddTagType("B wall tag", BuiltInCategory.OST_WallTags);
            wallTagA = AddTagType("A wall tag", BuiltInCategory.OST_WallTags);
            doorTag = AddTagType("Door tag", BuiltInCategory.OST_DoorTags);
            multiTag = AddTagType("Multi tag", BuiltInCategory.OST_MultiCategoryTags);
            materialTag = AddTagType("Material tag", BuiltInCategory.OST_MaterialTags);
        }

        /// <summary>
        /// The wall gets the wall type's id, so the type's Type Mark reads as its type parameter.
        /// Its Base Constraint is stored as an ElementId, which the row tests expect not to be
        /// offered.
        /// </summary>
        Wall AddWall(double width, Curve curve, string comments, double length, View view)
        {
            var wall = doc.Add(new Wall { Category = wallType.Category, Width = width, Location = new LocationCurve(curve) }, view);
            wall.ChangeTypeId(wallType.Id);
            wall.Parameters.Add(new Parameter(BaseLevel, "Base Constraint", StorageType.ElementId, plan.Id));
            wall.Parameters.Add(new Parameter(Length, "Length", StorageType.Double, length));
            wall.Parameters.Add(new Parameter(Comments, "Comments", StorageType.String, comments));
            return wall;
        }

        FamilySymbol AddTagType(string name, BuiltInCategory category) =>
            doc.Add(new FamilySymbol { Name = name, Category = new Category(category) });

        /// <summary>
        /// A null document leaves no active UI document, so selected must then be null too, since
        /// it goes into that document's selection.
        /// </summary>
        static ExternalCommandData CommandData(Document document, Element selected)
        {
            var uiDocument = document == null ? null : new UIDocument(document);
            if (selected != null)
                uiDocument.Selection.Elements.Add(selected);
            return new ExternalCommandData { Application = new UIApplication { ActiveUIDocument = uiDocument } };
        }

        ViewModel Open(Element selected) => new ViewModel(new TagByFilter(CommandData(doc, selected)));

        /// <summary>Runs StartTagging and answers the tags it placed and what it showed.</summary>
        (IndependentTag[] tags, string shown) Tag(ViewModel viewModel)
        {
            // Tags from earlier runs stay in the document, and new ones are appended, so skipping
            // the count taken here returns only this run's tags.
            int before = doc.Elements.OfType<IndependentTag>().Count();
            var output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try { viewModel.StartTagging(); }
            finally { Console.SetOut(console); }
            return (doc.Elements.OfType<IndependentTag>().Skip(before).ToArray(), output.ToString());
        }

        static string[] Names(System.Collections.Generic.IEnumerable<Element> elements) => elements.Select(e => e.Name).ToArray();

        [Fact]
        public void CommandIsAvailableOnlyInAnOpenProjectDocument()
        {
            var command = new Command();
            Assert.True(command.IsCommandAvailable(CommandData(doc, null).Application, new CategorySet()));
            Assert.False(command.IsCommandAvailable(CommandData(new Document { IsFamilyDocument = true }, null).Application, new CategorySet()));
            Assert.False(command.IsCommandAvailable(CommandData(null, null).Application, new CategorySet()));
        }

        [Fact]
        public void ViewModelPreselectsFromTheSelectionAndReloadsTagsByMode()
        {
            ViewModel viewModel = Open(thick);

            // Preselection follows the thick wall's category. Views and wall tag types are
            // expected sorted by name, unlike their document order (B before A), and the A wall
            // tag is chosen.
            Assert.Equal("Walls", viewModel.CategoriesSelectedValue.Name);
            Assert.Equal(new[] { "A ceiling", "B plan" }, Names(viewModel.ViewEntries));
            Assert.Same(plan, viewModel.ViewEntry);
            Assert.Equal(new[] { "A wall tag", "B wall tag" }, Names(viewModel.Tags));
            Assert.Same(wallTagA, viewModel.TagsSelectedValue);

            // Changing the mode swaps the list to the multi-category or material tag types alone.
            viewModel.TagMode = TagMode.TM_ADDBY_MULTICATEGORY;
            Assert.Equal(new Element[] { multiTag }, viewModel.Tags);
            viewModel.TagMode = TagMode.TM_ADDBY_MATERIAL;
            Assert.Equal(new Element[] { materialTag }, viewModel.Tags);

            // An element of the Views category is expected to leave Areas as the chosen category.
            var untabled = doc.Add(new Element { Category = new Category(BuiltInCategory.OST_Views) });
            Assert.Equal("Areas", Open(untabled).CategoriesSelectedValue.Name);

            // Started in a section, no view is preselected, and none chosen tags nothing.
            doc.ActiveView = doc.Add(new View { Name = "Section", ViewType = ViewType.Section });
            viewModel = Open(thick);
            Assert.Null(viewModel.ViewEntry);
            Assert.Empty(Tag(viewModel).tags);
        }

        [Fact]
        public void FilterRowOffersTheSelectedElementsParametersAndConditions()
        {
            Filter row = Open(thick).Filters.Single();

            // Only the wall's own Comments and Length are offered, by name, and not its
            // ElementId-stored Base Constraint. A text parameter gets six conditions and its
            // current value as the default.
            Assert.Equal(new[] { "Comments", "Length" }, row.FilterParameters.Select(p => p.Definition.Name));
            Assert.Equal(new[] { "BeginsWith", "Contains", "EndsWith", "Equals", "GreaterOrEqual", "LessOrEqual" }, row.FilterConditions);
            Assert.Equal("exterior", row.FilterValue);

            // Index 1 is Length. A number gets only the three numeric conditions, and its value
            // shows as the invariant text 12.5.
            row.SelectedFilterParameter = row.FilterParameters[1];
            Assert.Equal(new[] { "Equals", "GreaterOrEqual", "LessOrEqual" }, row.FilterConditions);
            Assert.Equal("12.5", row.FilterValue);

            // Type parameters come from the element named by GetTypeId, here the wall type with
            // Type Mark W1.
            row.SelectedFilterType = "Type parameter";
            Assert.Equal(new[] { "Type Mark" }, row.FilterParameters.Select(p => p.Definition.Name));
            Assert.Equal("W1", row.FilterValue);

            // The room has no type id, so there is no type element and no type parameter to offer.
            var room = doc.Add(new Element { Category = new Category(BuiltInCategory.OST_Rooms) });
            Filter roomRow = Open(room).Filters.Single();
            roomRow.SelectedFilterType = "Type parameter";
            Assert.Empty(roomRow.FilterParameters);
        }

        [Fact]
        public void StartTaggingTagsTheElementsInTheViewThatPassEveryRow()
        {
            // The first row keeps its default, Comments BeginsWith exterior, taken from thick. The
            // second row adds Length GreaterOrEqual 10.
            ViewModel viewModel = Open(thick);
            Filter lengthRow = new Filter(viewModel);
            viewModel.Filters.Add(lengthRow);
            lengthRow.SelectedFilterParameter = lengthRow.FilterParameters.Single(p => p.Definition.Name == "Length");
            lengthRow.SelectedFilterCondition = "GreaterOrEqual";
            lengthRow.FilterValue = "10";
            viewModel.AddLeader = false;
            viewModel.TagOrientation = TagOrientation.Vertical;
            viewModel.TagsSelectedValue = wallTagB;

            var (tags, shown) = Tag(viewModel);

            // Comments begin with "exterior" and Length is at least 10.
            Assert.Equal(new Element[] { thick, curved }, tags.Select(t => t.TaggedElement));
            // The straight wall's head has X 2, halfway between its ends' X of 0 and 4. The arc's
            // head is its start (20, 0, 0) raised by 300 in Y, as with the door below.
            Assert.Equal("(2, 5.5, 0)", tags[0].HeadPosition.ToString());
            Assert.Equal("(20, 300, 0)", tags[1].HeadPosition.ToString());
            Assert.All(tags, t =>
            {
                Assert.Equal(wallTagB.Id, t.GetTypeId());
                Assert.Same(plan, t.OwnerView);
                Assert.False(t.HasLeader);
                Assert.Equal(TagOrientation.Vertical, t.TagOrientation);
                Assert.Equal(TagMode.TM_ADDBY_CATEGORY, t.TagMode);
            });
            Assert.Contains("2 elements tagged.", shown);

            // Inverted, the second row asks for Length below 10. Only shortWall, at 3, also begins
            // with exterior; thin fails the first row, and hidden is not in the plan.
            lengthRow.InverseValue = true;
            Assert.Equal(new Element[] { shortWall }, Tag(viewModel).tags.Select(t => t.TaggedElement));

            lengthRow.InverseValue = false;
            // At 20 or more, thick (12.5) drops out. Thin's 20 passes this row, but its Comments
            // is interior, which leaves curved at 30.
            lengthRow.FilterValue = "20";
            Assert.Equal(new Element[] { curved }, Tag(viewModel).tags.Select(t => t.TaggedElement));
        }

        [Fact]
        public void StartTaggingPlacesAPointLocatedElementsTag300AboveItsPoint()
        {
            // The door's row takes its own Comments, entrance, so the door passes. Its point (5,
            // 1, 0) plus 300 in Y gives the head (5, 301, 0), and the door tag type is chosen.
            var (tags, shown) = Tag(Open(door));

            Assert.Same(door, tags.Single().TaggedElement);
            Assert.Equal("(5, 301, 0)", tags[0].HeadPosition.ToString());
            Assert.Equal(doorTag.Id, tags[0].GetTypeId());
            Assert.Contains("1 elements tagged.", shown);

            // A blank Comments value filters as empty text; with no window tag types the default type stays.
            var window = doc.Add(new Element { Category = new Category(BuiltInCategory.OST_Windows), Location = new LocationPoint(new XYZ(9, 1, 0)) }, plan);
            window.Parameters.Add(new Parameter(Comments, "Comments", StorageType.String, null));
            IndependentTag windowTag = Tag(Open(window)).tags.Single();
            Assert.Same(window, windowTag.TaggedElement);
            Assert.Null(windowTag.GetTypeId());
        }
    }
}
