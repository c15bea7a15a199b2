/*
 * Builds, signs and serializes a licence document, then deserializes it and passes it to the
 * activator's simple check. Each case expects the check to throw ApplicationException with a given
 * reason.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Obratia.Soa.License;
using Xunit;
using Activator = Obratia.Soa.License.Activator;

namespace PipelineControl.Tests.License
{
    public class LicenseTests
    {
        /// <summary>
        /// A licence file as the program imports it: read back from its XML, then checked.
        /// </summary>
        [Theory]
        [InlineData(10, "UnrecognizedSignatory")]
        [InlineData(-1, "Expiration")]
        public void ImportedLicenseIsRefused(int daysToExpiry, string reason)
        {
            var license = new Document
            {
                Identifier = Guid.NewGuid(),
                Name = "Pipeline Control",
                Inception = DateTimeOffset.UtcNow.AddDays(-30),
                Expiration = DateTimeOffset.UtcNow.AddDays(daysToExpiry)
            };
            license.AddPolicy(Guid.NewGuid(), "Pipeline Calendar");
            // A fresh 1024-bit key gives a valid signature from a signer the activator does not
            // know.
            license.Sign(new RSACryptoServiceProvider(1024));

            var xml = new StringWriter();
            new XmlSerializer(typeof(Document)).Serialize(xml, license);
            Document imported = Document.Deserialize(xml.ToString());

            // Expired by a day with the same unknown signer, the reason is still Expiration, so
            // expiry is reported ahead of the signatory.
            var refusal = Assert.Throws<ApplicationException>(() => new Activator().SimpleLicenseCheck(imported));
            Assert.Equal(reason, refusal.Message);
        }
    }
}
