/*
 * Checks two round trips of a sample License: the XML from SerializeObject must pass Validate and
 * fail once a field's text is edited, and XML written by Save must come back from Load with every
 * field equal to the sample.
 */
using System;
using System.IO;
using net.zaltatec.revit.licensedata;
using Xunit;

namespace Tests
{
    /// <summary>Uses a sample application name, never the add-in's, and writes only to a temporary file.</summary>
    public class LicenseDataTests
    {
        static License Sample() => new License
        {
            Username = "Sample User",
            Email = "user@example.com",
            Validuntil = new DateTime(2030, 1, 2, 3, 4, 5),
            Unlimited = false,
            Application = "com.example.sample"
        };

        [Fact]
        public void SignedXmlValidatesUntilAValueIsChanged()
        {
            string xml = LicenseGenerator.SerializeObject(Sample());

            Assert.True(LicenseGenerator.Validate(xml));
            // Changing only the username text must make Validate return false, so the check covers
            // element content and not just the XML's shape.
            Assert.False(LicenseGenerator.Validate(xml.Replace("Sample User", "Other User")));
        }

        [Fact]
        public void SaveThenLoadGivesBackTheFields()
        {
            // GetTempFileName creates an empty file; the finally block deletes it even when an
            // assertion throws.
            string file = Path.GetTempFileName();
            try
            {
                LicenseGenerator.Save(LicenseGenerator.SerializeObject(Sample()), file);
                License loaded = LicenseGenerator.Load(file);

                Assert.Equal("Sample User", loaded.Username);
                Assert.Equal("user@example.com", loaded.Email);
                // The time includes seconds, so the date must survive serialization without being
                // truncated.
                Assert.Equal(new DateTime(2030, 1, 2, 3, 4, 5), loaded.Validuntil);
                Assert.False(loaded.Unlimited);
                Assert.Equal("com.example.sample", loaded.Application);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
