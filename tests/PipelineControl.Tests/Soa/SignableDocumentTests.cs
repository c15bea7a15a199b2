/*
 * Signs an XML-serializable document with an RSA key and round-trips it through XmlSerializer. The
 * tests check that the signature survives serialization, matches only the signing key, and fails
 * once a hashed field changes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Obratia.Soa.Security;
using Xunit;

namespace PipelineControl.Tests.Soa
{
    public class SignableDocumentTests
    {
        public class Grant : SignableDocument
        {
            [XmlAttribute("name")]
            public string Name { get; set; }

            /// <summary>
            /// Only Name is fed to the hash, so the signature covers that field, and changing it
            /// after signing makes Verify fail.
            /// </summary>
            public override void Hash(HashAlgorithm algorithm)
            {
                Hash(algorithm, Name);
            }
        }

        private static Grant ReadBack(Grant grant)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Grant));
            StringWriter text = new StringWriter();
            serializer.Serialize(text, grant);
            return (Grant)serializer.Deserialize(new StringReader(text.ToString()));
        }

        [Fact]
        public void SignedDocumentVerifiesAfterReadingBackAndATamperedOneIsRefused()
        {
            RSACryptoServiceProvider signatory = new RSACryptoServiceProvider(1024);
            Grant grant = new Grant { Name = "Pipeline" };
            grant.Sign(signatory);

            Grant read = ReadBack(grant);
            Assert.True(read.Verify());
            Assert.True(read.SignedBy(signatory));
            // A fresh key pair of the same size must not be taken for the signer.
            Assert.False(read.SignedBy(new RSACryptoServiceProvider(1024)));

            read.Name = "Pipeline Unlimited";
            Assert.False(read.Verify());
        }

        [Fact]
        public void UnsignedDocumentIsRefused()
        {
            Grant grant = new Grant { Name = "Pipeline" };

            // With no signature, both checks return false rather than throwing.
            Assert.False(grant.Verify());
            Assert.False(grant.SignedBy(new RSACryptoServiceProvider(1024)));
        }
    }
}
