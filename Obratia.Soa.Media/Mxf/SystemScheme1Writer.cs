/*
 * Base writer that puts a system scheme 1 element into each content package and pads it with a
 * filler, so that the system item takes exactly SystemItemLength bytes.
 */
using System.IO;


namespace Obratia.Soa.Media.Mxf
{
    public abstract class SystemScheme1Writer : GenericContainerWriter
    {
        private GCSystemScheme1Element system;

        public SystemScheme1Writer(uint alignment)
            : base(alignment)
        {
            system = new GCSystemScheme1Element(UL.MXF_GC_SYSTEM_SCHEME1_FIRST_ELEMENT);
        }

        protected long SystemItemLength
        {
            get
            {
                // 20 bytes of key and length plus the element value, rounded to the alignment grid
                // in the same way as the other items.
                long val = 20 + system.Length;

                if (KeyAlignmentGrid > 0)
                {
                    val += 20;
                    val = val + KeyAlignmentGrid - (val % KeyAlignmentGrid);
                }
                return val;
            }
        }

        public virtual void WriteSystemItem(System.IO.Stream stream)
        {
            system.Write(stream);
            // Space left after the element; 20 of it goes to the filler's own header.
            long fill = SystemItemLength - 20 - system.Length;
            if (fill > 0)
            {
                Fill filler = new Fill();
                fill -= 20;
                filler.SetLength(fill);
                filler.Write(stream);
            }
        }
    }
}
