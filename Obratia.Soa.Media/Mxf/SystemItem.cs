#pragma warning disable 1591
namespace Obratia.Soa.Media.Mxf
{
    using System.IO;
    
    /// <summary>
    /// Base class for system items
    /// </summary>
    public abstract class SystemItem : ContentPackageItem
    {
        /// <summary>
        /// Writes one essence item.
        /// </summary>
        public abstract void Write(Stream stream, TimeCode time);

        /// <summary>
        /// Derived items write one system element per frame, using the frame's timecode.
        /// </summary>
        public SystemItem(GenericContainerWriter writer)
            : base(writer)
        {
        }
    }
}
