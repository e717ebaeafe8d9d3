/*
 * Gates use of a plugin on a license XML file kept per product under the machine-wide application
 * data folder. The constructor fixes the file path and loads it at once. Load deserializes the
 * document into a License and separately checks its embedded XML signature, keeping both results
 * in fields that IsValid reads. Validator keeps prompting for a replacement file, copying it over
 * the stored one and reloading, until the license passes or the user cancels the dialog.
 */
using Autodesk.Revit.UI;
using Microsoft.Win32;
using net.zaltatec.revit.licensedata;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Serialization;

namespace net.zaltatec.revit.licensee
{
    public class Licensee
    {

        /// <summary>
        /// Stays null until a load succeeds, and IsValid treats null as invalid.
        /// </summary>
        private License license;

        private String application;

        /// <summary>
        /// Set only by Load from the signature check, so it defaults to false.
        /// </summary>
        private Boolean signaturevalid;

        private String productid;

        private String licensefile;

        public Licensee(String product, String productid)
        {
            this.application = product;
            this.productid = productid;
            // The path has to be set before Load, which reads from it.
            this.licensefile = GetLicenseFileName();
            this.Load();
        }

        public Boolean Validator()
        {
            Boolean cancelled = false;
            // The loop ends when the license passes or the user cancels the file dialog, so
            // cancelling with a bad license makes the method return false.
            while (!IsValid() && !cancelled)
            {
                MessageBox.Show("Valid License File is required to use this plugin.\nPlease contact Jane Doe at support@vendor.example or http://vendor.example","License file required");
                cancelled = !GetLicenseFile();
            }
            return this.IsValid();
        }

        private Boolean GetLicenseFile()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.FileName = "License";
            dlg.DefaultExt = ".xml";
            dlg.Filter = "Xml documents (.xml)|*.xml";
            // ShowDialog returns a nullable bool, and comparing it with true turns null into
            // false.
            Nullable<Boolean> success = dlg.ShowDialog() == true;
            if (success == true)
            {
                String filename = dlg.FileName;
                try
                {
                    // The old file is deleted first because File.Copy without overwrite throws
                    // when the target exists. Errors here are caught with no action, and Load then
                    // rereads whatever file is at the path.
                    File.Delete(this.licensefile);
                    File.Copy(filename, this.licensefile);
                }
                catch (Exception e)
                {
                }
                this.Load();
            }
            return success == true;
        }

        private Boolean IsValid()
        {
            // All four must hold. For example, a Validuntil of yesterday with Unlimited false
            // makes CompareTo positive, so the license is invalid.
            return this.license != null && this.signaturevalid &&
                (DateTime.Now.CompareTo(this.license.Validuntil) < 0 || this.license.Unlimited) &&
                application.Equals(this.license.Application);

        }

        private void Load()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, parsing does not fetch external resources.
                doc.XmlResolver = null;
                doc.Load(this.licensefile);
                // Reading from the already-loaded DOM lets the same document feed the signature
                // check.
                XmlNodeReader reader = new XmlNodeReader(doc.DocumentElement);
                XmlSerializer xser = new XmlSerializer(typeof(License));
                Object obj = xser.Deserialize(reader);
                this.license = (License)obj;
                // If deserialization throws, this line is skipped and both fields keep their
                // earlier values.
                this.signaturevalid = this.SignatureValid(doc);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        private Boolean SignatureValid(XmlDocument doc)
        {
            Boolean signutureValid = false;
            try
            {
                SignedXml signedXml = new SignedXml(doc);
                // Takes the first element named Signature anywhere in the document. If there is
                // none, LoadXml gets null and throws, the exception is caught, and the result is
                // false.
                signedXml.LoadXml((XmlElement) doc.GetElementsByTagName("Signature")[0]);
                signutureValid = signedXml.CheckSignature();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            return signutureValid;
        }

        private String GetLicenseFileName()
        {
            // The file is a fixed subfolder of CommonApplicationData plus the product name and
            // ".xml".
            return System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                + "\\Jane Doe\\" + application + ".xml";
        }

    }
}
