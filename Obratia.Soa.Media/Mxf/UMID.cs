/*
 * Identifies material by pairing a UL label with a UUID material number. The two are read and
 * written in that order, and two UMIDs are equal only when both parts are equal. NewUMID builds a
 * label with fixed leading bytes and three random trailing bytes, then pairs it with a fresh UUID.
 */
using System;
using System.IO;

namespace Obratia.Soa.Media.Mxf
{
    public struct UMID
    {
        public static UMID Empty = new UMID(UL.Empty, UUID.Empty);

        public static UMID NewUMID()
        {
            Random random = new Random();
            byte[] block = new byte[3];
            random.NextBytes(block);
            // The first thirteen bytes are fixed, and only the last three vary between calls.
            UL uleLabel = new UL(0x06, 0x0A, 0x2B, 0x34, 0x01, 0x01, 0x01, 0x05, 0x01, 0x01, 0x05, 0x12, 0x13, block[0], block[1], block[2]);
            UUID uuidMaterial = UUID.NewUUID();
            return new UMID(uleLabel, uuidMaterial);
        }

        public static UMID ReadUMID(BinaryReader reader)
        {
            UMID umid = new UMID();
            umid.Read(reader);
            return umid;
        }

        /// <summary>
        /// Returns true only when the labels and the material numbers both match.
        /// </summary>
        public static bool operator ==(UMID a, UMID b)
        {
            if (a.label != b.label)
                return false;
            if (a.material != b.material)
                return false;
            return true;
        }

        public static bool operator !=(UMID a, UMID b)
        {
            if (a.label != b.label)
                return true;
            if (a.material != b.material)
                return true;
            return false;
        }

        public UMID(UL label, UUID material)
        {
            this.label = label;
            this.material = material;
        }

        UL label;

        public UL Label { get { return label; } }

        UUID material;

        public UUID Material { get { return material; } }

        /// <summary>
        /// Overwrites both parts from the reader, label first, matching the order used by Write.
        /// </summary>
        public void Read(System.IO.BinaryReader reader)
        {
            label = new UL();
            label.Read(reader);
            material = new UUID();
            material.Read(reader);
        }

        public void Write(System.IO.BinaryWriter writer)
        {
            label.Write(writer);
            material.Write(writer);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is UMID)
            {
                UMID umid = (UMID)obj;
                // Reuses operator ==, so Equals and == agree for UMID arguments.
                return this == umid;
            }

            // A non-UMID argument falls through to ValueType.Equals, which returns false for an
            // object of another type.
            return base.Equals(obj);
        }
    }
}
