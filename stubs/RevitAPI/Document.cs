// Stand-in for the Revit API (Revit is the host CAD program, not available here): the model,
// its transactions, tag creation and the element collector.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Document
    {
        readonly List<Element> elements = new List<Element>();
        int lastId;

        public Document() { Create = new DocumentCreation(this); }

        public bool IsFamilyDocument { get; set; }
        public View ActiveView { get; set; }
        public DocumentCreation Create { get; }
        public IEnumerable<Element> Elements => elements;
        internal bool IsModifiable { get; set; }

        /// <summary>Adds an element to the model, gives it an id, and shows it in the given views.</summary>
        public T Add<T>(T element, params View[] shownIn) where T : Element
        {
            element.Id = new ElementId(++lastId);
            element.Document = this;
            elements.Add(element);
            foreach (View view in shownIn)
                view.ShownElementIds.Add(element.Id);
            return element;
        }

        public Element GetElement(ElementId id) => elements.FirstOrDefault(e => e.Id == id);

        /// <summary>The stand-in model has no display units: values show and read as plain numbers.</summary>
        public Units GetUnits() => new Units();

        /// <summary>Removes the elements added after the first count, and from the views that show them.</summary>
        internal void RemoveAfter(int count)
        {
            foreach (Element element in elements.Skip(count))
                foreach (View view in elements.OfType<View>())
                    view.ShownElementIds.Remove(element.Id);
            elements.RemoveRange(count, elements.Count - count);
        }
    }

    public class DocumentCreation
    {
        readonly Document document;

        internal DocumentCreation(Document document) { this.document = document; }

        /// <summary>Places a tag of the default type in the view; the model must be in a transaction.</summary>
        public IndependentTag NewTag(View view, Element element, bool addLeader, TagMode mode, TagOrientation orientation, XYZ headPosition)
        {
            if (!document.IsModifiable)
                throw new InvalidOperationException("The document can be modified only inside a transaction.");
            var tag = new IndependentTag
            {
                TaggedElement = element,
                OwnerView = view,
                HasLeader = addLeader,
                TagMode = mode,
                TagOrientation = orientation,
                HeadPosition = headPosition
            };
            return document.Add(tag, view);
        }
    }

    /// <summary>Disposing a transaction that was started and not committed rolls it back.</summary>
    public class Transaction : IDisposable
    {
        readonly Document document;
        int countAtStart;

        public Transaction(Document document) { this.document = document; }

        public void Start(string name)
        {
            document.IsModifiable = true;
            countAtStart = document.Elements.Count();
        }

        public void Commit() { document.IsModifiable = false; }

        public void Dispose()
        {
            if (!document.IsModifiable)
                return;
            document.RemoveAfter(countAtStart);
            document.IsModifiable = false;
        }
    }

    /// <summary>
    /// Yields the document's elements, or those that a view shows, that pass every narrowing
    /// applied so far; it reads the model anew on each enumeration.
    /// </summary>
    public class FilteredElementCollector : IEnumerable<Element>
    {
        readonly Document document;
        readonly List<Func<Element, bool>> conditions = new List<Func<Element, bool>>();

        public FilteredElementCollector(Document document) { this.document = document; }

        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
            var view = (View)document.GetElement(viewId);
            conditions.Add(e => view.ShownElementIds.Contains(e.Id));
        }

        public FilteredElementCollector OfCategory(BuiltInCategory category) =>
            Where(e => e.Category != null && e.Category.Id.IntegerValue == (int)category);

        public FilteredElementCollector OfClass(Type type) => Where(type.IsInstanceOfType);

        public FilteredElementCollector WhereElementIsNotElementType() => Where(e => !(e is ElementType));

        public FilteredElementCollector WherePasses(ElementFilter filter) => Where(filter.Passes);

        FilteredElementCollector Where(Func<Element, bool> condition)
        {
            conditions.Add(condition);
            return this;
        }

        public IEnumerator<Element> GetEnumerator() =>
            document.Elements.Where(e => conditions.All(c => c(e))).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
