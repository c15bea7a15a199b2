using System;
using System.Collections.ObjectModel;

namespace Obratia.Soa.Vocabulary
{

    /// <summary>
    /// Represents a list of Decoder Settings objects.
    /// </summary>
    public class DecoderList : ObservableCollection<Decoder>
    {

        /// <summary>
        /// Default constructor
        /// </summary>
        public DecoderList()
        {                        
        }

        /// <summary>
        /// Finds the Decoder with the spedified id.
        /// </summary>        
        public Decoder Find(Guid identifier)
        {
            // This is a linear scan that returns the first match, or null when no decoder matches.
            for (int i = 0; i < Count; i++)
            {
                Decoder f = this[i];
                
                // Matching is left to the decoder's Equals override, called with a Guid. What
                // counts as a match is whatever that override accepts.
                if (f.Equals(identifier))
                {
                    return f;
                }
            }

            return null;
        }

       

    }
}
