// Stand-in for the Revit API (Revit is the host CAD program, not available here): command attributes.
using System;

namespace Autodesk.Revit.Attributes
{
    public enum RegenerationOption { Manual }

    public enum TransactionMode { Manual }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { }
    }
}
