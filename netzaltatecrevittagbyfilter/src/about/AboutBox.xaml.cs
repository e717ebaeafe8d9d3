/*
 * Backs an About window whose properties read product details from the assembly's attributes. When
 * an attribute is missing, it falls back to an XML data provider resource named aboutProvider,
 * under ApplicationInfo. CalculatePropertyValue tries the attribute first, and
 * GetLogicalResourceString answers the fallback by XPath, loading the XML once through
 * ResourceXmlDocument. Version prefers the assembly version, while the link text and address come
 * only from the XML. Clicking the hyperlink opens its address with the system's default handler.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Navigation;

namespace net.zaltatec.revit.tagbyfilter.about
{
    public partial class AboutBox : Window {
        /// <summary>
        /// Protected, so outside callers use the constructor that takes an owner.
        /// InitializeComponent loads the XAML, including the resources that the XML lookups search.
        /// </summary>
        protected AboutBox() {
            InitializeComponent();
        }

        /// <summary>
        /// Setting Owner keeps the box above its parent window and makes it minimize and close
        /// along with the parent.
        /// </summary>
        public AboutBox(Window parent) : this() {
            this.Owner = parent;
        }

        // sets the destination of the hyperlink
        private void hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e) {
            // Links without an address are ignored. Setting Handled stops the hyperlink's own
            // navigation once the shell has been asked to open the absolute URI.
            if (e.Uri != null && !String.IsNullOrEmpty(e.Uri.OriginalString)) {
                string URL = e.Uri.AbsoluteUri;
                Process.Start(new ProcessStartInfo(URL));
                e.Handled = true;
            }
        }

        public string ProductTitle {
            get {
                // When neither the attribute nor the XML gives a title, the file name of the
                // assembly's CodeBase URI, without its extension, is used.
                string title = CalculatePropertyValue<AssemblyTitleAttribute>(propertyNameTitle, xPathTitle);
                if (String.IsNullOrEmpty(title)) {
                    title = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
                }

                return title;
            }
        }

        public string Version {
            get {
                string version = string.Empty;
                // The assembly version is used when present; the XML Version entry is consulted
                // only when it is null.
                Version ver = Assembly.GetExecutingAssembly().GetName().Version;
                if (ver != null) {
                    version = ver.ToString();
                } else {
                    version = GetLogicalResourceString(xPathVersion);
                }

                return version;
            }
        }

        public string Description {
            get {
                return CalculatePropertyValue<AssemblyDescriptionAttribute>(propertyNameDescription, xPathDescription);
            }
        }

        public string Product {
            get {
                return CalculatePropertyValue<AssemblyProductAttribute>(propertyNameProduct, xPathProduct);
            }
        }

        public string Copyright {
            get {
                return CalculatePropertyValue<AssemblyCopyrightAttribute>(propertyNameCopyright, xPathCopyright);
            }
        }

        public string Company {
            get {
                return CalculatePropertyValue<AssemblyCompanyAttribute>(propertyNameCompany, xPathCompany);
            }
        }

        public string LinkText {
            get {
                return GetLogicalResourceString(xPathLink);
            }
        }

        public string LinkUri {
            get {
                return GetLogicalResourceString(xPathLinkUri);
            }
        }

        /// <summary>
        /// Reads the named public string property of the first T attribute on the assembly, for
        /// example Title of AssemblyTitleAttribute. Only an empty string falls back to the XML. A
        /// null property value is returned as null.
        /// </summary>
        private string CalculatePropertyValue<T>(string propertyName, string xpathQuery) {
            string calculatedValue = string.Empty;

            // Use AssemblyInfo properties if present.
            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(T), false);
            if (attributes.Length > 0) {
                T attrib = (T)attributes[0];
                PropertyInfo info = attrib.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public);
                if (info != null) {
                    calculatedValue = info.GetValue(attributes[0], null) as string;
                }
            }

            // Use resource values if no AssemblyInfo properties.
            if (calculatedValue == string.Empty) {
                calculatedValue = GetLogicalResourceString(xpathQuery);
            }

            return calculatedValue;
        }

        private const string propertyNameTitle = "Title";
        private const string propertyNameDescription = "Description";
        private const string propertyNameProduct = "Product";
        private const string propertyNameCopyright = "Copyright";
        private const string propertyNameCompany = "Company";

        private const string xPathRoot = "ApplicationInfo/";
        private const string xPathTitle = xPathRoot + "Title";
        private const string xPathVersion = xPathRoot + "Version";
        private const string xPathDescription = xPathRoot + "Description";
        private const string xPathProduct = xPathRoot + "Product";
        private const string xPathCopyright = xPathRoot + "Copyright";
        private const string xPathCompany = xPathRoot + "Company";
        private const string xPathLink = xPathRoot + "Link";
        private const string xPathLinkUri = xPathRoot + "Link" + "/@" + "Uri";

        private XmlDocument xmlDoc;

        /// <summary>
        /// Looked up lazily and cached. While the resource cannot be found, the field stays null,
        /// so each call searches again and lookups return an empty string.
        /// </summary>
        protected virtual XmlDocument ResourceXmlDocument {
            get {
                if (xmlDoc == null) {
                    XmlDataProvider provider = TryFindResource("aboutProvider") as XmlDataProvider;
                    if (provider != null) { xmlDoc = provider.Document; }
                }

                return xmlDoc;
            }
        }

        protected virtual string GetLogicalResourceString(string xpathQuery) {
            string queryResult = string.Empty;
            XmlDocument xml = ResourceXmlDocument;
            if (xml != null) {
                // An attribute path such as ApplicationInfo/Link/@Uri is read through Value. An
                // element path such as ApplicationInfo/Title returns InnerText, the joined text of
                // the element and its descendants. A missing node or document yields an empty
                // string.
                XmlNode node = xml.SelectSingleNode(xpathQuery);
                if (node != null) {
                    // Node selection returned either an attribute or a collection.  Get attribute value or first element of collection.
                    if (node is XmlAttribute) {
                        queryResult = node.Value;
                    } else {
                        queryResult = node.InnerText;
                    }
                }
            }

            return queryResult;
        }
    }
}
