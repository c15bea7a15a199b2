/*
 * Serves as the base metadata set for physical descriptors: it adds no items of its own and passes
 * initialization and item creation to MetadataSet for subclasses to extend.
 */
namespace Obratia.Soa.Media.Mxf
{
    public class PhysicalDescriptor : MetadataSet
    {
        public PhysicalDescriptor(UL key) : base (key) { }

        public override void Initialize(TimeStamp timestamp)
        {
            base.Initialize(timestamp);
        }

        public override MetadataItem CreateItem(ushort tag, ushort length)
        {
            MetadataItem item = null;
            item = base.CreateItem(tag, length);
            return item;
        }
    }
}
