// Stand-in for the Revit API (Revit is the host CAD program, not available here): model elements
// and their parameters, set up by whoever builds the stand-in model.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        public ElementId(int value) { IntegerValue = value; }
        public int IntegerValue { get; }

        public override bool Equals(object obj) => obj is ElementId other && other.IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;
        public override string ToString() => IntegerValue.ToString(CultureInfo.InvariantCulture);
        public static bool operator ==(ElementId a, ElementId b) => Equals(a, b);
        public static bool operator !=(ElementId a, ElementId b) => !Equals(a, b);
    }

    /// <summary>The category of a BuiltInCategory has that value, cast to int, as its id.</summary>
    public class Category
    {
        public Category(BuiltInCategory category) { Id = new ElementId((int)category); }
        public ElementId Id { get; }
    }

    public class CategorySet { }

    public class Element
    {
        ElementId typeId;

        public string Name { get; set; }
        /// <summary>Given by the document that the element is added to.</summary>
        public ElementId Id { get; internal set; }
        public Document Document { get; internal set; }
        public Category Category { get; set; }
        public Location Location { get; set; }
        public ParameterSet Parameters { get; } = new ParameterSet();

        public ElementId GetTypeId() => typeId;
        public void ChangeTypeId(ElementId id) { typeId = id; }
    }

    public class ElementType : Element { }

    public class FamilySymbol : ElementType { }

    public class Wall : Element
    {
        public double Width { get; set; }
    }

    public class View : Element
    {
        public View() { Category = new Category(BuiltInCategory.OST_Views); }
        public ViewType ViewType { get; set; }
        /// <summary>The elements that this view shows.</summary>
        public ISet<ElementId> ShownElementIds { get; } = new HashSet<ElementId>();
    }

    public class ViewPlan : View { }

    /// <summary>A tag that Document.Create.NewTag placed, with what it was placed with.</summary>
    public class IndependentTag : Element
    {
        public Element TaggedElement { get; internal set; }
        public View OwnerView { get; internal set; }
        public bool HasLeader { get; internal set; }
        public TagMode TagMode { get; internal set; }
        public TagOrientation TagOrientation { get; internal set; }
        public XYZ HeadPosition { get; internal set; }
    }

    public class Definition
    {
        public string Name { get; set; }
        public UnitType UnitType { get; set; }
    }

    /// <summary>A project's display units; the stand-in model has none.</summary>
    public class Units { }

    public static class UnitFormatUtils
    {
        /// <summary>Reads text as AsValueString shows it, here a plain invariant number.</summary>
        public static bool TryParse(Units units, UnitType unitType, string text, out double value) =>
            double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    public class Parameter
    {
        readonly object value;

        public Parameter(int id, string name, StorageType storageType, object value)
        {
            Id = new ElementId(id);
            Definition = new Definition { Name = name };
            StorageType = storageType;
            this.value = value;
        }

        public ElementId Id { get; }
        public Definition Definition { get; }
        public StorageType StorageType { get; }

        public string AsString() => StorageType == StorageType.String ? (string)value : null;
        public double AsDouble() => StorageType == StorageType.Double ? (double)value : 0;
        public int AsInteger() => StorageType == StorageType.Integer ? (int)value : 0;
        public string AsValueString() => Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    public class ParameterSet : Collection<Parameter> { }

    public class ElementSet : Collection<Element>
    {
        public int Size => Count;
    }

    public class Location { }

    public class LocationPoint : Location
    {
        public LocationPoint(XYZ point) { Point = point; }
        public XYZ Point { get; }
    }

    public class LocationCurve : Location
    {
        public LocationCurve(Curve curve) { Curve = curve; }
        public Curve Curve { get; }
    }
}
