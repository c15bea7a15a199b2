namespace Obratia.Soa.ComponentModel
{
    /// <summary>
    /// BaseEnumConverter for the enumeration T, for use in TypeConverter attributes.
    /// </summary>
    public class SoaEnumConverter<T> : BaseEnumConverter
    {
        public SoaEnumConverter()
            : base( typeof( T ) )
        {
        }
    }
}
