/*
 * Bit flags naming what must be refreshed after a change; values combine with bitwise OR.
 */
namespace DataPlus.Engine.Actions.Shared.Constant
{
    using System;

    [Flags]
    public enum RefreshFlags
    {
        /// <summary>
        /// None is zero, so testing it with HasFlag is always true.
        /// </summary>
        None                    = 0x00,
        StructureChange         = 0x01,
        RefreshClipboard        = 0x02,
        RefreshConfiguration    = 0x04,
        CheckDocument           = 0x08,
        MemoryClean             = 0x10
    }
}
