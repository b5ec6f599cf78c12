/*
 * Two validation modes; default(ValidateMode) is Standard, because Standard is zero.
 */
namespace Elrora.Shared
{
    public enum ValidateMode
    {
        Standard = 0x00000000,
        LeaveOnly = 0x00000001
    }

}
