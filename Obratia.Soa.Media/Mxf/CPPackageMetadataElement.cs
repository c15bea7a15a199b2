/*
 * An SDTI content-package metadata group that carries no value: it reports a value length of zero,
 * and its read and write methods transfer no bytes.
 */
using System.IO;

namespace Obratia.Soa.Media.Mxf
{
    public class CPPackageMetadataElement : Group
    {
        public CPPackageMetadataElement()
            : base(UL.MXF_SDTI_CP_PACKAGE_METADATA_ELEMENT)
        {
        }

        public override long Length
        {
            get { return 0; }
        }

        public override void ReadValue(BinaryReader reader)
        {
        
        }

        public override void WriteValue(BinaryWriter writer)
        {
        
        }
    }
}
