// Stand-in for the Revit API (Revit is the host CAD program, not available here): the user
// interface side that a host hands to external applications and commands.
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result { Succeeded, Failed, Cancelled }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public class UIApplication
    {
        /// <summary>Null while no document is open.</summary>
        public UIDocument ActiveUIDocument { get; set; }
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; }
        public Document Document { get; }
        public Selection.Selection Selection { get; } = new Selection.Selection();
    }

    public class UIControlledApplication
    {
        readonly List<RibbonPanel> panels = new List<RibbonPanel>();

        public List<RibbonPanel> GetRibbonPanels() => new List<RibbonPanel>(panels);

        /// <summary>Fails when a panel of that name exists already.</summary>
        public RibbonPanel CreateRibbonPanel(string name)
        {
            if (panels.Exists(p => p.Name == name))
                throw new ArgumentException("A ribbon panel named " + name + " exists already.");
            var panel = new RibbonPanel(name);
            panels.Add(panel);
            return panel;
        }
    }

    public class RibbonPanel
    {
        internal RibbonPanel(string name) { Name = name; }
        public string Name { get; }
        public List<RibbonItemData> Items { get; } = new List<RibbonItemData>();

        /// <summary>
        /// This returns nothing, whereas Revit's AddItem returns the RibbonItem it creates.
        /// </summary>
        public void AddItem(RibbonItemData item) { Items.Add(item); }
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name) { Name = name; }
        public string Name { get; }
        public string ToolTip { get; set; }
    }

    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name)
        {
            Text = text;
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string Text { get; }
        public string AssemblyName { get; }
        public string ClassName { get; }
        public string AvailabilityClassName { get; set; }
        public ImageSource LargeImage { get; set; }
    }

    public static class TaskDialog
    {
        /// <summary>Writes the title and text to standard output.</summary>
        public static Result Show(string title, string text)
        {
            Console.WriteLine(title + ": " + text);
            // This returns Succeeded at once, whereas Revit's TaskDialog.Show waits on a modal
            // dialog and returns a TaskDialogResult for the button pressed.
            return Result.Succeeded;
        }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        public ElementSet Elements { get; } = new ElementSet();
    }
}
