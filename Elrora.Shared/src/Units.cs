/*
 * Measurement units as a flags enum; each unit except Centimeters owns one bit, and Centimeters is
 * the zero value, meaning no bit is set.
 */
using System;

namespace Elrora.Shared
{
    [Flags()]
    public enum Units
    {
        Centimeters	= 0x00000000,
        Meters		= 0x00000001,
        Kilometers	= 0x00000002,
        Millimeters	= 0x00000004,
        Inches		= 0x00000008,
        Feet		= 0x00000010,
        Yards		= 0x00000020,
        Points      = 0x00000040,
        Pixels      = 0x00000080,
        Mils        = 0x00000100,
        Picas       = 0x00000200
    }

}
