/*
 * Defines the states a transaction can report, each with a display name and converted through
 * TransactionStatusConverter, plus the kind of transaction.
 */
using System.Xml.Serialization;
using System.ComponentModel;
using Obratia.Soa.ComponentModel;

namespace Obratia.Soa.Constants
{
    [TypeConverter(typeof(TransactionStatusConverter))]
    public enum TransactionStatus
    {		
        [Name("In Process")]
        InProcess,
        [Name("Halting")]
        Halting,
        [Name("Stopping")]
        Stopping,
        [Name("Paused")]
        Paused,
        [Name("Failed")]
        CompleteFailure,
        [Name("Complete")]
        CompleteSuccess,
    };
    /// <summary>
    /// Unlike TransactionStatus, this enum carries no converter or display names.
    /// </summary>
    public enum TransactionType {
        Normal,
        Supervisor,
    }
}
