/*
 * Declares a SystemException subclass with the three usual constructors, each passing any message
 * and inner exception on to the base class.
 */
namespace Obratia.Soa.Application.Pipeline.Contracts
{
    using System;

    public class PublishEventException : SystemException
    {
        public PublishEventException()
        {
        }

        public PublishEventException(string message)
            : base(message)
        {
        }

        public PublishEventException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
