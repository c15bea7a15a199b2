using System;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// An element based class to represent a selectable item.
    /// </summary>
    [Serializable]
    public class SelectableItem : Element
    {
        /// <summary>
        /// Represents the selected item.
        /// </summary>
        private Item item;

        /// <summary>
        /// Represents its enabled attribute.
        /// </summary>
        private bool enabled;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public SelectableItem()
        {            
        }

        /// <summary>
        /// Creates a new instance with a reference to an item.
        /// </summary>
        /// <param name="item">The item to use</param>
        public SelectableItem(Item item)
        {
            // Going through the property raises a change notification. A null item is accepted.
            Item = item;
        }

        /// <summary>
        /// Returns the Item.
        /// </summary>        
        public Item Item
        {
            get
            {
                return item;
            }
            set
            {
                // No notification is raised when the same item is assigned again.
                if (item == value)
                {
                    return;
                }

                item = value;
                OnPropertyChanged("Item");
            }
        }

        /// <summary>
        /// Indiciates whether to enable the item.
        /// </summary>        
        [XmlAttribute("enabled", Namespace = Constants.Schema.Namespace)]       
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                // Setting the same value again raises no notification.
                if (enabled == value)
                {
                    return;
                }
                enabled = value;
                OnPropertyChanged("Enabled");
            }
        }        
    }
}
