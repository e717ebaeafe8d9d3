/*
 * Runs the tagging tool. After the licence check passes, it requires exactly one selected element,
 * then opens the dialog over a ViewModel built on TagByFilter. Tagging starts only if the dialog
 * was not cancelled. IsCommandAvailable keeps the button disabled while a family document is
 * active.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using net.zaltatec.revit.licensee;

namespace net.zaltatec.revit.tagbyfilter
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class Command : IExternalCommand, IExternalCommandAvailability {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) {

            Licensee licensee = new Licensee("net.zaltatec.revit.tagbyfilter","00000000-0000-0000-0000-000000000000");
            // A failed licence check ends the command as Cancelled before the selection is read.
            if (!licensee.Validator())
                return Result.Cancelled;

            ElementSet selectedElements = commandData.Application.ActiveUIDocument.Selection.Elements;

            // Zero or several selected elements end with a message and Cancelled.
            if (selectedElements.Size == 1) {
                TagByFilter tagbyfilter = new TagByFilter (commandData);
                ViewModel vm = new ViewModel(tagbyfilter);
                MainWindow mainWindow = new MainWindow()
                {
                   DataContext = vm
                };

                // ShowDialog blocks until the window closes, so isCancelled is read only after the
                // user has finished. Succeeded is returned even when the dialog was cancelled.
                mainWindow.ShowDialog();
                if (!mainWindow.isCancelled)
                    vm.StartTagging();
                return Result.Succeeded;
                
            } else {
                TaskDialog.Show("Select one element", "Please select one element to tag");
                return Result.Cancelled;
            }
        }

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories) {
            try {
                return !applicationData.ActiveUIDocument.Document.IsFamilyDocument;
            } catch (System.Exception) {
                return false;
            }
        }
    }
}
