/*
 * Win32 flags for SetThreadExecutionState. The uint backing is needed because Continuous,
 * 0x80000000, is beyond int range.
 */
namespace Obratia.Soa.Interop {
    using System;
    using System.Xml.Serialization;

    [Flags]
    public enum ExecutionState : uint
    {
        AwayMode = 0x00000040,

        Continuous = 0x80000000,

        DisplayRequired = 0x00000002,

        SystemRequired = 0x00000001,

        UserPresent = 0x00000004
    }
}
