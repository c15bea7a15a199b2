/*
 * Defines header metadata sets. Each constructor hands its set key to the base class, setters
 * store values under two-byte local tags, and the CreateItem overrides tell the reader which item
 * type to build for each tag met while reading, passing other tags to the base. Initialize adds
 * the items a newly built set needs before it is written. MultipleDescriptor depends on this:
 * AddSubDescriptor works only once Initialize or reading has created the sub-descriptor batch.
 */
using System;
using System.Diagnostics;

namespace Obratia.Soa.Media.Mxf
{
    /// <summary>
    /// Differs from GenericPackage only in the set key passed to the base constructor.
    /// </summary>
    public class MaterialPackage : GenericPackage
    {
        public MaterialPackage()
            : base(UL.MXF_MATERIAL_PACKAGE_METADATA_SET)
        {
        }
    }

    /// <summary>
    /// Source package: a generic package with a reference to its essence descriptor.
    /// </summary>
    public class SourcePackage : GenericPackage
    {
        public SourcePackage()
            : base(UL.MXF_SOURCE_PACKAGE_METADATA_SET)
        {
        }

        /// <summary>
        /// Tag 0x4701 is shared by SetDescriptorUID, GetDescriptorUID and CreateItem; changing it
        /// in one place alone breaks reading back what was written.
        /// </summary>
        public void SetDescriptorUID(UUID value)
        {
            SetItem((ushort)0x4701, value);
        }

        public UUID GetDescriptorUID()
        {
            return GetItemValue<UUID>(0x4701);
        }

        /// <summary>
        /// Reading builds a UUIDItem for tag 0x4701 so that GetDescriptorUID can fetch it as a UUID
        /// afterwards.
        /// </summary>
        public override MetadataItem CreateItem(ushort tag, ushort length)
        {
            if (tag == 0x4701)
            {
                Trace.WriteLineIf(Namespace.TraceVerbose, "Descriptor", "SourcePackage.Read");
                return new UUIDItem(tag);
            }
            return base.CreateItem(tag, length);
        }
    }

    /// <summary>
    /// File descriptor whose sub-descriptors describe one essence track each.
    /// </summary>
    public class MultipleDescriptor : FileDescriptor
    {
        public MultipleDescriptor()
            : base(UL.MXF_MULTIPLE_DESCRIPTOR)
        {
        }

        /// <summary>
        /// Appends one UUID to the 0x3F01 batch. On a new descriptor that has not been through
        /// Initialize the batch is missing, and this throws InvalidOperationException instead of
        /// creating one.
        /// </summary>
        public void AddSubDescriptor(UUID value)
        {
            UUIDBatchItem item = GetSubDescriptors();
            if (item == null)
            {
                throw new InvalidOperationException();
            }
            item.AddElement(value);
        }

        /// <summary>
        /// Because of the as cast, this returns null both when item 0x3F01 is absent and when it
        /// holds another item type.
        /// </summary>
        public UUIDBatchItem GetSubDescriptors()
        {
            return GetItem(0x3F01) as UUIDBatchItem;
        }

        /// <summary>
        /// The base items come first, then an empty sub-descriptor batch for AddSubDescriptor to
        /// fill.
        /// </summary>
        public override void Initialize(TimeStamp timestamp)
        {
            base.Initialize(timestamp);
            AddItem(new UUIDBatchItem(0x3F01));
        }

        public override MetadataItem CreateItem(ushort tag, ushort length)
        {
            if (tag == 0x3F01)
            {
                Trace.WriteLineIf(Namespace.TraceVerbose, "Sub Descriptors", "MultipleDescriptor.Read");
                return new UUIDBatchItem(tag);
            }
            return base.CreateItem(tag, length);
        }
    }

    /// <summary>
    /// Identification set: the application that wrote this generation of the file.
    /// </summary>
    public class Identification : MetadataSet
    {
        public Identification()
            : base(UL.MXF_IDENTIFICATION_METADATA_SET)
        {
        }

        public void SetReferenceGenerationUID(UUID value)
        {
            SetItem((ushort)0x3C09, value);
        }

        public void SetCompanyName(string value)
        {
            SetItem((ushort)0x3C01, value);
        }

        public void SetProductName(string value)
        {
            SetItem((ushort)0x3C02, value);
        }

        public void SetVersionString(string value)
        {
            SetItem((ushort)0x3C04, value);
        }

        public void SetProductUID(UUID value)
        {
            SetItem((ushort)0x3C05, value);
        }

        /// <summary>
        /// Tag 0x3C06 takes the timestamp given here; none of the setters above touch it.
        /// </summary>
        public override void Initialize(TimeStamp timestamp)
        {
            base.Initialize(timestamp);
            AddItem(new TimeStampItem(0x3C06, timestamp));
        }

        public override MetadataItem CreateItem(ushort tag, ushort length)
        {
            switch (tag)
            {
                case 0x3C01:
                case 0x3C02:
                case 0x3C04:
                // Tag 0x3C08 is read as a string although no setter writes it.
                case 0x3C08:
                    return new StringItem(tag);
                case 0x3C05:
                case 0x3C09:
                    return new UUIDItem(tag);
                case 0x3C06:
                    return new TimeStampItem(tag);
                default:
                    return base.CreateItem(tag, length);
            }
        }
    }

    /// <summary>
    /// Network locator: the URL of essence held outside the file.
    /// </summary>
    public class NetworkLocator : MetadataSet
    {
        public NetworkLocator()
            : base(UL.MXF_NETWORK_LOCATOR)
        {
        }

        /// <summary>
        /// Only tag 0x4001 is read as a string here; every other tag goes to the base.
        /// </summary>
        public override MetadataItem CreateItem(ushort tag, ushort length)
        {
            if (tag == 0x4001)
            {
                return new StringItem(tag);
            }
            return base.CreateItem(tag, length);
        }
    }
}
