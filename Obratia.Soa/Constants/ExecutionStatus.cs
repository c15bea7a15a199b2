/*
 * Lists the states an execution step can report, each tagged with a display name and bound to
 * ExecutionStatusConverter through the TypeConverter attribute.
 */
using System.ComponentModel;
using Obratia.Soa.ComponentModel;

namespace Obratia.Soa.Constants
{
    [TypeConverter(typeof(ExecutionStatusConverter))]
    public enum ExecutionStatus
    {
        /// <summary>
        /// Underlying values follow declaration order, from InProcess at 0 to PausedForPriority at
        /// 8, so inserting or reordering members changes the numeric value of later members.
        /// </summary>
        [Name("In Process")]
        InProcess,
        [Name("Complete Ignore Result")]
        CompleteIgnore,
        [Name("Complete")]
        CompleteSuccess,
        [Name("Failed")]
        CompleteFailure,
        [Name("Waiting for Resource")]
        InProcessWaitingResource,
        [Name("Created")]
        Created,
        [Name("Paused (Command)")]
        PausedByCommand,
        [Name("Waiting for Intervention")]
        InProcessWaitingIntervention,
        [Name("Paused (Priority)")]
        PausedForPriority
    };
}
