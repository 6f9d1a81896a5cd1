using System;
using System.IO;
using RenriNex.Licensing;
using Xunit;

namespace ValreRix.Tests.Lizenz
{
    public class LizenzTests
    {
        [Fact]
        public void SeriennummerMitFalschemOderOhnePrüfteilWirdAbgelehnt()
        {
            // Covers a key with a wrong check part, a key with no check part or hyphens, and the
            // empty string. All three must be refused.
            Assert.False(LicenseKey.IsValid("3f2504e0-4f89-11d3-9a0c-0305e82c3301-0"));
            Assert.False(LicenseKey.IsValid("3f7be3eeca9885ebaf5ffe97fc24ea40"));
            Assert.False(LicenseKey.IsValid(""));
        }

        [Fact]
        public void LizenzMitFalscherSignaturWirdWederAngenommenNochGespeichert()
        {
            var lizenz = new License
            {
                Guid = Guid.NewGuid(), Lizenznehmer = "Grundschule Am Berg", Schuljahr = 2024, IsDemo = false, IsMandantenfaehig = false,
                Signatur = Convert.ToBase64String(new byte[128])
            };
            var datei = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lic");

            Assert.False(lizenz.IsSignaturValid());
            // Save checks the signature before writing, so a rejected license leaves no file
            // behind.
            Assert.Throws<ArgumentException>(() => License.Save(lizenz, datei));
            Assert.False(File.Exists(datei));

            // Changing a field on an already invalid license does not make the signature valid.
            lizenz.IsMandantenfaehig = true;
            Assert.False(lizenz.IsSignaturValid());
        }
    }
}
