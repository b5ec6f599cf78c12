/*
 * Flags for usage layout: ValueMask (0x3) isolates the value choice, so 0x6 & 0x3 gives
 * ValuesSecondLine and leaves CompressOptions separate.
 */
using System;

namespace Elrora.Shared
{
    [Flags()]
    public enum UsageFormat
    {
        Default = ValuesSameLine,
        ValuesSameLine = 0x00000000,
        NoValues = 0x00000001,
        ValuesSecondLine = 0x00000002,

        ValueMask = NoValues |
            ValuesSameLine |
            ValuesSecondLine,

        CompressOptions = 0x00000004
    }

}
