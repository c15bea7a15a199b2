using System;
using System.Runtime.Serialization;

namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// Exception for Item incompatibility. 
    /// </summary>
    [Serializable]
    public class ItemTypeNotCompatibleException : ApplicationException
    {
        /// <summary>
        /// Empty constructor.
        /// </summary>
        public ItemTypeNotCompatibleException()
        {
        }

        /// <summary>
        /// Constructor with message.
        /// </summary>
        /// <param name="message"></param>
        public ItemTypeNotCompatibleException(string message) : base(message)
        {
        }

        /// <summary>
        /// Protected constructor.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected ItemTypeNotCompatibleException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
        }

        /// <summary>
        /// Constructor with message and inner exception.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="inner"></param>
        public ItemTypeNotCompatibleException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
