// Stand-in for the Revit API (Revit is the host CAD program, not available here): element filters
// on parameter values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class ElementFilter
    {
        internal abstract bool Passes(Element element);
    }

    public class LogicalAndFilter : ElementFilter
    {
        readonly List<ElementFilter> filters;

        public LogicalAndFilter(IList<ElementFilter> filters) { this.filters = filters.ToList(); }

        internal override bool Passes(Element element) => filters.All(f => f.Passes(element));
    }

    public class ElementParameterFilter : ElementFilter
    {
        readonly FilterRule rule;
        readonly bool inverted;

        public ElementParameterFilter(FilterRule rule, bool inverted)
        {
            this.rule = rule;
            this.inverted = inverted;
        }

        internal override bool Passes(Element element) => rule.Passes(element) != inverted;
    }

    public class ParameterValueProvider
    {
        public ParameterValueProvider(ElementId parameterId) { ParameterId = parameterId; }

        public ElementId ParameterId { get; }

        /// <summary>The element's parameter with this id, else that of the element's type, else null.</summary>
        internal Parameter Find(Element element)
        {
            Parameter own = element.Parameters.FirstOrDefault(p => p.Id == ParameterId);
            Element type = element.Document?.GetElement(element.GetTypeId());
            return own ?? type?.Parameters.FirstOrDefault(p => p.Id == ParameterId);
        }
    }

    /// <summary>A rule fails for an element that has no parameter with the provider's id.</summary>
    public abstract class FilterRule
    {
        readonly ParameterValueProvider provider;

        protected FilterRule(ParameterValueProvider provider) { this.provider = provider; }

        internal bool Passes(Element element)
        {
            Parameter parameter = provider.Find(element);
            return parameter != null && Passes(parameter);
        }

        internal abstract bool Passes(Parameter parameter);
    }

    public class FilterStringRule : FilterRule
    {
        readonly FilterStringRuleEvaluator evaluator;
        readonly string value;
        readonly StringComparison comparison;

        public FilterStringRule(ParameterValueProvider provider, FilterStringRuleEvaluator evaluator, string value, bool caseSensitive)
            : base(provider)
        {
            this.evaluator = evaluator;
            this.value = value ?? throw new ArgumentNullException(nameof(value));
            comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
        }

        internal override bool Passes(Parameter parameter) => evaluator.Evaluate(parameter.AsString() ?? "", value, comparison);
    }

    public class FilterDoubleRule : FilterRule
    {
        readonly FilterNumericRuleEvaluator evaluator;
        readonly double value, epsilon;

        public FilterDoubleRule(ParameterValueProvider provider, FilterNumericRuleEvaluator evaluator, double value, double epsilon)
            : base(provider)
        {
            this.evaluator = evaluator;
            this.value = value;
            this.epsilon = epsilon;
        }

        internal override bool Passes(Parameter parameter) => evaluator.Evaluate(parameter.AsDouble(), value, epsilon);
    }

    public class FilterIntegerRule : FilterRule
    {
        readonly FilterNumericRuleEvaluator evaluator;
        readonly int value;

        public FilterIntegerRule(ParameterValueProvider provider, FilterNumericRuleEvaluator evaluator, int value)
            : base(provider)
        {
            this.evaluator = evaluator;
            this.value = value;
        }

        internal override bool Passes(Parameter parameter) => evaluator.Evaluate(parameter.AsInteger(), value, 0);
    }

    /// <summary>Compares an element's string value with a rule's value.</summary>
    public abstract class FilterStringRuleEvaluator
    {
        internal abstract bool Evaluate(string actual, string expected, StringComparison comparison);
    }

    public class FilterStringBeginsWith : FilterStringRuleEvaluator
    {
        internal override bool Evaluate(string actual, string expected, StringComparison comparison) => actual.StartsWith(expected, comparison);
    }

    public class FilterStringContains : FilterStringRuleEvaluator
    {
        internal override bool Evaluate(string actual, string expected, StringComparison comparison) => actual.IndexOf(expected, comparison) >= 0;
    }

    public class FilterStringEndsWith : FilterStringRuleEvaluator
    {
        internal override bool Evaluate(string actual, string expected, StringComparison comparison) => actual.EndsWith(expected, comparison);
    }

    /// <summary>Evaluators that order the two strings; Compare answers whether that order is wanted.</summary>
    public abstract class FilterStringOrderEvaluator : FilterStringRuleEvaluator
    {
        internal override bool Evaluate(string actual, string expected, StringComparison comparison) =>
            Compare(Math.Sign(string.Compare(actual, expected, comparison)));

        internal abstract bool Compare(int order);
    }

    public class FilterStringEquals : FilterStringOrderEvaluator { internal override bool Compare(int order) => order == 0; }

    public class FilterStringGreater : FilterStringOrderEvaluator { internal override bool Compare(int order) => order > 0; }

    public class FilterStringGreaterOrEqual : FilterStringOrderEvaluator { internal override bool Compare(int order) => order >= 0; }

    public class FilterStringLess : FilterStringOrderEvaluator { internal override bool Compare(int order) => order < 0; }

    public class FilterStringLessOrEqual : FilterStringOrderEvaluator { internal override bool Compare(int order) => order <= 0; }

    /// <summary>Values closer than epsilon count as equal; Compare answers whether the order is wanted.</summary>
    public abstract class FilterNumericRuleEvaluator
    {
        internal bool Evaluate(double actual, double expected, double epsilon) =>
            Compare(Math.Abs(actual - expected) <= epsilon ? 0 : Math.Sign(actual - expected));

        internal abstract bool Compare(int order);
    }

    public class FilterNumericEquals : FilterNumericRuleEvaluator { internal override bool Compare(int order) => order == 0; }

    public class FilterNumericGreater : FilterNumericRuleEvaluator { internal override bool Compare(int order) => order > 0; }

    public class FilterNumericGreaterOrEqual : FilterNumericRuleEvaluator { internal override bool Compare(int order) => order >= 0; }

    public class FilterNumericLess : FilterNumericRuleEvaluator { internal override bool Compare(int order) => order < 0; }

    public class FilterNumericLessOrEqual : FilterNumericRuleEvaluator { internal override bool Compare(int order) => order <= 0; }
}
