/*
 * Adds the add-in's ribbon button when Revit starts. OnStartup finds or creates a named ribbon
 * panel and adds one push button built by GetRibbonItem. Pressing the button runs Command from
 * this same assembly, and Command also decides when the button is enabled. Shutdown does no work
 * and reports success.
 */
using System.Reflection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using System;
using Autodesk.Revit.DB;
using System.Windows.Media.Imaging;
using System.Collections.Generic;

namespace net.zaltatec.revit.tagbyfilter {
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class Application : IExternalApplication {
        public Result OnStartup(UIControlledApplication application) {
            RibbonPanel ribbonPanel = GetRibbonPanel(application, "Alex Example");
            ribbonPanel.AddItem(GetRibbonItem());
            return Result.Succeeded;
        }

        /// <summary>
        /// Static, so the button data can be built without an instance. Both class name strings
        /// must match Command's full name for Revit to load it and to ask it about availability.
        /// The newline splits the button label over two lines, and the large image is loaded from a
        /// resource inside this assembly.
        /// </summary>
        public static RibbonItemData GetRibbonItem() {
            PushButtonData pushButtonData = new PushButtonData(
              "Tags elements by defining a filter",
              "Tag By\nFilter",
              Assembly.GetExecutingAssembly().Location,
              "net.zaltatec.revit.tagbyfilter.Command") {
                  ToolTip = "Tags elements by defining a filter",
                  AvailabilityClassName = "net.zaltatec.revit.tagbyfilter.Command",
                  LargeImage = new BitmapImage(new Uri
                          ("pack://application:,,,/RevitTagByFilter;Component/images/tagbyfilter.png"))
              };
            return pushButtonData;
        }

        /// <summary>
        /// The name comparison is exact and case-sensitive. A panel with that name already on the
        /// ribbon is reused rather than created a second time.
        /// </summary>
        private RibbonPanel GetRibbonPanel(UIControlledApplication application, string name) {
            List<RibbonPanel> panels = application.GetRibbonPanels();

            foreach (RibbonPanel panel in panels) {
                if (panel.Name.Equals(name))
                    return panel;
            }
            return application.CreateRibbonPanel(name);
        }

        public Result OnShutdown(UIControlledApplication application) {
            return Result.Succeeded;
        }
    }
}
