using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography.Xml;

namespace net.zaltatec.revit.licensedata
{
    public class LicenseGenerator
    {
        public LicenseGenerator() {}

        public static string SerializeObject(License license)
        {
            try
            {
                // Serialize License class into XML and sign it with a freshly generated RSA key

                XmlSerializer xsSubmit = new XmlSerializer(license.GetType());

                StringBuilder sb = new StringBuilder();
                StringWriter sww = new StringWriter(sb);
                xsSubmit.Serialize(sww, license);

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(sb.ToString());

                SignedXml signedXml = new SignedXml(doc);

                // A new key pair is made on each call, and its public half travels in KeyInfo.
                RSA key = new RSACryptoServiceProvider();

                signedXml.KeyInfo = new KeyInfo();
                signedXml.KeyInfo.AddClause(new RSAKeyValue((RSA)key));

                signedXml.SigningKey = key;

                // An empty URI references the whole document, so every License field is covered.
                Reference reference = new Reference("");

                // The enveloped transform leaves the Signature element out of the digest, which is
                // what lets it be appended inside the signed root after signing.
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());

                signedXml.AddReference(reference);

                signedXml.ComputeSignature();

                // Append the computed signature to the XML document, so we convert the signature to XML form and append it to our licence doc

                doc.DocumentElement.AppendChild(doc.ImportNode(signedXml.GetXml(), true));

                // Serialize to output string

                StringWriter sw = new StringWriter();

                XmlTextWriter xw = new XmlTextWriter(sw);

                doc.WriteTo(xw);

                return sw.ToString();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                // On failure the stack trace comes back in place of the XML, so callers get a
                // string either way.
                return ex.StackTrace;
            }
        }


        public static bool Validate(string xml) {
            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver stops DTDs and external entities from being fetched while parsing.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xml);

            SignedXml signedXml = new SignedXml(xmlDoc);

            // With no Signature element the indexer yields null and LoadXml throws.
            signedXml.LoadXml(xmlDoc.GetElementsByTagName("Signature")[0] as XmlElement);

            // Without a key argument, CheckSignature verifies against the public key in the
            // document's own KeyInfo.
            if (signedXml.CheckSignature())
            {
                Console.WriteLine("Signature verified");
                return true;
            }
            else
            {
                Console.WriteLine("Signature not valid");
                return false;
            }
        }

        public static void Save(string xml, string filename) {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            doc.Save(filename);
        }

        public static License Load(string filename) {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(filename);
            var xnr = new XmlNodeReader(doc.DocumentElement);

            var xs = new XmlSerializer(typeof(License));
            // The Signature child is not a License member and is skipped as an unknown element, so
            // no signature check happens here.
            var o = xs.Deserialize(xnr);
            License deserialized = (License)o;
            return deserialized;
        }
    }


    public class License
    {
        /// <summary>
        /// Licensee's User name 
        /// </summary>
        private string username;
        /// <summary>
        /// Licensee's email address
        /// </summary>
        private string email;
        /// <summary>
        /// Valid until Time
        /// </summary>
        private DateTime validuntil;
        /// <summary>
        /// Boolean indicating unlimited license
        /// </summary>
        private bool unlimited;
        /// <summary>
        /// Indicating the application
        /// </summary>
        private string application;

        public License() { }

        /// <summary>
        /// Licensee's User name 
        /// </summary>
        public string Username
        {
            get { return this.username; }
            set { this.username = value; }
        }

        /// <summary>
        /// Licensee's email address 
        /// </summary>
        public string Email
        {
            get { return this.email; }
            set { this.email = value; }
        }

        /// <summary>
        /// Valid until Time
        /// </summary>
        public DateTime Validuntil
        {
            get { return this.validuntil; }
            set { this.validuntil = value; }
        }

        /// <summary>
        /// Indicating an unlimited license
        /// </summary>
        public bool Unlimited
        {
            get { return this.unlimited; }
            set { this.unlimited = value; }
        }

        /// <summary>
        /// Indicating the application
        /// </summary>
        public string Application
        {
            get { return this.application; }
            set { this.application = value; }
        }

    }

}
