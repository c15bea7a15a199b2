namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// Represents a list of unique items.
    /// </summary>
    public class ItemList : UniqueList<Item>
    {
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public ItemList()
        {
        }
    }
}
