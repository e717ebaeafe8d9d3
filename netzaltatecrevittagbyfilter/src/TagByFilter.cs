/*
 * Reads the active Revit document on construction and tags elements in a plan view. The
 * constructor collects the plan views, the active view when it is a floor or ceiling plan, and the
 * first selected element. TagElementsByFilter collects instances of one category in the view,
 * keeps those passing every row's parameter filter, and tags them in one transaction. For each
 * element, addTagToElement picks an anchor from the element's location and placeTag shifts it and
 * creates the tag. The static SelectedElement is shared with Filter, which reads parameters and
 * units from it, so a TagByFilter must be constructed before filters are built or applied.
 */
using System.Windows.Controls;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Collections.ObjectModel;
using net.zaltatec.revit.tagbyfilter.filter;

namespace net.zaltatec.revit.tagbyfilter
{
    public class TagByFilter
    {
        UIApplication app;
        UIDocument uidoc;
        Document doc;
        public Element currentView;
        /// <summary>
        /// Static so Filter rows can reach it without a reference to this object; each construction
        /// overwrites it, and it is null when nothing is selected.
        /// </summary>
        public static Element SelectedElement;
        List<Element> _views = null;

        public TagByFilter(ExternalCommandData commandData)
        {
            app = commandData.Application;
            uidoc = app.ActiveUIDocument;
            doc = uidoc.Document;
            // Only ViewPlan elements of the views category are kept; they are exposed through
            // views.
            var viewsCollector = new FilteredElementCollector(doc);
            viewsCollector.OfCategory(BuiltInCategory.OST_Views);
            viewsCollector.OfClass(typeof(ViewPlan));
            _views = viewsCollector.ToList<Element>();
            // currentView stays null for any other kind of active view, such as a section or 3D
            // view.
            if (doc.ActiveView.ViewType == ViewType.CeilingPlan || doc.ActiveView.ViewType == ViewType.FloorPlan)
            {
                currentView = doc.ActiveView;
            }
            else
            {
                currentView = null;
            }
            SelectedElement = getSelectedElement();
        }
        /// <summary>
        /// Returns the first element the selection's iteration yields, or null when nothing is
        /// selected.
        /// </summary>
        Element getSelectedElement()
        {
            ElementSet elementSet = uidoc.Selection.Elements;
            foreach (var element in elementSet)
            {
                return element;
            }
            return null;
        }

        public List<Element> views
        {
            get
            {
                return _views;
            }
        }

        public FilteredElementCollector GetFamilySymbols(BuiltInCategory bic)
        {
            return GetElementsOfType(typeof(FamilySymbol), bic);
        }

        /// <summary>
        /// Narrows a new collector over the whole document to one category and one class; callers
        /// enumerate the result to run the query.
        /// </summary>
        public FilteredElementCollector GetElementsOfType(Type type, BuiltInCategory bic)
        {
            var collector =
              new FilteredElementCollector(doc);
            //Create a category filter for the category we want
            collector.OfCategory(bic);

            //Restrict to the given class
            collector.OfClass(type);

            //return collected elements
            return collector;
        }

        public void TagElementsByFilter(ViewPlan view, BuiltInCategory category, Element tagtype,
          ObservableCollection<Filter> filters,
          bool AddLeader,
          TagOrientation orientation,
          TagMode mode
          )
        {
            //Create filter for all elements
            FilteredElementCollector elementCollector =
                new FilteredElementCollector(doc, view.Id);
            // Only instances are collected; element types of the same category are left out.
            elementCollector.WhereElementIsNotElementType();
            elementCollector.OfCategory(category);
            List<ElementFilter> filterlist = new List<ElementFilter>();
            foreach (Filter filter in filters)
            {
                // One parameter filter per row; all of them are combined with a logical AND below.
                filterlist.Add(filter.apply());
            }

            // With no rows the WherePasses step is skipped and every instance of the category in
            // the view is tagged.
            if (filterlist.Count > 0)
            {
                elementCollector.WherePasses(new LogicalAndFilter(filterlist));
            }


            // All tags go into one transaction, so they appear together as a single undo step; an
            // exception leaves it uncommitted, and disposing it then rolls it back.
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Add Tags");
                // The matches are copied into a list before any tag is created, so the loop works
                // on a fixed set while the view gains new tag elements.
                var elements = elementCollector.ToList<Element>();
                foreach (Element element in elements)
                {
                    addTagToElement(view, element, tagtype, AddLeader, orientation, mode);
                }
                transaction.Commit();
                TaskDialog.Show("Tag By Filter", elementCollector.Count() + " elements tagged.");
            }
        }

        /// <summary>
        /// Chooses the anchor from the element's location: the midpoint of a straight location
        /// line, the start point of any other supported curve, or the location point. Walls on a
        /// line get an offset of three wall widths and everything else 100. Elements with neither
        /// kind of location get no tag.
        /// </summary>
        void addTagToElement(View view, Element element, Element tagtype, bool AddLeader,
          TagOrientation orientation,
          TagMode mode)
        {
            if (element.Location is LocationCurve)
            {
                LocationCurve crv = element.Location as LocationCurve;
                Curve curve = crv.Curve;

                if (curve is Line)
                {
                    var curWall = element as Wall;
                    // Example: a wall 0.5 ft wide gives offset 1.5, which placeTag turns into a
                    // shift of 4.5 ft along Y.
                    double offset = curWall != null ? 3 * curWall.Width : 100;
                    var midpoint = Midpoint(curve.get_EndPoint(0), curve.get_EndPoint(1));
                    placeTag(view, element, tagtype, midpoint, offset, AddLeader, orientation, mode);
                }

                else if (curve is Arc)
                {
                    placeTag(view, element, tagtype, curve.get_EndPoint(0), 100, AddLeader, orientation, mode);
                }

                else if (curve is Ellipse)
                {
                    placeTag(view, element, tagtype, curve.get_EndPoint(0), 100, AddLeader, orientation, mode);
                }

                else if (curve is HermiteSpline)
                {
                    placeTag(view, element, tagtype, curve.get_EndPoint(0), 100, AddLeader, orientation, mode);
                }

                else if (curve is NurbSpline)
                {
                    placeTag(view, element, tagtype, curve.get_EndPoint(0), 100, AddLeader, orientation, mode);
                }
            }
            else if (element.Location is LocationPoint)
            {
                LocationPoint pt = element.Location as LocationPoint;
                placeTag(view, element, tagtype, pt.Point, 100, AddLeader, orientation, mode);
            }
        }

        void placeTag(View view, Element element, Element tagtype, XYZ anchor, double offset,
          bool AddLeader,
          TagOrientation orientation,
          TagMode mode
          )
        {
            // The anchor moves along +Y by three times the offset, so the default offset of 100
            // puts the tag 300 internal units above the anchor.
            double offsetY = 3 * offset;
            anchor += offsetY * XYZ.BasisY;

            // The tag is created at the shifted anchor, with the chosen leader setting, tag mode
            // and orientation.
            var tag = doc.Create.NewTag(view, element, AddLeader, mode, orientation, anchor);


            // The tag is created with the default type and then switched to the chosen FamilySymbol;
            // with none chosen it keeps the default.
            var fs = tagtype as FamilySymbol;
            if (fs != null)
                tag.ChangeTypeId(fs.Id);
        }

        /// <summary>
        /// Example: p = (0,0,0) and q = (10,4,0) give 0 + 0.5·(10,4,0) = (5,2,0).
        /// </summary>
        public static XYZ Midpoint(XYZ p, XYZ q)
        {
            return p + 0.5 * (q - p);
        }



    }
}
