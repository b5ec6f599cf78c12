/*
 * Three-state boolean: No and Yes are 0 and 1, and Default is 2.
 */
using System;

namespace Elrora.Shared
{
    [CLSCompliant(true)]
    public enum TriBoolValue
    {
        Default = 2,
        Yes = 1,
        No = 0
    }
}
