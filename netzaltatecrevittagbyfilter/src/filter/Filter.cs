/*
 * One row of the filter editor: a filter type (instance or type parameter), a parameter, a
 * condition, a value and an invert flag, all raising change notifications for binding. Changing
 * the filter type, or a category-change notice from the view model, rebuilds the parameter list
 * from TagByFilter.SelectedElement or from its type. Choosing a parameter rebuilds the condition
 * list to suit its storage type and fills the value with that parameter's current value. apply
 * then turns the row into an ElementParameterFilter on the parameter's id, using a numeric rule
 * for double and integer storage and a string rule for strings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Windows.Controls;
using System.ComponentModel;

namespace net.zaltatec.revit.tagbyfilter.filter
{
    public class Filter : INotifyPropertyChanged
    {
        ViewModel model;
        ObservableCollection<string> _filterTypes;
        string selectedFilterType;
        ObservableCollection<Parameter> _filterParameters;
        Parameter selectedFilterParameter;
        ObservableCollection<string> _filterConditions;
        string selectedFilterCondition;
        string filterValue;
        bool inverseValue;

        public Filter(ViewModel model)
        {
            this.model = model;
            _filterTypes = new ObservableCollection<string>();
            _filterTypes.Add("Instance parameter");
            _filterTypes.Add("Type parameter");
            _filterParameters = new ObservableCollection<Parameter>();
            _filterConditions = new ObservableCollection<string>();
            // Assigning through the setter runs UpdateGui, so when an element is selected the
            // parameter list, the condition list and the value are already filled before the
            // checks below run.
            SelectedFilterType = _filterTypes.First();
            if (_filterParameters.Count > 0)
            {
                SelectedFilterParameter = _filterParameters.First();
            }
            if (_filterConditions.Count > 0)
            {
                SelectedFilterCondition = _filterConditions.First();
            }
        }

        public ObservableCollection<string> FilterTypes { get { return _filterTypes; } }
        public string SelectedFilterType
        {
            get
            {
                return selectedFilterType;
            }
            // Every assignment reloads the parameter list, even when the value is unchanged.
            set
            {
                selectedFilterType = value;
                UpdateGui();
                OnPropertyChanged("SelectedFilterType");
            }
        }

        public ObservableCollection<Parameter> FilterParameters { get { return _filterParameters; } }
        public Parameter SelectedFilterParameter
        {
            get
            {
                return selectedFilterParameter;
            }
            // Order matters: the condition list is rebuilt for the new parameter's storage type
            // before FilterValue is overwritten with that parameter's current value on the
            // selected element or its type.
            set
            {
                selectedFilterParameter = value;
                OnPropertyChanged("SelectedFilterParameter");
                UpdateFilterCondition(selectedFilterParameter.StorageType == StorageType.Double || selectedFilterParameter.StorageType == StorageType.Integer);
                if (selectedFilterParameter.StorageType == StorageType.String)
                {
                    // Strings are copied as they are; other storage types use AsValueString, the
                    // display form that applyNumericFilter later reads back with the document's
                    // units.
                    FilterValue = selectedFilterParameter.AsString();
                }
                else
                {
                    FilterValue = selectedFilterParameter.AsValueString();
                }
            }
        }

        public ObservableCollection<string> FilterConditions { get { return _filterConditions; } }
        public string SelectedFilterCondition
        {
            get
            {
                return selectedFilterCondition;
            }
            set
            {
                selectedFilterCondition = value;
                OnPropertyChanged("SelectedFilterCondition");
            }
        }

        public string FilterValue
        {
            get
            {
                return filterValue;
            }
            set
            {
                filterValue = value;
                OnPropertyChanged("FilterValue");
            }
        }

        public bool InverseValue
        {
            get
            {
                return inverseValue;
            }
            set
            {
                inverseValue = value;
                OnPropertyChanged("InverseValue");
            }
        }

        /// <summary>
        /// Raises the event only when something is subscribed.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Double and integer parameters share the numeric path; any other storage type yields
        /// null.
        /// </summary>
        public ElementParameterFilter apply()
        {
            Parameter param = selectedFilterParameter;
            switch (param.StorageType)
            {
                case StorageType.Double:
                    return applyNumericFilter(param);
                case StorageType.Integer:
                    return applyNumericFilter(param);
                case StorageType.String:
                    return applyStringFilter(param);
                default:
                    return null;
            }
        }

        private ElementParameterFilter applyStringFilter(Parameter parameter)
        {
            // The rule reads each candidate element's parameter with this id, so a parameter
            // picked from the sample element is matched on every element by id.
            var filterableValueProvider = new ParameterValueProvider(parameter.Id);
            var filterStringRuleEvaluator = getStringFilter();
            FilterRule filterRule =
              new FilterStringRule(
                filterableValueProvider,
                filterStringRuleEvaluator,
                FilterValue ?? "", true);

            // InverseValue is passed as the inversion flag, so when it is true the filter keeps
            // the elements that fail the rule.
            ElementParameterFilter parameterFilter = new ElementParameterFilter(filterRule, InverseValue);
            return parameterFilter;
        }

        private FilterStringRuleEvaluator getStringFilter()
        {
            // The condition names must match the strings listed in UpdateFilterCondition; any
            // other name gives no evaluator.
            switch (selectedFilterCondition)
            {
                case "BeginsWith":
                    return new FilterStringBeginsWith();
                case "Contains":
                    return new FilterStringContains();
                case "EndsWith":
                    return new FilterStringEndsWith();
                case "Equals":
                    return new FilterStringEquals();
                case "Greater":
                    return new FilterStringGreater();
                case "GreaterOrEqual":
                    return new FilterStringGreaterOrEqual();
                case "Less":
                    return new FilterStringLess();
                case "LessOrEqual":
                    return new FilterStringLessOrEqual();
                default:
                    return null;
            }
        }

        private ElementParameterFilter applyNumericFilter(Parameter parameter)
        {
            var filterableValueProvider = new ParameterValueProvider(parameter.Id);
            // The comparison value is the number in FilterValue, read in the project's display
            // units; text that does not read as a number keeps the selected parameter's own value.
            var filterNumericRuleEvaluator = getNumericFilter();
            FilterRule filterRule;
            if (parameter.StorageType == StorageType.Double)
            {
                double value;
                // Parsing uses the selected element's document units and the parameter's unit
                // type, so a value shown in display units becomes the internal value the rule
                // compares.
                if (!UnitFormatUtils.TryParse(TagByFilter.SelectedElement.Document.GetUnits(), parameter.Definition.UnitType, FilterValue, out value))
                    value = parameter.AsDouble();
                // Values that differ from the target by no more than 0.000001 count as equal.
                filterRule = new FilterDoubleRule(filterableValueProvider, filterNumericRuleEvaluator, value, 0.000001);
            }
            else
            {
                int value;
                // Integers are parsed as plain digits with no units; text that does not parse
                // falls back to the sample element's own integer value.
                if (!int.TryParse(FilterValue, out value))
                    value = parameter.AsInteger();
                filterRule = new FilterIntegerRule(filterableValueProvider, filterNumericRuleEvaluator, value);
            }

            ElementParameterFilter parameterFilter = new ElementParameterFilter(filterRule, InverseValue);
            return parameterFilter;
        }

        /// <summary>
        /// Maps the condition names to numeric evaluators; any other name gives no evaluator.
        /// </summary>
        private FilterNumericRuleEvaluator getNumericFilter()
        {
            switch (selectedFilterCondition)
            {
                case "Equals":
                    return new FilterNumericEquals();
                case "Greater":
                    return new FilterNumericGreater();
                case "GreaterOrEqual":
                    return new FilterNumericGreaterOrEqual();
                case "Less":
                    return new FilterNumericLess();
                case "LessOrEqual":
                    return new FilterNumericLessOrEqual();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Subscribed by MainWindow to the view model; only the "CategoriesSelectedValue" change
        /// triggers a reload, and the reload reads the selected element, not the category.
        /// </summary>
        public void OnCategoryChange(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case "CategoriesSelectedValue":
                    UpdateGui();
                    break;
            }
        }

        /// <summary>
        /// The list is cleared first so instance and type parameters are never mixed; with no
        /// selected element it stays empty, and the selected parameter, condition and value keep
        /// their earlier contents.
        /// </summary>
        private void UpdateGui()
        {
            this.FilterParameters.Clear();
            if (TagByFilter.SelectedElement != null)
            {
                if (selectedFilterType.Equals("Instance parameter"))
                {
                    UpdateGuiParameter(TagByFilter.SelectedElement.Parameters);
                }
                else if (selectedFilterType.Equals("Type parameter"))
                {
                    ElementId typeid = TagByFilter.SelectedElement.GetTypeId();
                    // Type parameters are read from the element's type, looked up by its type id.
                    // An element with no type, such as a room, leaves the list empty.
                    ElementType eltype = TagByFilter.SelectedElement.Document.GetElement(typeid) as ElementType;
                    if (eltype != null)
                        UpdateGuiParameter(eltype.Parameters);
                }
            }
        }

        /// <summary>
        /// The ParameterSet is copied into a list so LINQ can filter and sort it; ElementId
        /// parameters are dropped and the rest are sorted by definition name.
        /// </summary>
        private void UpdateGuiParameter(ParameterSet parameters)
        {
            List<Parameter> list =
              new List<Parameter>();
            foreach (Parameter x in parameters)
            {
                list.Add(x);
            }

            var sortedParameters = from x in list
                                   where x.StorageType != StorageType.ElementId
                                   orderby x.Definition.Name
                                   select x;
            foreach (Parameter parameter in sortedParameters)
            {
                this.FilterParameters.Add(parameter);
            }
            // Selecting the first entry through the setter also refreshes the condition list and
            // the value; an empty list leaves the earlier selection as it was.
            if (FilterParameters.Count > 0)
            {
                SelectedFilterParameter = FilterParameters.First();
            }
        }

        /// <summary>
        /// String parameters get six conditions and numeric ones get three, so the first entry and
        /// the new selection is "BeginsWith" for strings and "Equals" for numbers.
        /// </summary>
        private void UpdateFilterCondition(bool isNumeric)
        {
            this._filterConditions.Clear();
            if (!isNumeric)
            {
                this._filterConditions.Add("BeginsWith");
                this._filterConditions.Add("Contains");
                this._filterConditions.Add("EndsWith");
            }
            this._filterConditions.Add("Equals");
            this._filterConditions.Add("GreaterOrEqual");
            this._filterConditions.Add("LessOrEqual");


            SelectedFilterCondition = _filterConditions.First();
        }
    }
}
